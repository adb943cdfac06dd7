/*
 * Quest finished by paying resources, either on the map or, when marked inBattle, with battle
 * magic. Payments go through UpdateProgress, which adds the clamped amount to each requirement
 * that matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PayResQuest: QuestRR<PayResQuestReq, ResQuestReward>
{
    /// <summary>
    /// Parameterless constructor so XmlSerializer can create the quest.
    /// </summary>
    public PayResQuest() { }

    public PayResQuest(PayResQuestReq req, ResQuestReward rew)
    {
        requirements = req;
        reward = rew;
        type = QuestType.PAY_RES;
    }

    /// <summary>
    /// Clamps res.count in turn against each requirement's maxCount and changes the passed
    /// resource. ANY entries take every type. For example, with [ANY max 5, WOOD max 3] and 10
    /// WOOD, ANY gains 5 and WOOD gains 3, and res returns with count 3.
    /// </summary>
    public Resource UpdateProgress(Resource res)
    {
        List<Resource> reqs = requirements.requirementsInfo.ress;
        

        for (int i = 0; i < reqs.Count; ++i)
        {
            if(res.count > reqs[i].maxCount)
            {
                res.count = reqs[i].maxCount;
            }

            if (reqs[i].type == ResourceType.ANY)
            {
                    reqs[i].count += res.count;
                    continue;
            }

            if(reqs[i].type == res.type)
            {
                reqs[i].count += res.count;
            }
        }

        return res;
    }

    /// <summary>
    /// Checks for an exact type match, so an ANY requirement counts only when rType is ANY.
    /// </summary>
    public bool HasInRequirements(ResourceType rType)
    {
        return requirements.requirementsInfo.ress.FirstOrDefault(res => res.type == rType) != null;
    }

    public void ResetProgress()
    {
        requirements.ResetProgress();
    }

    /// <summary>
    /// Counts only when this quest is marked inBattle and the resource is battle magic.
    /// </summary>
    public void UpdateBattleMagicProgress(Resource res)
    {
        if (!requirements.requirementsInfo.inBattle)
            return;

        if (!res.IsBattleMagic())
            return;

        UpdateProgress(res);
    }

    public override bool Done()
    {
        return requirements.AreMet();
    }

    /// <summary>
    /// An in-battle quest starts straight away; otherwise the camera moves to the reference point,
    /// the point info panel closes and a finger pointer marks the spot.
    /// </summary>
    public override void ActionButton()
    {
        if (requirements.requirementsInfo.inBattle)
        {
            Start();
        }

        else
        {
            DistrictPoint point = AManager<StoryLineController>.Instance.GetPointByID(referencePoint);

            AManager<StoryLineCamera>.Instance.MoveToPosition(point.position);

            AManager<StoryLineController>.Instance.HideDistrictPointInfo();

            ShowFingerTip(point.position);
        }
    }

    public override string GetCurrentProgress()
    {
        return requirements.requirementsInfo.GetCurrentProgress();
    }

    public override List<Resource> GetReward()
    {
        return reward.GetReward();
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

    private void ShowFingerTip(Vector2 position)
    {
        GameObject go = Object.Instantiate(WorldCanvasFingerPointer.GetPrefab());

        WorldCanvasFingerPointer pop = go.GetComponentInChildren<WorldCanvasFingerPointer>();

        // The pointer sits 50 units right of and below the point; for example, (200, 300) becomes
        // (250, 250).
        float offset = 50;

        Vector2 pos = new Vector2(position.x + offset, position.y - offset);

        pop.Init(pos);

        // SetParent keeps the world position by default, so the position set in Init stays in
        // place.
        go.transform.SetParent(AManager<StoryLineController>.Instance.WorldCanvas.transform);

    }
}
