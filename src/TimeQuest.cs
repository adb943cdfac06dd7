/*
 * A quest that repeats: each completion resets the elapsed time and uses up one of its remaining
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeQuest : QuestRR<TimeQReq, ResQuestReward>
{
	public bool inProgress;

	/// <summary>
	/// Always reports success, even when the remaining count is already zero.
	/// </summary>
	public override bool Complete()
	{
		requirements.requirementsInfo.elapsedTime = 0;
		requirements.requirementsInfo.times--;
		return true;
	}

	public override bool Done()
	{
		return requirements.AreMet();
	}

	public override void ActionButton()
	{
		Start();
	}

	public override List<Resource> GetReward()
	{
		return reward.GetReward();
	}
}
