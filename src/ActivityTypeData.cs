/*
 * Serializable settings for one activity type, read from the ActivityTypeData config by
 * ActivityManager: type, auto flag, duration, reward and cost. NewActivityManager adds no members.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class ActivityTypeData {

    #region CONSTRUCTORS

    public ActivityTypeData() {
    }

    #endregion

    #region PROPERTIES

    public virtual ActivityType type { get; set; }
    public virtual string description { get; set; }
    public virtual bool isAuto { get; set; }
    public virtual float durationInSec { get; set; }
    public virtual List<Resource> reward { get; set; }
    public virtual List<Resource> cost { get; set; }

    #endregion

}

public class NewActivityManager : AManager<ActivityManager> {

}
