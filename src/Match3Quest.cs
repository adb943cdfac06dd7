/*
 * Quest won in a match-3 battle. Destroyed blocks feed its requirements, while fight cost, bot
 * difficulty and requirement text come from its requirement info.
 */
using System.Collections.Generic;
using UnityEngine;

public class Match3Quest : QuestRR<Match3QReq, ResQuestReward>
{
    public void OnBlockDestroy(UnitType type, int count)
    {
        requirements.UpdateProgress(type, count);
    }

    public override List<Resource> GetReward()
    {
        return reward.GetReward();
    }

    public override void ActionButton()
    {
        // Starts through the base Start, which hands the quest to QuestManager.
        Start();
    }

    public override bool Done()
    {
        return requirements.AreMet();
    }

    public override string GetCurrentProgress()
    {
        // Progress is all or nothing: "0 / 1" until the requirements are met, then "1 / 1".
        return (requirements.AreMet() ? "1" : "0") + " / " + 1;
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
