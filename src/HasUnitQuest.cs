using System.Collections.Generic;

/// <summary>
/// Quest type which contains information about enemy's being important for the quest.
/// Mostly used to start tutorial or a story plot
/// </summary>
public class HasUnitQuest : QuestRR<HasUnitQuestReq, ResQuestReward> {

	public void ResetProgress() {
		requirements.ResetProgress();
	}

	public override bool Done() {
		return requirements.AreMet();
	}

	/// <summary>
	/// Checks the player's current units before starting, so the requirement can already be met.
	/// </summary>
	public override void ActionButton()
	{
		requirements.UpdateProgress();
		Start();
	}

	public override List<Resource> GetReward() {
		return reward.GetReward();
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
