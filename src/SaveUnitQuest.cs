using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// A save unit qust type. It asks to save a certain unit with the certain percent of our 
/// health percentage.
/// </summary>
public class SaveUnitQuest : QuestRR<SaveUnitQReq, ResQuestReward> {

	public override bool Done () {
		return requirements.AreMet();
	}

	/// <summary>
	/// Reads unit health from the BattleController, so it must run while the battle's units still
	/// exist. Always returns true.
	/// </summary>
	public override bool Complete() {
		requirements.UpdateProgress(AManager<BattleController>.Instance.PlayerUnits);
		return true;
	}

	public override List<Resource> GetReward ()
	{
		return reward.GetReward();
	}

	public override void ActionButton()
	{
		Start();
	}

	public override string GetCurrentProgress ()
	{
		// Progress is all or nothing, shown as 0 / 1 or 1 / 1.
		return (requirements.AreMet() ? "1" : "0") + " / 1";
	}

	public override List<Resource> GetFightCost ()
	{
		return requirements.requirementsInfo.cost;
	}

	public override PvPBotDificulty GetBotDifficulty ()
	{
		return requirements.requirementsInfo.difficulty;
	}

	public override StoryTxt GetReqDescription ()
	{
		return requirements.GetDescription();
	}
}
