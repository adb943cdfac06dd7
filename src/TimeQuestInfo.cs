using System;
using UnityEngine;
/// <summary>
/// Info class for the time quest type
/// </summary>
public class TimeQuestInfo : QuestRequirementInfo {
	public int elapsedTime;
	public int requiredTime;
	/// <summary>
	/// default(DateTime) means not running. TimeQuestCoroutine sets it on start and clears it on
	/// finish.
	/// </summary>
	public DateTime startTime = default(DateTime);
}
