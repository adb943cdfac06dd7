/*
 * Holds a player's saved profile as an XML-serializable object: identity, rating, roster,
 * resources, activities and progress. The two static helpers decode base64 text to XML and read it
 * with XMLLoader. One returns the whole profile and the other only a list of units for an active
 * team.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using UnityEngine;

[Serializable]
public class UserData
{
    public int userUID;
    public string userName;
    public string socID;
    public string platformID;
    public int userRating;

    public DateTime wasInGame;

    public List<UnitData> activeTeam;
    public List<UnitData> userUnits;

    public List<Resource> userResources;
    public List<ActivityData> userActivities;
    
    public AchievementsSaveData achievements;
    public QuestSaveData quests;

    public DistrictPointsSaveData[] points;
    public DistrictSaveData[] districts;
    public List<CampInfo> camps;

    /// <summary>
    /// Skipped by XML serialization, so a profile read from XML keeps the default DateTime here.
    /// </summary>
    [XmlIgnore]
    public DateTime registrationTime;

    public UserData()
    {

    }

    public UserData(int id, string name, int rating, DateTime lastSeen, List<UnitData> team, List<UnitData> units, List<Resource> ress, List<ActivityData> activities)
    {
        userUID = id;
        userName = name;
        userRating = rating;
        wasInGame = lastSeen;

        activeTeam = team;
        userUnits = units;
        userResources = ress;
        userActivities = activities;
    }


    public static UserData GetUserDataFromBase64(string base64)
    {
        if (base64 == null)
            return null;
        // Text of 20 characters or fewer is rejected with an error log before decoding; null
        // returns null without a log.
        if (base64.Length <= 20)
        {
            Debug.LogError("base64 user data is not valid!!!");
            return null;
        }
        XMLLoader<UserData> load = new XMLLoader<UserData>();
        var str = Utils.FromBase64ToStr(base64);
        List<UserData> ud = load.LoadFromString(str);
        // The XML is read as a list and only its first profile is returned.
        return ud[0];
    }

    public static List<UnitData> GetActiveTeamFromBase64(string base64)
    {
        if (base64 == null)
            return null;
        if (base64.Length <= 20)
        {
            Debug.LogError("base64 user data is not valid!!!");
            return null;
        }
        XMLLoader<UnitData> load = new XMLLoader<UnitData>();
        var str = Utils.FromBase64ToStr(base64);
        // The whole decoded list is returned as the team, with no limit on its length.
        List<UnitData> ud = load.LoadFromString(str);
        return ud;
    }
}
