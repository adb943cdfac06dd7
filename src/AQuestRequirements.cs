/// <summary>
/// Requirements for a quest
/// </summary>
public abstract class AQuestRequirements<T> where T : QuestRequirementInfo {
	/// <summary>
	/// Holds both the configured goals and the progress; every method here dereferences it, so it
	/// must be set first.
	/// </summary>
	public T requirementsInfo;

	public abstract bool AreMet();

	public virtual void ResetProgress() {
		requirementsInfo.ResetProgress();
	}

	public virtual StoryTxt GetDescription() {
		return requirementsInfo.GetDescription();
	}

	public override string ToString () {
		return string.Format("[AQuestRequirements] " + requirementsInfo.ToString());
	}
}
