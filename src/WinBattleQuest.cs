/*
 * A quest completed by winning one battle; it exposes the battle's cost, bot difficulty and
 * description.
 */
using System.Collections.Generic;

public class WinBattleQuest : QuestRR<BattleQReq, ResQuestReward>
{

	public override bool Done()
	{
		return requirements.AreMet();
	}

	public override void ActionButton()
	{
		Start();
	}

	public override bool Complete()
	{
		// Sets the won flag and returns the assigned value, so this always returns true.
		return requirements.hasWonBattle = true;
	}

	public override List<Resource> GetReward()
	{
		return reward.rewardInfo;
	}

	public override string GetCurrentProgress()
	{
		// Progress is only ever "0 / 1" or "1 / 1".
		return ((!requirements.hasWonBattle) ? "0" : "1") + " / 1";
	}

	public override List<Resource> GetFightCost()
	{
		return requirements.requirementsInfo.cost;
	}

	public override PvPBotDificulty GetBotDifficulty()
	{
		return requirements.requirementsInfo.difficulty;
	}

	public override StoryTxt GetReqDescription()
	{
		return requirements.GetDescription();
	}
}
