/*
 * A map point stored as a struct, whose state is worked out again from its quests and its previous
 * points. RefreshPoint counts the finished quests, then runs the state routine for the point's
 * type. Reads copy the struct, so RefreshPoint returns the updated copy, and the caller must store
 * it for the change to last. Setting State through the property may start pay-resource quests,
 * check locked territory, queue the point's dialog and count an achievement. Neighbouring points
 * come from StoryLineController and quests from QuestManager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public struct DistrictPoint
{
    public DistrictPointID uid;
    public DistrictPointType type;
    public DistrictID dID;
    
    public int territory;

    public StoryTxt name;
    public StoryTxt description;
    public string dialogUID;
    
    public List<QuestID> quests;

    public List<DistrictPointID> prevPoints;
    public List<DistrictPointID> nextPoints;

    public Vector2 position;

    public bool enable;

    /// <summary>
    /// This is the serialized field; only assignments through the State property run the side
    /// effects.
    /// </summary>
    public DistrictPointState state;

    /// <summary>
    /// Being private, this is not written by XmlSerializer; RefreshCompletedQuests rebuilds it on
    /// each refresh.
    /// </summary>
    private int completedQuests;


    [XmlIgnore]
    public DistrictPointState State
    {
        get
        {
            return state;
        }

        // Pay-quest and territory checks run on every assignment, even when the value does not
        // change; the early return skips only the NEW handling and the write.
        private set
        {

            PayResQuestStartIfNeeded(value);

            if (value == DistrictPointState.NEW || value == DistrictPointState.IN_PROGRESS)
                AManager<StoryLineController>.Instance.CheckLockedTerritory(dID, territory);

            if (state == value) return;

            // The dialog is queued and the achievement counted only on a real change into NEW.
            if (value == DistrictPointState.NEW)
            {
                DistrictPointDialogInfo dialogInfo = AManager<QuestManager>.Instance.GetDialogInfoByID(dialogUID);
                
                if (dialogInfo != null)
                    AManager<QuestManager>.Instance.upcomingDialog = dialogInfo;
                
                AManager<AchievementsController>.Instance.IncrementValue(Constants.AchievementsStatId.WORLD_POINTS_CAPTURED_COUNTER, 1);
            }

            state = value;
        }
    }

    [XmlIgnore]
    public int CompletedQuests
    {
        get
        {
            return completedQuests;
        }
    }

    public DistrictPoint RefreshPoint()
    {
        // A disabled point comes back unchanged.
        if (!enable) return this;

        RefreshCompletedQuests();

        return RefreshState();
    }

    private int RefreshCompletedQuests()
    {
        if (!enable) return 0;

        // Counts quests whose Done is true and skips NONE placeholders.
        completedQuests = 0;

        foreach (QuestID qID in quests)
        {
            if (qID == QuestID.NONE) continue;

            AQuest q = AManager<QuestManager>.Instance.GetQuestByID(qID);

            if (q.Done())
                completedQuests += 1;
        }

        return completedQuests;
    }

    private DistrictPoint RefreshState()
    {

        if (!enable) return this;

        switch (type)
        {
            case DistrictPointType.PRODUCTION_POINT:

                ProductionPointRefreshRoutine();
                break;

            case DistrictPointType.QUEST_POINT:

                QuestPointRefreshRoutine();
                break;

            case DistrictPointType.CAMP: // Point with combat

                CampRefreshRoutine();
                break;
            default: // NONE or COUNT

                break;
        }

        return this;
    }


    private void QuestPointRefreshRoutine()
    {

        // Quest points hold up to three quests. With 2 of 2 done the point ends COMPLETED, and
        // with 2 of 3 it stays IN_PROGRESS. With none done it becomes NEW only if CheckIfNew
        // passes, and otherwise keeps its state.
        switch (CompletedQuests)
        {
            case 0:
                if (CheckIfNew())
                    State = DistrictPointState.NEW;
                break;

            case 1:
            case 2:

                // IN_PROGRESS is set before COMPLETED, so its setter side effects run even when
                // the point ends completed.
                State = DistrictPointState.IN_PROGRESS;
                if (quests.Count == CompletedQuests)
                    State = DistrictPointState.COMPLETED;

                break;

            case 3:

                if (CompletedQuests != quests.Count)
                    Debug.LogError(string.Format("completedQuests != quests.Count {0}/{1},  {2}", CompletedQuests, quests.Count, uid));

                State = DistrictPointState.COMPLETED;

                break;

            default:
                Debug.LogError("Too many completed quests! " + CompletedQuests + " POINTuid: " + uid);
                break;
        }
    }

    private void CampRefreshRoutine()
    {
        // A locked camp opens when one of its previous points is NEW, or when its list starts with
        // NONE.
        if (State == DistrictPointState.LOCKED)
        {
            if (OpenWhenPreviousIsNew())
                State = DistrictPointState.NEW;
        }

        else
        {
            // On an open camp, used attacks are refilled when the last battle was before today's
            // midnight; for example, a battle at 23:00 yesterday and a refresh at 09:00 today give
            // a positive difference, so count returns to maxCount.
            CampInfo cInfo = AManager<StoryLineController>.Instance.GetCampInfoByID(uid);

            if (cInfo.attacksPerDay.count < cInfo.attacksPerDay.maxCount)
            {
                DateTime today = DateTime.Now;

                DateTime midnight = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);

                var diff = midnight - cInfo.lastBattle;

                if (diff.TotalSeconds > 0)
                {
                    cInfo.attacksPerDay.count = cInfo.attacksPerDay.maxCount;
                }
                
            }
        }

    }

    private void ProductionPointRefreshRoutine()
    {
        // A production point is driven by its first quest, read as a TimeQuest.
        if (quests[0] == QuestID.NONE) return;

        TimeQuest tq = AManager<QuestManager>.Instance.GetQuestOfTypeByID(QuestType.TIME_QUEST, quests[0]) as TimeQuest;

        bool canStart = false;
        // An elapsed time of 0 means the timer is not running. The quest starts if a previous
        // point is NEW or it is already in progress. Otherwise the point is COMPLETED when times
        // has reached 0, or LOCKED when it has not.
        if (tq.requirements.requirementsInfo.elapsedTime == 0)
        {
            canStart = OpenWhenPreviousIsNew();

            if (canStart || tq.inProgress)
            {
                State = DistrictPointState.IN_PROGRESS;

                AManager<QuestManager>.Instance.StartQuest(tq);
            }

            else
            {
                if (tq.requirements.requirementsInfo.times == 0)
                {
                    State = DistrictPointState.COMPLETED;
                    return;
                }

                State = DistrictPointState.LOCKED;
            }
        }

        else
        {
            // A running timer keeps the point IN_PROGRESS until times reaches 0.
            State = DistrictPointState.IN_PROGRESS;

            if (tq.requirements.requirementsInfo.times == 0)
                State = DistrictPointState.COMPLETED; 
        }

    }

    /// <summary>
    /// An empty list or a leading NONE gives true. A previous quest point blocks while it is LOCKED
    /// or NEW, that is, while none of its quests is done. Any other previous point blocks unless it
    /// is COMPLETED.
    /// </summary>
    private bool CheckIfNew()
    {
        bool result = true;

        foreach (DistrictPointID prevPointID in prevPoints)
        {
            if (prevPointID == DistrictPointID.NONE) break;

            DistrictPoint p = AManager<StoryLineController>.Instance.GetPointByID(prevPointID);

            if (p.type == DistrictPointType.QUEST_POINT) // any quest has been completed
            {
                if (p.State == DistrictPointState.LOCKED || p.State == DistrictPointState.NEW)
                {
                    result = false;
                    break;
                }
            }
            else if (p.State != DistrictPointState.COMPLETED)
            {
                result = false; // at least one of the previous quests wasn't completed
            }
        }

        return result;
    }

    /// <summary>
    /// A NONE entry opens the point at once, but an empty list gives false; otherwise a single
    /// previous point in NEW is enough.
    /// </summary>
    private bool OpenWhenPreviousIsNew()
    {
        bool result = false;

        foreach (DistrictPointID prevPointID in prevPoints)
        {
            if (prevPointID == DistrictPointID.NONE)
            {
                result = true; // If there is no previous points then this point should be open and before point is always new
                break;
            }

            DistrictPoint p = AManager<StoryLineController>.Instance.GetPointByID(prevPointID);

            if (p.State == DistrictPointState.NEW)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Applies only to non-production points entering NEW or IN_PROGRESS, and walks their quests in
    /// order, skipping done ones. An in-battle PAY_RES quest is passed over. The first PAY_RES
    /// quest not in battle is started, unless it is already running, and unlocked, and then the
    /// walk stops. Any other quest type stops the walk, and a missing quest aborts it.
    /// </summary>
    private void PayResQuestStartIfNeeded(DistrictPointState newState)
    {
        if (type == DistrictPointType.PRODUCTION_POINT) return;

        if (newState == DistrictPointState.NEW || newState == DistrictPointState.IN_PROGRESS)
        {
            foreach (QuestID qID in quests)
            {
                AQuest q = AManager<QuestManager>.Instance.GetQuestByID(qID);

                if (q == null)
                    return;

                if (q.Done()) continue;

                if (q.type == QuestType.PAY_RES)
                {

                    if (!(q as PayResQuest).requirements.requirementsInfo.inBattle)
                    {
                        if (!AManager<QuestManager>.Instance.ResQuestInProgress(q.uid))
                        {
                            AManager<QuestManager>.Instance.StartQuest(q);
                            q.locked = false;
                        }

                        break;
                    }
                }
                else break;
            }
        }
    }

}
