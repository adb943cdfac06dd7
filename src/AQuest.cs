/*
 * Abstract base for quests read from XML, where each XmlInclude type below can be serialized
 * through an AQuest reference. Subclasses supply the completion check, the action-button
 * behaviour, rewards and progress text. Starting a quest hands it to the QuestManager by default.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(SaveUnitQuest))]
[XmlInclude(typeof(Match3Quest))]
[XmlInclude(typeof(WinBattleQuest))]
[XmlInclude(typeof(PayResQuest))]
[XmlInclude(typeof(HasUnitQuest))]
[XmlInclude(typeof(TimeQuest))]
abstract public class AQuest {

    public QuestType type;
    public QuestID uid;

    public StoryTxt name;
    public StoryTxt description;

    public DistrictPointID referencePoint;

    public bool locked;

    /// <summary>
    /// Skipped by XmlSerializer, so it is neither saved nor loaded with the quest.
    /// </summary>
    [XmlIgnore]
    public DistrictPointID dpID;

    abstract public bool Done();

    abstract public bool Complete();

    abstract public void ActionButton();

    abstract public List<Resource> GetReward();

    abstract public string GetCurrentProgress();

    /// <summary>
    /// The base throws, so only quests with a fight override this and GetFightCost; here those are
    /// Match3Quest and PayResQuest.
    /// </summary>
    public virtual PvPBotDificulty GetBotDifficulty()
    {
        throw new NotImplementedException();
    }

    public virtual List<Resource> GetFightCost()
    {
        throw new NotImplementedException();
    }

    public virtual bool Start()
    {
        return AManager<QuestManager>.Instance.StartQuest(this);
    }

    /// <summary>
    /// Quests without a requirement text return StoryTxt.NONE.
    /// </summary>
    public virtual StoryTxt GetReqDescription()
    {
        return StoryTxt.NONE;
    }

    public override string ToString()
    {
        return string.Format("[AQuest] \nType: {0} \n UID: {1} \n NAME: {2} \n DESC: {3} \n REF_POINT_ID: {4} \n Locked ? {5}",
                                this.type, this.uid, this.name, this.description, this.referencePoint, this.locked);
    }
}
