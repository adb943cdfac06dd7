/*
 * Defines ActivityData, a timed activity with start and end times, and ActivityManager, which runs
 * these activities and reports their completion. Activity type settings come from the
 * ActivityTypeData config. InitWithUserData restores saved activities, starts the auto activities
 * that grant periodic resource rewards, and finishes those that expired while offline. Training,
 * cooldown and magic production activities are polled by a coroutine once per second; when done,
 * they move from currentActivities to completedActivities, where FinishActivity applies their
 * effect and raises the matching event. Finish events that find no listener are queued, and the
 * training ones are replayed after the next scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;

/// <summary>
/// A timed activity tied by requireId to a unit uid, a shop entry id or a magic production id; it
/// carries XmlSerializer attributes and is saved through GetSaveData.
/// </summary>
[System.Serializable]
public class ActivityData {
    //not needed to serialize!!!!
    [XmlIgnore]
    public float PercentageComplete {
        // Divides the whole seconds elapsed since StartTime by DurationInSec, capped at 1 but not
        // floored. With a 60 s duration and 30.7 s elapsed it gives 30/60 = 0.5. Completion is
        // judged by StartTime plus the duration, not by EndTime.
        get {
            float elapsedSecs = (int)(DateTime.Now - StartTime).TotalSeconds;
            float ratio = elapsedSecs / DurationInSec;
            ratio = ratio > 1f ? 1 : ratio;
            return ratio;
        }
    }

    public TimeSpan RemainingTime
    {
        // Returns the time until EndTime, or a zero TimeSpan once EndTime has passed.
        get {
            TimeSpan rem = EndTime - DateTime.Now;
            if (rem.TotalSeconds < 0) {
                return new TimeSpan();
            }
            return rem;
        }
    }

    /// <summary>
    /// Looks up the type's config in ActivityManager on every read; because it is get-only,
    /// XmlSerializer does not store it.
    /// </summary>
    public bool IsAutoActivity {
        get {
            return ActivityManager.Instance.GetTypeDataByType(Type).isAuto;
        }
    }

    /// <summary>
    /// Parameterless constructor needed by XmlSerializer.
    /// </summary>
    public ActivityData() {
    }

    public ActivityData(ActivityType type, float duration, DateTime startTime) {
        Type = type;
        DurationInSec = duration;
        Reset(startTime);
    }

    public ActivityData(ActivityType type, float duration, DateTime startTime, string reqId) {
        Type = type;
        DurationInSec = duration;
        Reset(startTime);
        requireId = reqId;
    }

    public ActivityType Type { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public float DurationInSec { get; set; }
    public string requireId { get; set; }

    /// <summary>
    /// Backdates StartTime by the full duration so PercentageComplete reads 1 and RemainingTime
    /// reads zero.
    /// </summary>
    public void CompleteNow() {
        StartTime = DateTime.Now.AddSeconds(-DurationInSec);
        EndTime = DateTime.Now;
    }

    /// <summary>
    /// RES_LIFE_GENERATION activities are aligned to the start of the given day: a start at
    /// 14:35:20 becomes 00:00:00 of that day (fractional seconds kept), and EndTime is that start
    /// plus the duration. Other types start exactly at startTime.
    /// </summary>
    public void Reset(DateTime startTime) {
        if (Type == ActivityType.RES_LIFE_GENERATION) {
            StartTime = startTime - new TimeSpan(startTime.Hour, startTime.Minute, startTime.Second);
        } else {
            StartTime = startTime;
        }
        EndTime = StartTime.AddSeconds(DurationInSec);
    }
}

public class ActivityManager : AManager<ActivityManager> {
    /// <summary>
    /// Type settings keyed by ActivityType, filled from config in Init.
    /// </summary>
    private Dictionary<ActivityType, ActivityTypeData> activityData;
    /// <summary>
    /// Holds finished activities whose completion event had no listener; duplicates are not added.
    /// </summary>
    private readonly List<ActivityData> unfiredActivities = new List<ActivityData>();

    /// <summary>
    /// Rebuilt on each start from LastOnline and never saved.
    /// </summary>
    private List<ActivityData> autoActivities;
    /// <summary>
    /// Running training, cooldown and magic production activities, saved together with
    /// completedActivities.
    /// </summary>
    private List<ActivityData> currentActivities;
    /// <summary>
    /// Expired activities waiting for FinishActivity; entries of types it does not handle stay
    /// here.
    /// </summary>
    private List<ActivityData> completedActivities;

    public delegate void OnActivityFinish<in T>(ActivityType type, T data);
    public event OnActivityFinish<UnitData> onTrainingActivityFinish;
    public event OnActivityFinish<ShopEntryData> onCoolDownActivityFinish;
    public event OnActivityFinish<string> onCoolDownAnyEntryActivityFinish;
    public event OnActivityFinish<MagicProdEntry> onCreateMagicActivityFinish;

    /// <summary>
    /// Raises the event that matches the activity type. A TRAINING finish, or a COOLDOWN finish
    /// carrying ShopEntryData, is queued in unfiredActivities when it has no subscriber; a COOLDOWN
    /// carrying only an id string is never queued. For MAGIC_PRODUCTION,
    /// MagicCreationManager.Subscribe is called first when nothing listens.
    /// </summary>
    protected virtual void OnActivityFinishRoutine<T>(ActivityData activityData, T data) {
        bool customListenerWasCalled = true;
        switch (activityData.Type) {
            case ActivityType.TRAINING:
                if (onTrainingActivityFinish != null) {
                    onTrainingActivityFinish(activityData.Type, data as UnitData);
                }
                customListenerWasCalled = onTrainingActivityFinish != null;
                break;
            case ActivityType.COOLDOWN:
                if(data is string &&  onCoolDownAnyEntryActivityFinish != null) {
                    onCoolDownAnyEntryActivityFinish(activityData.Type, data as string);
                }
                if (data is ShopEntryData) {
                    if (onCoolDownActivityFinish != null) {
                        onCoolDownActivityFinish(activityData.Type, data as ShopEntryData);
                    }
                    customListenerWasCalled = onCoolDownActivityFinish != null;
                }
                break;
            case ActivityType.MAGIC_PRODUCTION:
                if (onCreateMagicActivityFinish == null) {
                    MagicCreationManager.Instance.Subscribe();
                }
                onCreateMagicActivityFinish(activityData.Type, data as MagicProdEntry);
                customListenerWasCalled = onCreateMagicActivityFinish != null;
                break;
        }
        if (customListenerWasCalled) {
            return;
        }
        if (unfiredActivities.Contains(activityData)) {
            return;
        }
        unfiredActivities.Add(activityData);
    }

    /// <summary>
    /// Loads the config and creates the lists here; saved activities are added later by
    /// InitWithUserData.
    /// </summary>
    protected override void Init() {
        DDOnLoad.Add(this.gameObject);
        LoadActivityData();
        autoActivities = new List<ActivityData>();
        currentActivities = new List<ActivityData>();
        completedActivities = new List<ActivityData>();
        base.Init();
    }

    /// <summary>
    /// Splits saved activities by completion. Auto activities start next; then VerifyActivities
    /// re-checks the current ones by EndTime, restarts those still running and finishes the expired
    /// ones.
    /// </summary>
    public void InitWithUserData(UserData uData) {
        List<ActivityData> activities = uData.userActivities;
        foreach (ActivityData activity in activities) {
            if (activity.PercentageComplete < 1f) {
                currentActivities.Add(activity);
            } else {
                completedActivities.Add(activity);
            }
        }
        StartAutoActivities();
        VerifyActivities();
        
    }

    /// <summary>
    /// Unity scene-load message; replays queued finish events for the new scene.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        StartCoroutine(BroadcastAllUnfiredActivity());        
    }

    /// <summary>
    /// Waits one frame so objects in the loaded scene can subscribe first. Only TRAINING entries
    /// are replayed, yet the whole queue is cleared, so queued COOLDOWN entries are dropped.
    /// </summary>
    private IEnumerator BroadcastAllUnfiredActivity() {
        yield return null;
        foreach (ActivityData activityData in unfiredActivities) {
            if (activityData.Type != ActivityType.TRAINING) {
                continue;
            }
            OnActivityFinishRoutine(activityData, UnitManager.Instance.GetUnitByUID(activityData.requireId));
        }
        unfiredActivities.Clear();
    }

    private void LoadActivityData() {
        LoadDataFromFile();
    }

    /// <summary>
    /// Builds the type table; a repeated type in config makes Dictionary.Add throw.
    /// </summary>
    private void LoadDataFromFile() {
        string data = PersistenceManager.Instance.LoadConfigFile("ActivityTypeData");
        activityData = new Dictionary<ActivityType, ActivityTypeData>();
        XMLLoader<ActivityTypeData> loader = new XMLLoader<ActivityTypeData>();
        List<ActivityTypeData> activityDataList = loader.LoadFromString(data);
        foreach (ActivityTypeData activityTypeData in activityDataList) {
            activityData.Add(activityTypeData.type, activityTypeData);
        }
    }

    /// <summary>
    /// Returns null for types missing from config.
    /// </summary>
    public ActivityTypeData GetTypeDataByType(ActivityType type) {
        if (activityData.ContainsKey(type)) {
            return activityData[type];
        }
        return null;
    }

    /// <summary>
    /// Matches requireId across all current activity types and returns the first hit.
    /// </summary>
    public ActivityData GetActivityData(string requireId) {
        return currentActivities.FirstOrDefault(aData => aData.requireId.Equals(requireId));
    }

    public ActivityData GetActivityDataByType(ActivityType type) {
        return currentActivities.FirstOrDefault(aData => aData.Type == type);
    }

    public ActivityData GetAutoActivityDataByType(ActivityType type) {
        return autoActivities.FirstOrDefault(aData => aData.Type == type);
    }

    public bool IsUnitOnTraining() {
        return currentActivities.FirstOrDefault(activity => activity.Type == ActivityType.TRAINING) != null;
    }

    public ActivityData UnitOnTraining() {
        return currentActivities.FirstOrDefault(activity => activity.Type == ActivityType.TRAINING);
    }

    public bool IsUnitOnTraining(UnitData uData) {
        return GetActivityDataForUnit(uData) != null;
    }

    public float GetUnitTrainingProgress(UnitData uData) {
        ActivityData aData = GetActivityDataForUnit(uData);
        if (aData != null) {
            return aData.PercentageComplete;
        }
        return 0f;
    }

    /// <summary>
    /// Matches the unit uid against the requireId of any current activity, whatever its type.
    /// </summary>
    public ActivityData GetActivityDataForUnit(UnitData uData) {
        if (currentActivities.Count > 0) {
            foreach (ActivityData aData in currentActivities) {
                if (aData.requireId.Equals(uData.uid)) {
                    return aData;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Computes the gem cost to speed up a unit. It prices the remaining minutes of the unit's
    /// running activity, or, with none, the duration of its next level; with neither it returns 1
    /// diamond. A next level of 1800 s is priced as 30 minutes.
    /// </summary>
    public Resource GetGemsForAcceleration(UnitData uData) {
        Resource res = new Resource(ResourceType.DIAMOND, 1);
        ActivityData activityData = GetActivityDataForUnit(uData);
        if (activityData == null) {
            if (uData.NextUnitLevelData != null) {
                float min = uData.NextUnitLevelData.durationInSec / 60f;
                res.count = AproximateValue(min);
            }
            return res;
        }
        res.count = AproximateValue((float)activityData.RemainingTime.TotalMinutes);
        return res;
    }

    /// <summary>
    /// Rounds minutes up to whole TIME_PER_GEM_IN_MINS steps, with a minimum of 1. With a step of
    /// 10, 25 minutes gives floor 2 plus 1 for the remainder of 5, so 3; 20 minutes gives 2; 0
    /// minutes gives 1.
    /// </summary>
    private int AproximateValue(float minutes) {

        int count = Mathf.FloorToInt(minutes / Constants.Activities.TIME_PER_GEM_IN_MINS);

        float frac = minutes % Constants.Activities.TIME_PER_GEM_IN_MINS;

        if (!Mathf.Approximately(frac, 0)) {
            count++;
        }

        return Mathf.Max(count, 1);
    }

    public bool IsEntryInCooldown(ShopEntryData data) {
        return GetActivityDataForShopEntry(data) != null;
    }

    /// <summary>
    /// Returns true if any current activity, of any type, has this requireId.
    /// </summary>
    public bool IsEntryInCooldown(string id) {
        var aData = currentActivities.FirstOrDefault(x => x.requireId.Equals(id));
        return aData != null;
    }

    public ActivityData GetActivityDataForShopEntry(ShopEntryData data) {
        return currentActivities.FirstOrDefault(aData => aData.requireId.Equals(data.id));
    }

    public float GetShopEntryCooldownProgress(ShopEntryData uData) {
        ActivityData aData = GetActivityDataForShopEntry(uData);
        if (aData != null) {
            return aData.PercentageComplete;
        }
        return 0f;
    }

    /// <summary>
    /// Creates one auto activity per isAuto type, starting at LastOnline so time spent offline is
    /// credited by AutoActivityCoroutine. A non-auto entry logs a warning and stops the loop,
    /// leaving later ones unstarted.
    /// </summary>
    private void StartAutoActivities() {
        foreach (ActivityTypeData activityType in activityData.Values.Where(ad => ad.isAuto)) {
            if (activityType.isAuto) {
                autoActivities.Add(new ActivityData(activityType.type, activityType.durationInSec, PersistenceManager.Instance.LastOnline));
            }
        }

        foreach (ActivityData autoA in autoActivities) {
            if (!autoA.IsAutoActivity) {
                Utils.LogWarning("Unable to start auto activity - activity is not auto!");
                return;
            }
            StartCoroutine(AutoActivityCoroutine(autoA));
        }
    }

    public void RestartActivity(ActivityData data) {
        StartCoroutine(GenericActivityCoroutine(data));
    }

    /// <summary>
    /// Adds the training, starts its completion coroutine and saves the profile right away so the
    /// running training is persisted.
    /// </summary>
    public ActivityData StartTraining(string unitUID) {
        ActivityData data = GenerateActivityDataByType(unitUID, ActivityType.TRAINING);
        currentActivities.Add(data);
        RestartTraining(data);
        GameControl.Instance.ForceUpdateUserProfile();
        return data;
    }

    /// <summary>
    /// Completes a training early. CompleteNow makes the activity read as done, and
    /// FinishCurrentActivity moves it to completed, so the polling coroutine later finds it gone
    /// from currentActivities and stops.
    /// </summary>
    public void FinishTraining(UnitData unitData) {
        ActivityData activityData = GetActivityDataForUnit(unitData);
        activityData.CompleteNow();
        FinishCurrentActivity(activityData);
    }

    public void RestartTraining(ActivityData trainingData) {
        StartCoroutine(GenericActivityCoroutine(trainingData));
    }

    public void StartCooldown(string entryId) {
        ActivityData cooldownData = GenerateActivityDataByType(entryId, ActivityType.COOLDOWN);
        currentActivities.Add(cooldownData);
        StartCoroutine(GenericActivityCoroutine(cooldownData));
    }

    /// <summary>
    /// Returns null for other types.
    /// </summary>
    private ActivityData GenerateActivityDataByType(string requiredID, ActivityType type) {

        switch (type) {
            case ActivityType.TRAINING:
                return GenerateActivityDataForTraining(requiredID);
            case ActivityType.COOLDOWN:
                return GenerateActivityDataForDailyCooldown(requiredID);
            case ActivityType.MAGIC_PRODUCTION:
                return GenerateActivityDataForCreateMagic(requiredID);
            default:
                return null;
                
        }
    }

    private ActivityData GenerateActivityDataForCreateMagic(string magicUniqueId)
    {
        ActivityTypeData typeData = ActivityManager.Instance.GetTypeDataByType(ActivityType.MAGIC_PRODUCTION);

        MagicProdEntry magicProdInfo = MagicCreationManager.Instance.GetMagicProdInfoByUniqueId(magicUniqueId);
        
        float duration = magicProdInfo.timeSec;
        return new ActivityData(typeData.type, duration, DateTime.Now, magicUniqueId);
    }

    /// <summary>
    /// The duration runs from now to the next local midnight, so cooldowns end at the change of
    /// day; started at 18:00, one lasts 6 hours, or 21600 s.
    /// </summary>
    private ActivityData GenerateActivityDataForDailyCooldown(string entryId) {
        ActivityTypeData typeData = ActivityManager.Instance.GetTypeDataByType(ActivityType.COOLDOWN);

        DateTime now = DateTime.Now;
        DateTime startDate = new DateTime(now.Year, now.Month, now.Day, 00, 00, 00);
        DateTime endDate = startDate.AddDays(1);

        TimeSpan ts = endDate - now;

        return new ActivityData(typeData.type, (float)ts.TotalSeconds, DateTime.Now, entryId);
    }

    private ActivityData GenerateActivityDataForTraining(string unitUID) {
        ActivityTypeData typeData = ActivityManager.Instance.GetTypeDataByType(ActivityType.TRAINING);

        UnitData uData = UnitManager.Instance.GetUnitByUID(unitUID);
        float duration = UnitManager.Instance.GetDurationForUnitTraining(uData);
        return new ActivityData(typeData.type, duration, DateTime.Now, unitUID);
    }

    /// <summary>
    /// Handles TRAINING, COOLDOWN and MAGIC_PRODUCTION. TRAINING levels the unit up before fetching
    /// it, so listeners get the updated data. When no shop entry or magic entry is found, the raw
    /// requireId string is sent instead. Handled items are removed after the loop, since removing
    /// them inside the foreach would invalidate the enumerator. The profile is saved at the end.
    /// </summary>
    private void FinishActivity() {

        if (completedActivities.Count <= 0) {
            Utils.LogWarning("Unable to finish activity! There are no completed activities");
            return;
        }

        List<ActivityData> finishedActivities = new List<ActivityData>(); 
        
        foreach (ActivityData data in completedActivities) {
            if (data.Type == ActivityType.TRAINING) {
                Utils.Log("TRAINING COMPLETE");

                UnitManager.Instance.LevelUpUnit(data.requireId);
                UnitData uData = UnitManager.Instance.GetUnitByUID(data.requireId);

                finishedActivities.Add(data);
                OnActivityFinishRoutine(data, uData);
            }
            if (data.Type == ActivityType.COOLDOWN) {
                Utils.Log("COOLDOWN'S OVER");

                finishedActivities.Add(data);
                ShopEntryData entryData = ShopManager.Instance.GetEntryData(data.requireId);
                if (entryData == null) {
                    OnActivityFinishRoutine(data, data.requireId);
                } else {
                    OnActivityFinishRoutine(data, ShopManager.Instance.GetEntryData(data.requireId));
                }
            }
            if (data.Type == ActivityType.MAGIC_PRODUCTION) {
                Utils.Log("MAGIC CREATION COMPLETE");

                finishedActivities.Add(data);
                MagicProdEntry magicProdInfo = MagicCreationManager.Instance.GetMagicProdInfoByUniqueId(data.requireId);
                if (magicProdInfo == null) {
                    OnActivityFinishRoutine(data, data.requireId);
                } else {
                    OnActivityFinishRoutine(data, magicProdInfo);
                }
            }
        }
        foreach (ActivityData completedActivity in finishedActivities) {
            completedActivities.Remove(completedActivity);
        }
        GameControl.Instance.ForceUpdateUserProfile();
    }

    /// <summary>
    /// Follows the same flow as StartTraining for a magic production id.
    /// </summary>
    public ActivityData  StartCreateMagic(string magicUniqueId)
    {
        ActivityData createMagicData = GenerateActivityDataByType(magicUniqueId, ActivityType.MAGIC_PRODUCTION);
        currentActivities.Add(createMagicData);
        StartCoroutine(GenericActivityCoroutine(createMagicData));
        GameControl.Instance.ForceUpdateUserProfile();
        return createMagicData;
    }

    public void FinishMagicCreation(string magicUniqueId)
    {
        ActivityData activityData = GetActivityData(magicUniqueId);
        activityData.CompleteNow();
        FinishCurrentActivity(activityData);
    }

    /// <summary>
    /// Prices the first current MAGIC_PRODUCTION activity found; with none, the cost stays at 1
    /// diamond.
    /// </summary>
    public Resource GetGemsForAcceleration(MagicProdEntry magicProdInfo)
    {
        Resource res = new Resource(ResourceType.DIAMOND, 1);
        ActivityData activityData = GetActivityDataByType(ActivityType.MAGIC_PRODUCTION);
        if (activityData != null)
        {
            res.count = AproximateValue((float)activityData.RemainingTime.TotalMinutes);
        }
        
        return res;
    }

    /// <summary>
    /// Converts seconds to minutes before rounding; for example, 90 s gives 1.5 minutes.
    /// </summary>
    public Resource GetGemsForAcceleration(int timeLeftSec)
    {
            return new Resource(ResourceType.DIAMOND, 1)
            {
                count = AproximateValue(timeLeftSec / 60f)
            };
        
    }

    /// <summary>
    /// First credits offline time: accumCoef counts whole durations since StartTime, so 7200 s
    /// elapsed with an 1800 s duration gives 4. Each reward is multiplied by that, capped by
    /// CalculateAccumulatedCount, and skipped for resources already at their maximum. It then
    /// loops: it waits for EndTime, restarts the period from now, grants one reward per period and
    /// updates LastOnline. aData is never set to null, so the loop lasts as long as the coroutine.
    /// </summary>
    private IEnumerator AutoActivityCoroutine(ActivityData aData) {
        ActivityTypeData type = ActivityManager.Instance.GetTypeDataByType(aData.Type);
        DateTime now = DateTime.Now;

        TimeSpan delta = now - aData.StartTime;
        int terminatedSeconds = (int)delta.TotalSeconds;
        int accumCoef = (int)(terminatedSeconds / aData.DurationInSec);

        foreach (Resource res in type.reward) {
            int accumulatedCount = CalculateAccumulatedCount(res, accumCoef);
            if (!ResourceManager.Instance.ResourceIsMax(res.type)) {
                ResourceManager.Instance.AddRes(new Resource(res.type, accumulatedCount));
            }
            PersistenceManager.Instance.LastOnline = DateTime.Now;
        }
        // Moves the start forward by the credited periods so they are not paid again. Reset
        // recomputes EndTime and, for RES_LIFE_GENERATION, realigns the start to that day's
        // midnight.
        aData.StartTime = aData.StartTime.AddSeconds(accumCoef * aData.DurationInSec);
        aData.Reset(aData.StartTime);

        while (aData != null) {

            while (aData.EndTime > DateTime.Now) {
                yield return new WaitForSeconds(1);
            }
            now = DateTime.Now;
            aData.Reset(now);

            foreach (Resource res in type.reward) {
                if (!ResourceManager.Instance.ResourceIsMax(res.type)) {
                    ResourceManager.Instance.AddRes(
                        new Resource(res.type, CalculateAccumulatedCount(res)));
                }
            }
            PersistenceManager.Instance.LastOnline = now;
        }
    }

    /// <summary>
    /// Polls once a second until the activity is done. If it was already finished elsewhere, it is
    /// no longer current and nothing is done. Finishing also requires the type table to be loaded.
    /// </summary>
    private IEnumerator GenericActivityCoroutine(ActivityData aData) {
        while (aData != null && aData.PercentageComplete < 1f) {
            yield return new WaitForSeconds(1);
        }
        if (!currentActivities.Contains(aData)) {
            yield break;
        }
        if (activityData != null) {
            FinishCurrentActivity(aData);
        }
    }

    /// <summary>
    /// Auto activities are not included; they are rebuilt from LastOnline.
    /// </summary>
    public List<ActivityData> GetSaveData() {
        List<ActivityData> res = new List<ActivityData>();
        res.AddRange(currentActivities);
        res.AddRange(completedActivities);
        return res;
    }

    /// <summary>
    /// Iterates a copy because the loop moves items between lists.
    /// </summary>
    private void VerifyActivities() {
        foreach (ActivityData aData in currentActivities.ToList()) {
            if (aData.EndTime <= DateTime.Now) {
                completedActivities.Add(aData);
                currentActivities.Remove(aData);
            } else {
                RestartActivity(aData);
            }
        }
        if (completedActivities.Count > 0) {
            FinishActivity();
        }
    }

    /// <summary>
    /// Does nothing if the type table was never loaded.
    /// </summary>
    private void FinishCurrentActivity(ActivityData aData) {
        if (activityData == null) {
            return;
        }
        completedActivities.Add(aData);
        currentActivities.Remove(aData);
        FinishActivity();
    }

    /// <summary>
    /// Scales the reward by accumCoef and, when the resource has a positive maxCount, trims it to
    /// the room left, never below 0. With 8 of a max of 10 and a gain of 5 it gives 2; with 12 it
    /// gives 0. A maxCount of 0 or less means no cap.
    /// </summary>
    private int CalculateAccumulatedCount(Resource resource, int accumCoef = 1) {
        int count = resource.count * accumCoef;
        Resource existing = ResourceManager.Instance.GetRes(resource.type);
        if ((existing.count + count > existing.maxCount) && (existing.maxCount > 0)) {
            count = Mathf.Max(0, Mathf.Min(existing.maxCount - existing.count, count));
        }
        return count;
    }
}
