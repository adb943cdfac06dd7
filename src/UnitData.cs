/*
 * Holds one owned unit as stored in XML: a type id, a unique uid, and a raw level and rank.
 * Everything else is derived from its UnitTypeData, fetched once from the UnitManager singleton
 * and cached. The XmlIgnore properties are computed and not serialized. Level and Rank clamp the
 * raw values to the type's limits before they are used to look up level data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System.Xml.Serialization;

[Serializable]
public class UnitData
{
    #region Properties

    public virtual string id { get; set; }
    public virtual string uid { get; set; }
    public virtual int level { get; set; }
    public virtual int rank { get; set; }
    
    private UnitTypeData type;

    [XmlIgnore]
    public UnitTypeData Type
    {
        get
        {
            // The lookup is cached on first access, so a later change of id keeps the old type.
            if (type == null)
            {
                type = AManager<UnitManager>.Instance.GetUnitTypeDataById(id); 
            }
            return type;
        }
    }

    [XmlIgnore]
    public bool IsSoul { get; set;}

    [XmlIgnore]
    public UnitType SoulType { get; set; }
    
    [XmlIgnore]
    public virtual int Level 
    {
        get
        {
            return UnityEngine.Mathf.Min(level, Type.MaxLevel);
        }
    }

    [XmlIgnore]
    public virtual int Rank 
    {
        get 
        {
            // Clamps to 1..MaxRank: raw rank 0 reads as 1, and rank 7 with MaxRank 5 reads as 5.
            return UnityEngine.Mathf.Max(1, UnityEngine.Mathf.Min(rank, Type.MaxRank));
        }
    }

    [XmlIgnore]
    public UnitLevelData CurrentUnitLevelData
    {
        get
        {
            return Type.GetLevelData(Level, Rank);
        }
    }

    [XmlIgnore]
    public UnitLevelData NextUnitLevelData
    {
        get
        {
            return Type.GetNextLevelData(Level, Rank);
        }
    }

    [XmlIgnore]
    public UnitLevelData MaxLevelData
    {
        get
        {
            return Type.levelData.Last();
        }
    }

    [XmlIgnore]
    public bool IsMaxLevel
    {
        get
        {
            // Also true when the current level and rank pair is not in levelData, because the
            // next-step search then finds nothing.
            return NextUnitLevelData == null;
        }
    }

    [XmlIgnore]
    public bool IsDummy
    {
        get
        {
            return id == null;
        }
    }

    [XmlIgnore]
    public Txt RankString
    {
        get { return Type.GetRankString(Rank); }
    }

    #endregion

    /// <summary>
    /// A fresh unit starts at the type's hire rank, at the first level listed with that rank (or 1
    /// if none), with a new GUID as uid.
    /// </summary>
    public static UnitData CreateNewUnitData(UnitTypeData utd)
    {
        UnitData uData = new UnitData();
        uData.id = utd.id;
        uData.rank = utd.hireRank;
        uData.level = utd.GetLevelByRank(utd.hireRank);
        uData.uid = System.Guid.NewGuid().ToString();

        return uData;
    }

    public static List<UnitData> CreateList(string json)
    {
        var jsonNode = JSON.Parse(json);
        string encoded = jsonNode["team64"];

        return UserData.GetActiveTeamFromBase64(encoded);
    }
}
