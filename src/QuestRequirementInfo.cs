/// <summary>
/// Requirements for a general quest
/// </summary>
public abstract class QuestRequirementInfo {
	public StoryTxt name;
	public StoryTxt description;
	/// <summary>
	/// Repeat factor: Match3QReq multiplies each pair's maxCount by it, and TimeQReq requires it to
	/// be zero.
	/// </summary>
	public int times;

	/// <summary>
	/// Empty here; subclasses that keep progress counters override it to zero them.
	/// </summary>
	public virtual void ResetProgress() {

	}

	public virtual string GetCurrentProgress() {
		return "Not implemented";
	}

	public virtual StoryTxt GetDescription() {
		return description;
	}

	public override string ToString ()
	{
		return string.Format("[QuestRequirementInfo] \n NAME: {0} \n DESC: {1} \n TIMES: {2}", name, description, times);
	}
}
