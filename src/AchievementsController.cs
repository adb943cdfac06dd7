/*
 * Tracks player achievements. Level definitions come from the AchievementData config, while
 * per-player stat counters and per-achievement reached and claimed levels are restored from
 * UserData by InitUserData. Game events from UnitManager and ResourceManager feed IncrementValue,
 * which saves the profile and asks GameControl to update achievements. UpdateAchievementsState
 * then raises each achievement's level while its stat meets the next task, and AcceptAchievement
 * claims reached levels one at a time and grants their rewards. InitUserData must run before
 * IncrementValue, SetValue, GetAchievementState or ResetAll, since it creates the two dictionaries
 * they read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;

public class AchievementsController : AManager<AchievementsController> {
    private XMLLoader<AchievementData> xmlLoader;
    /// <summary>
    /// Maps a stat id to its accumulated counter; every achievement with that statId reads its
    /// progress from here.
    /// </summary>
    private Dictionary<string, StatValue> reachedStats;
    /// <summary>
    /// Maps an achievement id to its state; ids with no entry are treated as a fresh
    /// AchievementState by GetAchievementState.
    /// </summary>
    private Dictionary<string, AchievementState> achievementsState;

    public List<AchievementData> achievementsData { get; private set; }
    private XMLLoader<AchievementData> XmlLoader {
        get {
            if (xmlLoader == null) {
                xmlLoader = new XMLLoader<AchievementData>();
            }
            return xmlLoader;
        }
    }

    /// <summary>
    /// Loads the definitions, then hooks UnitManager and ResourceManager events. The event handlers
    /// write to reachedStats, which stays null until InitUserData runs.
    /// </summary>
    protected override void Init() {
        DDOnLoad.Add(this.gameObject);
        LoadAchievementsData();
        SetValuesListeners();
        base.Init();
    }

    /// <summary>
    /// Resets all progress, sets the stat named by each public static field of
    /// Constants.AchievementsStatId to 50 through reflection, then recomputes levels.
    /// </summary>
    private IEnumerator test() {
        yield return new WaitForSeconds(1);

        ResetAll();
        var t = typeof(Constants.AchievementsStatId);
        var fields = t.GetFields(BindingFlags.Public | BindingFlags.Static);
        foreach (var fi in fields) {
            SetValue(fi.GetValue(null) as string, 50);
        }
        UpdateAchievementsState();
    }
    /// <summary>
    /// Leaves achievementsData as a non-null list in every case: a missing or empty config, or a
    /// parse that returns null, yields an empty list.
    /// </summary>
    protected void LoadAchievementsData() {
        string data = PersistenceManager.Instance.LoadConfigFile("AchievementData");
        if (!String.IsNullOrEmpty(data)) {
            achievementsData = XmlLoader.LoadFromString(data);
        }
        if (achievementsData == null) {
            achievementsData = new List<AchievementData>();
        }
    }
    /// <summary>
    /// Replaces both dictionaries and discards earlier values; with no saved achievements block
    /// they stay empty. A later entry with a repeated id overwrites an earlier one.
    /// </summary>
    public void InitUserData(UserData data) {
        achievementsState = new Dictionary<string, AchievementState>();
        reachedStats = new Dictionary<string, StatValue>();

        if (data.achievements == null) {
            return;
        }
        if (data.achievements.state != null) {
            foreach (AchievementState state in data.achievements.state) {
                achievementsState[state.id] = state;
            }
        }
        if (data.achievements.reachedStats != null) {
            foreach (StatValue stat in data.achievements.reachedStats) {
                reachedStats[stat.id] = stat;
            }
        }
    }
    /// <summary>
    /// Counts achievements that have reached levels not yet claimed (acceptedLevel below level),
    /// not the total ever earned. An achievement at level 3 with 1 accepted counts once until both
    /// remaining levels are claimed.
    /// </summary>
    public int numAchievementsGot {
        get {
            if (achievementsState == null) {
                return 0;
            }

            int res = 0;
            foreach (AchievementState state in achievementsState.Values) {
                if (state.acceptedLevel < state.level) {
                    ++res;
                }
            }
            return res;
        }
    }
    /// <summary>
    /// Claims only the next unclaimed level per call. With level 3 and acceptedLevel 1 it grants
    /// levels[1].reward, moves acceptedLevel to 2 and saves the profile; when nothing is pending it
    /// returns without saving.
    /// </summary>
    public void AcceptAchievement(string id) {
        AchievementState achievementState = GetAchievementState(id);
        AchievementData achievementData = achievementsData.FirstOrDefault(u => u.id == id);
        if (achievementData.levels == null) {
            return;
        }

        if (achievementState.acceptedLevel < achievementState.level) {
            achievementData.levels[achievementState.acceptedLevel].reward.ForEach(res => {
                ResourceManager.Instance.AddRes(res);
            });
            achievementState.acceptedLevel += 1;
        } else {
            return;
        }
        // Written back because GetAchievementState returns a new state, not stored in the
        // dictionary, for ids seen for the first time.
        achievementsState[id] = achievementState;

        GameControl.Instance.ForceUpdateUserProfile();
    }

    /// <summary>
    /// Returns the reward of the next level to claim, indexed by acceptedLevel, or null once
    /// acceptedLevel reaches MAX_LEVEL.
    /// </summary>
    public List<Resource> GetAchievementReward(AchievementData data) {
        int level = GetAchievementState(data.id).acceptedLevel;
        if (level >= Constants.Achievements.MAX_LEVEL) {
            return null;
        }
        return data.levels[level].reward;
    }
    /// <summary>
    /// Returns null for definitions without levels before delegating.
    /// </summary>
    public List<Resource> GetAchievementReward(string id) {
        AchievementData data = achievementsData.FirstOrDefault(u => u.id == id);
        if (data.levels == null) {
            return null;
        }
        return GetAchievementReward(data);
    }
    /// <summary>
    /// Returns the task of the next unclaimed level, as the AchievementData overload does, and 0
    /// for an unknown id.
    /// </summary>
    public int GetAchievementTask(string id) {
        return GetAchievementTask(achievementsData.FirstOrDefault(u => u.id == id));
    }
    /// <summary>
    /// Returns 0 for a null definition or when every level up to MAX_LEVEL is claimed; otherwise
    /// returns the task of levels[acceptedLevel].
    /// </summary>
    public int GetAchievementTask(AchievementData data) {
        if (data == null) {
            return 0;
        }
        int level = GetAchievementState(data.id).acceptedLevel;
        if (level >= Constants.Achievements.MAX_LEVEL) {
            return 0;
        }
        return data.levels[level].task;
    }
    /// <summary>
    /// Progress is the raw stat total, not an amount relative to the previous level's task.
    /// </summary>
    public int GetAchievementProgress(AchievementData data) {
        return GetReachedStat(data.statId);
    }
    /// <summary>
    /// Returns the stat total divided by the next unclaimed level's task, checking against
    /// levels.Count rather than MAX_LEVEL. It returns 1 when all listed levels are claimed and 0
    /// for a zero task. The result is not clamped, so a stat of 150 against a task of 100 gives
    /// 1.5.
    /// </summary>
    public float GetAchievementPercentProgress(AchievementData data) {
        int level = GetAchievementState(data.id).acceptedLevel;
        if (level >= data.levels.Count) {
            return 1.0f;
        }

        float task = data.levels[level].task;
        float progress = GetAchievementProgress(data);

        if (task == 0f) {
            return 0f;
        }

        return progress / task;
    }
    /// <summary>
    /// For unknown ids returns a new AchievementState that is not added to the dictionary, so
    /// callers that change it must store it back.
    /// </summary>
    public AchievementState GetAchievementState(string id) {
        if (achievementsState.ContainsKey(id)) {
            return achievementsState[id];
        }
        return new AchievementState(id);
    }
    /// <summary>
    /// Raises each achievement's level while its stat meets the task of levels[level], stopping at
    /// MAX_LEVEL, so one call can pass several levels. For example, tasks 10, 50 and 100 with a
    /// stat of 60 take level 0 to 2. The profile is saved once, and only if some level changed.
    /// </summary>
    public void UpdateAchievementsState() {
        if (achievementsData == null) {
            return;
        }

        bool changed = false;
        foreach (var achievementData in achievementsData) {
            AchievementState achievementState = GetAchievementState(achievementData.id);
            while (achievementState.level < Constants.Achievements.MAX_LEVEL && GetReachedStat(achievementData.statId) >= achievementData.levels[achievementState.level].task) {
                achievementState.level += 1;
                achievementsState[achievementData.id] = achievementState;
                changed = true;
            }
        }
        if (changed) {
            GameControl.Instance.ForceUpdateUserProfile();
        }
    }
    /// <summary>
    /// While the tutorial runs, only UNITS_COUNTER is counted. A first increment creates the
    /// counter at n. Every accepted call saves the profile and asks GameControl to update
    /// achievements.
    /// </summary>
    public void IncrementValue(string statId, int n = 1) {
        if (GameControl.Instance.TutorialInAction && !statId.Equals(Constants.AchievementsStatId.UNITS_COUNTER)) {
            return;
        }
        if (!reachedStats.ContainsKey(statId)) {
            reachedStats.Add(statId, new StatValue(statId, n));
        } else {
            reachedStats[statId].value += n;
        }
        OnStatChanged();
    }
    /// <summary>
    /// Unlike IncrementValue, this ignores every stat while the tutorial runs. An unchanged value
    /// returns early without saving or notifying.
    /// </summary>
    public void SetValue(string statId, int newValue) {
        if (GameControl.Instance.TutorialInAction) {
            return;
        }
        if (!reachedStats.ContainsKey(statId)) {
            reachedStats.Add(statId, new StatValue(statId, newValue));
        } else if (reachedStats[statId].value != newValue) {
            reachedStats[statId].value = newValue;
        } else {
            return;
        }
        OnStatChanged();
    }
    /// <summary>
    /// Empties both dictionaries without saving the profile or notifying GameControl.
    /// </summary>
    public void ResetAll() {
        achievementsState.Clear();
        reachedStats.Clear();
    }
    private void OnStatChanged() {
        GameControl.Instance.ForceUpdateUserProfile();
        GameControl.Instance.UpdateAchievements();
    }
    /// <summary>
    /// Returns 0 before InitUserData has run and for stats never recorded.
    /// </summary>
    private int GetReachedStat(string statId) {
        if (reachedStats == null) {
            return 0;
        }

        if (reachedStats.ContainsKey(statId)) {
            return reachedStats[statId].value;
        }
        return 0;
    }

    /// <summary>
    /// Returns the dictionary values as lists for storing in the user profile.
    /// </summary>
    public List<AchievementState> GetAchievementsStateSaved() {
        return Utils.DictToValueList(achievementsState);
    }

    public List<StatValue> GetReachedStatsSaved() {
        return Utils.DictToValueList(reachedStats);
    }

    /// <summary>
    /// Requires the UnitManager and ResourceManager instances to exist at Init time.
    /// </summary>
    private void SetValuesListeners() {
        UnitManager.Instance.onUnitHired += OnUnitHired;
        ResourceManager.Instance.onResRemoved += OnResRemoved;
        ResourceManager.Instance.onResAdded += OnResAdded;
        ResourceManager.Instance.onSpheresUpacked += OnSpheresUnpacked;
    }

    private void OnSpheresUnpacked(int count) {
        IncrementValue(Constants.AchievementsStatId.SPHERES_UNPACKED_COUNTER, count);
    }

    /// <summary>
    /// Counts spell uses by the removed amount; other resource types are ignored.
    /// </summary>
    private void OnResRemoved(Resource res) {
        switch (res.type) {
            case ResourceType.SPELL_HEAL:
                IncrementValue(Constants.AchievementsStatId.USING_SPELL_HEAL_COUNTER, res.count);
                break;
            case ResourceType.SPELL_LIGHT:
                IncrementValue(Constants.AchievementsStatId.USING_SPELL_LIGHT_COUNTER, res.count);
                break;
            case ResourceType.SPELL_RESURRECTION:
                IncrementValue(Constants.AchievementsStatId.USING_SPELL_RESURRECT_COUNTER, res.count);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only medals gained are counted.
    /// </summary>
    private void OnResAdded(Resource res) {
        switch (res.type) {
            case ResourceType.MEDAL:
                IncrementValue(Constants.AchievementsStatId.MEDALS_COUNTER, res.count);
                break;
        }
    }

    private void OnUnitHired(UnitData unitData) {
        IncrementValue(Constants.AchievementsStatId.UNITS_COUNTER, 1);
    }
}
