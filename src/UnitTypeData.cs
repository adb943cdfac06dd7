/*
 * Describes one unit type loaded from XML: display texts, sprites, its UnitType with preferred and
 * weak types, and hiring data. Its ordered levelData list defines the progression by position. The
 * level and rank queries scan that list. MaxLevel, MaxRank and the next-step lookup treat its last
 * entry as the top.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class UnitTypeData
{
    #region Properties

    public string id;
    public Txt name;
    public Txt description;
    public string iconSpriteName;
    public string spriteName;
    public UnitType type;
    public UnitType prefered;
    public UnitType weakness;
    public int hireRank;
    public List<UnitLevelData> levelData;
    public bool availableForPlayer;
    public int sortWeight;

    [XmlIgnore]
    public Txt StringTypeId
    {
        get { return GetUnitTypeStringID(type); }
    }

    [XmlIgnore]
    public int MaxLevel
    {
        // Requires a non-empty levelData; an empty list makes the index -1 and throws.
        get { return levelData[levelData.Count - 1].level; }
    }

    [XmlIgnore]
    public int MaxRank
    {
        get { return levelData[levelData.Count - 1].rank; }
    }

    #endregion

    #region Functions

    public UnitLevelData GetLevelData(int level, int rank)
    {
        foreach (UnitLevelData data in levelData)
        {
            if (data.level == level && data.rank == rank)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the element after the exact match, so list order decides the next step, not level
    /// values. The last entry is never matched, which gives null. Example: entries (1,1), (2,1),
    /// (2,2) and input (2,1) give (2,2).
    /// </summary>
    public UnitLevelData GetNextLevelData(int level, int rank)
    {
        for (int i = 0; i < levelData.Count - 1; i++)
        {
            UnitLevelData l = levelData[i];

            if (l.level == level && l.rank == rank)
            {
                return levelData[i + 1];
            }
        }
        return null;
    }

    /// <summary>
    /// Relies on the Txt rank values being consecutive: rank 1 gives STR_UNIT_RANK_0 and rank 3
    /// gives STR_UNIT_RANK_0 plus 2.
    /// </summary>
    public Txt GetRankString(int rank)
    {
        // IMPORTANT: rank string is always defined from first index
        return Txt.STR_UNIT_RANK_0 + rank - 1;
    }

    /// <summary>
    /// Returns the level of the first entry with this rank, or 1 when no entry has it.
    /// </summary>
    public int GetLevelByRank(int rank)
    {
        foreach (UnitLevelData data in levelData)
        {
            if (data.rank == rank)
            {
                return data.level;
            }
        }
        return 1;
    }

    private static Txt GetUnitTypeStringID(UnitType uType)
    {
        switch (uType)
        {
            case UnitType.WARRIOR:
                return Txt.STR_UNIT_TYPE_1;
            case UnitType.MAGE:
                return Txt.STR_UNIT_TYPE_2;
            case UnitType.SHOOTER:
                return Txt.STR_UNIT_TYPE_3;
            case UnitType.SABOTEUR:
                return Txt.STR_UNIT_TYPE_4;
            case UnitType.ASSASIN:
                return Txt.STR_UNIT_TYPE_5;
            default:
                return Txt.NONE;
        }
    }

    #endregion
}
