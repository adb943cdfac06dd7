/*
 * Keeps the unit catalogue and the player's roster. On first creation it registers its GameObject
 * with DDOnLoad and loads bot types, unit types and bot probabilities from config XML in an async
 * init. During that init AManager<UnitManager>.Instance returns null. InitUserData must then be
 * called with the saved profile to fill the owned units and the active team, which the hire, team
 * and respect methods read. Unit types are looked up by string id. Bot choice uses a running
 * battle quest's difficulty, or else today's fight count and the probability table.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;

public class UnitManager : AManager<UnitManager>
{
    #region Constants

    /// <summary>
    /// HireUnit adds a new unit to the active team only while the team has fewer than this many
    /// entries.
    /// </summary>
    public const int MAX_UNITS_IN_TEAM = 5;

    #endregion

    #region Members

    /// <summary>
    /// Unit catalogue keyed by UnitTypeData.id and filled by LoadUnitTypeDataFromFile; a duplicate
    /// id makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, UnitTypeData> unitTypeDataInfo;
    /// <summary>
    /// Owned units and the active team are the very list objects held by the UserData given to
    /// InitUserData, so changes here show up in that UserData.
    /// </summary>
    private List<UnitData> playerUnits;
    private List<UnitData> activeUnits;
    /// <summary>
    /// Bot types keyed by difficulty; a second type with the same difficulty makes loading throw.
    /// </summary>
    private Dictionary<PvPBotDificulty, PvPBotType> bots;
    /// <summary>
    /// Probability rows keyed by their fights threshold, inserted in ascending order by
    /// LoadBotProbabilities.
    /// </summary>
    private Dictionary<int, PvPBotProbability> botChances;
    #endregion

    #region Delegates

    public delegate void ActiveTeamChanged();
    public event ActiveTeamChanged onActiveTeamChanged;

    public delegate void UnitHired(UnitData unitData);
    public event UnitHired onUnitHired;

    #endregion

    #region Properties
    
    /// <summary>
    /// A running battle quest fixes the difficulty; otherwise it is drawn at random from the row
    /// that matches today's fight count. A difficulty missing from bots makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public PvPBotType BotType
    {
        get
        {
            if(AManager<QuestManager>.Instance.BattleQuestIsRunning)
            {
                return bots[AManager<QuestManager>.Instance.CurrentBattleQuest.GetBotDifficulty()];
            }
            return bots[GetDifficultyFromEntry(GetProbabilityEntry())];
        }
    }


    /// <summary>
    /// Maps each active entry to the owned unit with the same type id and skips entries the player
    /// does not own. The result is a new list, so adding to it leaves the stored team unchanged.
    /// Example: active ids [a, c] with owned [a, b] yield only the owned a.
    /// </summary>
    public List<UnitData> ActiveUnits
    {
        get
        {
            List<UnitData> availableActiveUnits = new List<UnitData>();
            foreach (var activeUnit in activeUnits)
            {
                var availableUnit = PlayerUnits.Find(unit => unit.id.Equals(activeUnit.id));
                if (availableUnit == null)
                {
                    continue;
                }
                availableActiveUnits.Add(availableUnit);
            }
            return availableActiveUnits; 
        }
        protected set
        {
            activeUnits = value;
        }
    }

    public List<UnitData> PlayerUnits
    {
        get
        {
            return playerUnits;
        }
        protected set
        {
            playerUnits = value;
        }
    }

    public List<UnitData> AllUnitsAvailableForPlayer
    {
        get
        {
            return GetAllUnitsAvailableForPlayer();
        }
    }

    public List<UnitData> HireUnits
    {
        get
        {
            return GetHireUnits();
        }
    }

    public List<UnitData> EnemyUnits { get; set; }

    /// <summary>
    /// True as soon as any unit the player does not yet own is affordable; HireUnits builds its
    /// candidate list anew on each read.
    /// </summary>
    public bool CanHireUnits
    {
        get
        {
            foreach (UnitData unit in HireUnits)
            {
                if (CanHireUnit(unit))
                {
                    return true;
                }
            }

            return false;
        }
    }

    #endregion

    #region Callback implementation

    protected virtual void OnActiveTeamChanged()
    {
        if (onActiveTeamChanged != null)
        {
            onActiveTeamChanged();
        }
    }

    protected virtual void OnUnitHired(UnitData unitData)
    {
        if (onUnitHired != null)
        {
            onUnitHired(unitData);
        }
    }

    #endregion

    #region Load data functions

    private void LoadUnitTypeDataFromFile()
    {
        var data = AManager<PersistenceManager>.Instance.LoadConfigFile("UnitTypeData");
        unitTypeDataInfo = new Dictionary<string, UnitTypeData>();
        XMLLoader<UnitTypeData> loader = new XMLLoader<UnitTypeData>();
        List<UnitTypeData> unitsDataList = loader.LoadFromString(data);
        foreach (UnitTypeData uData in unitsDataList)
        {
            try
            {
                unitTypeDataInfo.Add(uData.id, uData);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

    private void LoadBotData()
    {
        var data = AManager<PersistenceManager>.Instance.LoadConfigFile("PvPBotTypeData");
        bots = new Dictionary<PvPBotDificulty, PvPBotType>();
        XMLLoader<PvPBotType> loader = new XMLLoader<PvPBotType>();
        List<PvPBotType> botTypeList = loader.LoadFromString(data);
        foreach (PvPBotType botType in botTypeList)
        {
            bots.Add(botType.difficulty, botType);
        }
    }

    private void LoadBotProbabilities()
    {
        var xml_text = AManager<PersistenceManager>.Instance.LoadConfigFile("PvPBotProbability");
        botChances = new Dictionary<int, PvPBotProbability>();
        var bot_loader = new XMLLoader<PvPBotProbability>();
        List<PvPBotProbability> probabilities = bot_loader.LoadFromString(xml_text);
        // Sorting before insertion lets GetProbabilityEntry scan the keys from the smallest fights
        // threshold upward.
        probabilities.Sort((PvPBotProbability a, PvPBotProbability b) => { return a.fights.CompareTo(b.fights); });
        foreach (PvPBotProbability p in probabilities)
        {
            botChances.Add(p.fights, p);
        }
    }

    #endregion

    #region AManager implementation

    /// <summary>
    /// Does not call the base Init, so isInited is set only when AsyncInitCoroutine finishes.
    /// </summary>
    protected override void Init()
    {
        DDOnLoad.Add(gameObject);

        StartCoroutine(AsyncInitCoroutine());
    }

    /// <summary>
    /// Runs through UnityTask.Run, started by AsyncInitCoroutine, and fills the three tables the
    /// getters below read.
    /// </summary>
    protected override void AsyncInitFunction()
    {
        LoadBotData();
        LoadUnitTypeDataFromFile();
        LoadBotProbabilities();
    }

    #endregion

    #region Init function

    /// <summary>
    /// Must run after the async init, because unit.Type reads unitTypeDataInfo. A unit saved with
    /// rank 0 moves to the levelData entry one level above its own. For example, level 2 rank 0
    /// becomes level 3 with that entry's rank. If no such entry exists, the unit is left as it was.
    /// </summary>
    public void InitUserData(UserData uData)
    {
        playerUnits = uData.userUnits;
        activeUnits = uData.activeTeam;

        foreach (UnitData unit in playerUnits)
        {
            if (unit.rank == 0)
            {
                for (int i = 0; i < unit.Type.levelData.Count; i++)
                {
                    if (unit.Type.levelData[i].level == unit.level + 1)
                    {
                        unit.rank = unit.Type.levelData[i].rank;
                        unit.level++;
                        break;
                    }
                }
            }
        }

        foreach (UnitData unit in activeUnits)
        {
            if (unit.rank == 0)
            {
                for (int i = 0; i < unit.Type.levelData.Count; i++)
                {
                    if (unit.Type.levelData[i].level == unit.level + 1)
                    {
                        unit.rank = unit.Type.levelData[i].rank;
                        unit.level++;
                        break;
                    }
                }
            }
        }
    }

    #endregion

    #region Getters
    /// <summary>
    /// Picks uniformly among catalogue types with the given UnitType and returns that type's id, or
    /// null when none match.
    /// </summary>
    public string GetRndIdWithType(UnitType type)
    {
        List<UnitTypeData> unitsWithType = unitTypeDataInfo.Values.Where((utd) => { return utd.type == type; }).ToList();
        if (unitsWithType.Count > 0)
        {
            int rndIndex = UnityEngine.Random.Range(0, unitsWithType.Count);
            return unitsWithType[rndIndex].id;
        }
        return null;
    }

    /// <summary>
    /// Gets UnitTypeData by individual ID
    /// </summary>
    public UnitTypeData GetUnitTypeDataById(string id)
    {
        if(unitTypeDataInfo.ContainsKey(id))
        {
            return unitTypeDataInfo[id];
        }
        else
        {
            Debug.LogError("There is no such unit! " + id);
            return null;
        }
    }

    /// <summary>
    /// Searches freshly created hire-rank units, so the result is never one of the player's owned
    /// objects.
    /// </summary>
    public UnitData GetUnitDataByType(UnitType unitType)
    {
        return AllUnitsAvailableForPlayer.Find(unit => unit.Type.type == unitType);
    }

    public UnitData GetUnitByUID(string uid)
    {
        // Returns null when no owned unit has this uid.
        return playerUnits.FirstOrDefault(u => u.uid.Equals(uid));
    }

    public int GetDurationForUnitTraining(BattleUnit unit)
    {
        return GetDurationForUnitTraining(unit.UnitData);
    }

    /// <summary>
    /// Returns the training time of the unit's next level step. Returns 0 with a warning when the
    /// unit is at its last step or its current step is not in levelData.
    /// </summary>
    public int GetDurationForUnitTraining(UnitData uData)
    {
        UnitTypeData uType = GetUnitTypeDataById(uData.id);

        UnitLevelData nextULevel = uType.GetNextLevelData(uData.Level, uData.Rank);

        if (nextULevel == null)
        {
            Utils.LogWarning("UNABLE TO FIND LEVEL DATA!");
        }
        else
        {
            return nextULevel.durationInSec;
        }
        return 0;
    }

    #endregion

    #region Setters

    /// <summary>
    /// Ownership is decided by type id. The owned list is copied, sorted case-insensitively and
    /// binary-searched with UnitDataComparer, which compares the same way, so the search matches
    /// the sort. For example, owned [archer, Mage] makes a candidate with id mage count as owned.
    /// An unowned unit is hireable when the player has the first cost entry of its current level;
    /// an owned one never is.
    /// </summary>
    public bool CanHireUnit(UnitData uData)
    {
        if (PlayerUnits == null)
        {
            return false;
        }
        List<UnitData> sortedUnits = PlayerUnits.ToList();
        sortedUnits.Sort((a, b) => { return String.Compare(a.id, b.id, StringComparison.OrdinalIgnoreCase); });
        UnitDataComparer comparer = new UnitDataComparer();
        if (sortedUnits.BinarySearch(uData, comparer) < 0)
        {
            return AManager<ResourceManager>.Instance.HasRes(uData.CurrentUnitLevelData.cost[0]);
        }
        return false;
    }

    private sealed class UnitDataComparer : IComparer<UnitData>
    {
        public int Compare(UnitData x, UnitData y)
        {
            return String.Compare(x.id, y.id, StringComparison.OrdinalIgnoreCase);
        }
    }
    
    /// <summary>
    /// Throws if InitUserData has not yet set the owned list.
    /// </summary>
    public bool HasUserUnitsToFight()
    {
        return PlayerUnits.Count > 0;
    }

    public bool CheckUserUnitsToFight()
    {
        bool result = HasUserUnitsToFight();
        if(!result)
        {
            AManager<UIManager>.Instance.ShowNeedHireUnit();
        }
        return result;
    }

    public int GetPlayerRespect()
    {
        const int typesCount = 5;

        int result = 0;

        // Counts up from WARRIOR while the enum's integer value stays below 5, adding the best
        // respect found for each type.
        for (UnitType i = UnitType.WARRIOR; (int)i < typesCount; ++i)
        {
            result += GetMaxRespectOfUnitType(i);
        }

        return result;
    }

    public PvPBotType GetBotByType(PvPBotDificulty diff)
    {
        return bots[diff];
    }

    /// <summary>
    /// The unit joins the active team only when the team has fewer than MAX_UNITS_IN_TEAM members
    /// and none of them shares its UnitType. The hired event fires before the profile update is
    /// forced.
    /// </summary>
    public void HireUnit(UnitData uData)
    {
        playerUnits.Add(uData);
        UnitType uType = GetUnitTypeDataById(uData.id).type;
        if (activeUnits.Count < MAX_UNITS_IN_TEAM && activeUnits.FirstOrDefault((ua) => { return GetUnitTypeDataById(ua.id).type == uType; }) == null)
        {
            activeUnits.Add(uData);
        }

        OnUnitHired(uData);

        AManager<GameControl>.Instance.ForceUpdateUserProfile();
    }

    /// <summary>
    /// Moves the owned unit with this uid to its next levelData entry. An unknown uid, or a unit
    /// already at its last step, raises a NullReferenceException before any assignment; it is
    /// logged and the unit stays unchanged.
    /// </summary>
    public void LevelUpUnit(string uid)
    {
        try
        {
            UnitData u = playerUnits.FirstOrDefault(it => {return it.uid.Equals(uid); });

            UnitLevelData nextULevel = u.NextUnitLevelData;
            u.level = nextULevel.level;
            u.rank = nextULevel.rank;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    #endregion

    /// <summary>
    /// Replaces the active entry of the same UnitType with a new hire-rank UnitData built from the
    /// type, not with the passed object, so the entry gets a new uid. ActiveUnits later maps it to
    /// the owned unit by id. Does nothing until InitUserData has set the team.
    /// </summary>
    public void SetPlayerUnit(UnitData unit)
    {
        if (activeUnits == null)
        {
            return;
        }

        var existingActiveUnit = activeUnits.Find(activeUnit => activeUnit.Type.type == unit.Type.type);
        if (existingActiveUnit != null)
        {
            activeUnits.Remove(existingActiveUnit);
        }

        activeUnits.Add(UnitData.CreateNewUnitData(unit.Type));

        OnActiveTeamChanged();
    }

    /// <summary>
    /// Creates new UnitData objects on every call, so callers may sort or remove entries from the
    /// result.
    /// </summary>
    private List<UnitData> GetAllUnitsAvailableForPlayer()
    {
        List<UnitData> allUnits = new List<UnitData>();

        foreach (UnitTypeData unitType in unitTypeDataInfo.Values)
        {
            if (unitType.availableForPlayer)
            {
                allUnits.Add(UnitData.CreateNewUnitData(unitType));
            }
        }

        return allUnits;
    }

    /// <summary>
    /// Removes each owned type id from the catalogue list with the same case-insensitive binary
    /// search, then orders the rest by sortWeight. Before InitUserData it returns every
    /// player-available type in catalogue order.
    /// </summary>
    private List<UnitData> GetHireUnits()
    {
        if (PlayerUnits == null)
        {
            return AllUnitsAvailableForPlayer;
        }
        List<UnitData> availableUnits = AllUnitsAvailableForPlayer;
        availableUnits.Sort((a, b) => { return String.Compare(a.id, b.id, StringComparison.OrdinalIgnoreCase); });
        UnitDataComparer comparer = new UnitDataComparer();
        foreach (UnitData unit in PlayerUnits)
        {
            var index = availableUnits.BinarySearch(unit, comparer);
            if (index < 0)
            {
                continue;
            }
            availableUnits.RemoveAt(index);
        }
        availableUnits.Sort((a, b) => { return a.Type.sortWeight.CompareTo(b.Type.sortWeight); });
        return availableUnits;
    }

    private int GetMaxRespectOfUnitType(UnitType type)
    {
        UnitData unit = GetUnitWithMaxLevelOfType(type);
        if (unit == null)
        {
            return 0;
        }

        if (unit.Type.type != type)
        {
            return 0;
        }

        UnitLevelData lvlData = GetLevelData(unit);

        if (lvlData == null)
        {
            return 0;
        }

        return lvlData.respect;
    }

    /// <summary>
    /// Chooses by the respect of each unit's current level data and keeps the owned unit of this
    /// type with the highest value. On a tie the unit earlier in playerUnits is kept.
    /// </summary>
    private UnitData GetUnitWithMaxLevelOfType(UnitType type)
    {
        if (playerUnits == null || playerUnits.Count <= 0)
        {
            return null;
        }

        var filteredUnits = new List<UnitData>();

        foreach (UnitData unitData in playerUnits)
        {
            if (GetUnitTypeDataById(unitData.id).type == type)
            {
                filteredUnits.Add(unitData);
            }
        }

        if (filteredUnits.Count == 0)
        {
            return null;
        }

        UnitData maxLevelUnitData = filteredUnits[0];

        for (var i = 1; i < filteredUnits.Count; i++)
        {
            var nextUnit = GetLevelData(filteredUnits[i]);
            var maxUnit = GetLevelData(maxLevelUnitData);
            if (nextUnit.respect > maxUnit.respect)
            {
                maxLevelUnitData = filteredUnits[i];
            }
        }

        return maxLevelUnitData;
    }

    /// <summary>
    /// Finds the catalogue entry whose level and rank match exactly; the result is null when none
    /// does.
    /// </summary>
    private UnitLevelData GetLevelData(string id, int level, int rank)
    {
        UnitTypeData unit = GetUnitTypeDataById(id);

        return unit.GetLevelData(level, rank);
    }

    /// <summary>
    /// Uses the clamped Level and Rank, not the raw fields.
    /// </summary>
    private UnitLevelData GetLevelData(UnitData uData)
    {
        return GetLevelData(uData.id, uData.Level, uData.Rank);
    }

    /// <summary>
    /// Takes the first threshold at or above today's fight count. With thresholds 3, 10 and 20,
    /// five fights today pick the row for 10 and three fights pick the row for 3. An empty
    /// botChances table makes the index -1 and throws.
    /// </summary>
    private PvPBotProbability GetProbabilityEntry()
    {
        int battles_today = AManager<PersistenceManager>.Instance.FightsToday;
        var dict_entries = new List<int>(botChances.Keys);
        PvPBotProbability entry = botChances[dict_entries[dict_entries.Count - 1]]; // If there's no place for this battle, generate last one
        for (int i = 0; i < dict_entries.Count; ++i)
        {
            if (battles_today <= dict_entries[i])
            {
                entry = botChances[dict_entries[i]];
                break;
            }
        }
        return entry;
    }

    private PvPBotDificulty GetDifficultyFromEntry(PvPBotProbability probability)
    {
        // Range(int, int) excludes the upper bound, so rnd is 0..99. Cumulative chances [50, 30,
        // 20] with rnd 65 give index 1. Indices past 2 become 2; if the sum does not pass rnd, the
        // result is EASY.
        int rnd = UnityEngine.Random.Range(0, 100);
        int previous = 0;
        var dif = PvPBotDificulty.EASY;
        for (var i = 0; i < probability.botChances.Count; ++i)
        {
            previous += probability.botChances[i];
            if (rnd < previous)
            {
                if (i < 0 || i > 2)
                {
                    i = 2;
                }
                dif = (PvPBotDificulty)i;
                break;
            }
        }
        return dif;
    }
}
