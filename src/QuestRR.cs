using System;
using System.Collections.Generic;

/// <summary>
/// Basic class for everything, which consists of some requirement and some reward.
/// Class is not final, but can be easilly adapted to some more specific needs.
///
/// Auto casting is mostly appreciated.
/// </summary>
public class QuestRR<T, V> : AQuest {
	/// <summary>
	/// The defaults make a quest that is never done, never completes and gives no reward.
	/// Subclasses override what their type needs.
	/// </summary>
	public T requirements;
	public V reward;

	public override string GetCurrentProgress ()
	{
		return "Not implemented";
	}

	public override bool Done () {
		return false;
	}

	public override void ActionButton ()
	{
		Utils.Log("Some action for quest!");
	}

	public override bool Complete () {
		return false;
	}

	public override List<Resource> GetReward () {
		return null;
	}

	public override string ToString ()
	{
		// Calls ToString on both requirements and reward, so both must be set.
		return String.Format("[QuestRR]", "")
			+ base.ToString()
			+ "\n" + requirements.ToString()
			+ "\n" + reward.ToString();
	}

	public override StoryTxt GetReqDescription ()
	{
		return StoryTxt.NONE;
	}
}
