using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boots the game (server checks, registration, login, settings, managers, profile, first scene),
/// keeps the player's profile and moves between scenes. It survives restarts; the managers kept by
/// DDOnLoad do not.
/// </summary>
public class GameControl : AManager<GameControl>
{
    public static class Scenes
    {
        public const string VILLAGE_SCENE = Constants.SceneName.VILLAGE;
        public const string STORY_LINE_SCENE = Constants.SceneName.STORY_LINE;
        public const string SCENE_LOADER_SCENE = Constants.SceneName.SCENE_LOADER;
    }

    public bool DebugMode;
    public bool LoggingEnabled = true;
    /// <summary>
    /// When set, the boot asks the server for another profile made on this device and offers it.
    /// </summary>
    public bool MigrationOn = true;

    public delegate void OnLevelStartLoading(string sceneName);
    public event OnLevelStartLoading onLevelStartLaoding;

    public GameState State { get; private set; }

    public UserData UserData { get; private set; }

    public bool TutorialInAction
    {
        get { return TutorialManager.Exist && !AManager<PersistenceManager>.Instance.TutorialIsDone; }
    }

    private JSONNode response;

    protected override void Init()
    {
        DontDestroyOnLoad(gameObject);
        base.Init();
    }

    private void Start()
    {
        StartCoroutine(Boot());
    }

    private IEnumerator Boot()
    {
        State = GameState.LOADING;

        PersistenceManager persistence = AManager<PersistenceManager>.Instance;
        LocaleManager locale = AManager<LocaleManager>.Instance;
        UIManager ui = AManager<UIManager>.Instance;
        ServerManager server = AManager<ServerManager>.Instance;

        yield return StartCoroutine(Request(server.GetCurrentGameVersion));
        string version = response["response"]["version"];
        if (!string.IsNullOrEmpty(version) && version != ApiPostRequest.GetGameVersion())
        {
            ui.ShowUpdateVersion();
            yield break;
        }

        // Maintenance is announced in seconds from now: start_in > 0 is coming, else it runs until end_in.
        yield return StartCoroutine(Request(server.GetTechniaclWorksInfo));
        JSONNode techWorks = response["response"];
        if (techWorks["end_in"].AsInt > 0)
        {
            if (techWorks["start_in"].AsInt <= 0)
            {
                ui.ShowCurrentTechWorks(TimeSpan.FromSeconds(techWorks["end_in"].AsInt));
                yield break;
            }
            ui.ShowFutureTechWorks(TimeSpan.FromSeconds(techWorks["start_in"].AsInt));
        }

        if (!persistence.UserRegistered)
        {
            yield return StartCoroutine(Request(server.Registration));
            persistence.UserId = response["response"]["uid"].AsInt;
            persistence.RegistrationDate = DateTime.Now.ToString();
        }

        // The login stamps LastOnline with the server time; the auto activities pay from the time before it.
        DateTime lastOnline = persistence.LastOnline;
        yield return StartCoroutine(Request(server.Login));

        bool settingsLoaded = false;
        server.onGameLoadingProgress += SetLoadingProgress;
        server.onGameSettingsLoaded += () => settingsLoaded = true;
        server.LoadGameSettings();
        while (!settingsLoaded)
        {
            yield return null;
        }

        Constants.StartUp();
        locale.StartUp();

        // Both load their settings on a worker task; Instance is null until they are done.
        UnitManager units = AManager<UnitManager>.Instance;
        QuestManager quests = AManager<QuestManager>.Instance;
        while (UnitManager.AsyncInitInProgress || QuestManager.AsyncInitInProgress)
        {
            yield return null;
        }
        ResourceManager resources = AManager<ResourceManager>.Instance;
        ActivityManager activities = AManager<ActivityManager>.Instance;
        AManager<ShopManager>.Instance.StartUp();
        AManager<LeagueManager>.Instance.StartUp();
        AManager<BankClerk>.Instance.StartUp();
        SetLoadingProgress(0.75f);

        yield return StartCoroutine(Request(server.FindUserProfile));
        string data64 = response["response"]["data64"];
        bool newPlayer = string.IsNullOrEmpty(data64);
        UserData = (newPlayer ? null : UserData.GetUserDataFromBase64(data64)) ?? NewUserData();

        units.InitUserData(UserData);
        resources.InitWithUserData(UserData);
        quests.InitWithUserData(UserData);
        // Created only now: its Init stamps the quests, which must already be the saved ones.
        StoryLineController storyLine = AManager<StoryLineController>.Instance;
        // The only district, which the camps' save data looks its points up in.
        storyLine.currentDistrictID = DistrictID.METIS;
        storyLine.InitWithUserData(UserData);
        AManager<AchievementsController>.Instance.InitUserData(UserData);
        if (lastOnline != new DateTime())
        {
            persistence.LastOnline = lastOnline;
        }
        activities.InitWithUserData(UserData);

        AManager<MagicCreationManager>.Instance.StartUp();
        quests.Subscribe();
        units.onActiveTeamChanged += ForceUpdateUserProfile;
        AManager<AdvisorManager>.Instance.StartUp();
        if (MigrationOn)
        {
            server.MigrationCheck(OnMigrationCheck);
        }
        if (!persistence.TutorialIsDone)
        {
            AManager<TutorialManager>.Instance.StartUp();
        }
        AManager<SocialManager>.Instance.StartUp();
        AnalyticsManager analytics = AManager<AnalyticsManager>.Instance;
        analytics.SubscribeToEverything();
        analytics.LogAppLaunchEvent();
        analytics.LogLifetime();

        SetLoadingProgress(1f);
        State = GameState.LOADED;
        LoadVillageScene();

        yield return null;
        // Saved once the day's league reward is known (a new player at once, so the next start continues it).
        if (GiveDailyLeagueRewards() || newPlayer)
        {
            ForceUpdateUserProfile();
        }
    }

    /// <summary>
    /// Sends one request and waits for its answer, which is left in response. On a failed request
    /// ServerManager offers a restart instead, so the wait ends only with a restart.
    /// </summary>
    private IEnumerator Request(Action<OnResponse> send)
    {
        bool answered = false;
        send((node, error) =>
        {
            response = node;
            answered = true;
        });
        while (!answered)
        {
            yield return null;
        }
    }

    private UserData NewUserData()
    {
        return new UserData(AManager<PersistenceManager>.Instance.UserId, null, 0, DateTime.Now,
            new List<UnitData>(), new List<UnitData>(), null, new List<ActivityData>());
    }

    private void OnMigrationCheck(JSONNode responce, string error)
    {
        int uid = responce["uid"].AsInt;
        if (uid > 0 && uid != AManager<PersistenceManager>.Instance.UserId)
        {
            MigrationWindow.Show(uid, responce["nick"], responce["rating"].AsInt);
        }
    }

    /// <summary>
    /// Once a day, outside the tutorial, the current league pays its daily rewards; true when it paid.
    /// </summary>
    private bool GiveDailyLeagueRewards()
    {
        ActivityManager activities = AManager<ActivityManager>.Instance;
        if (TutorialInAction || activities.IsEntryInCooldown(Constants.Activities.LEAGUE_ACTIVITY_ID))
        {
            return false;
        }
        activities.StartCooldown(Constants.Activities.LEAGUE_ACTIVITY_ID);
        AManager<UIManager>.Instance.ShowDailyLeagueRewards(AManager<LeagueManager>.Instance.CurrentLeague);
        return true;
    }

    private void SetLoadingProgress(float progress)
    {
        GameObject loader = GameObject.FindGameObjectWithTag(Constants.Tags.LOADER_TAG);
        if (loader != null)
        {
            loader.GetComponent<Slider>().value = progress;
        }
    }

    /// <summary>
    /// Gathers every manager's save data into UserData and sends it to the server.
    /// </summary>
    public void ForceUpdateUserProfile()
    {
        UnitManager units = AManager<UnitManager>.Instance;
        ResourceManager resources = AManager<ResourceManager>.Instance;
        StoryLineController storyLine = AManager<StoryLineController>.Instance;
        AchievementsController achievements = AManager<AchievementsController>.Instance;

        UserData.userUID = AManager<PersistenceManager>.Instance.UserId;
        UserData.userRating = resources.Rating;
        UserData.socID = AManager<PersistenceManager>.Instance.SocialFBUserID;
        UserData.platformID = AManager<PersistenceManager>.Instance.PlatformGameCenterID;
        UserData.wasInGame = DateTime.Now;
        UserData.activeTeam = units.ActiveUnits;
        UserData.userUnits = units.PlayerUnits;
        UserData.userResources = resources.GetSaveData();
        UserData.userActivities = AManager<ActivityManager>.Instance.GetSaveData();
        UserData.quests = AManager<QuestManager>.Instance.GetSaveData(UserData.quests);
        UserData.points = storyLine.GetSaveData();
        UserData.districts = storyLine.GetSaveDataDistrict();
        UserData.camps = storyLine.GetSaveDataForCamps();
        UserData.achievements = new AchievementsSaveData
        {
            state = achievements.GetAchievementsStateSaved(),
            reachedStats = achievements.GetReachedStatsSaved()
        };

        AManager<ServerManager>.Instance.UpdateProfile(UserData, null);
    }

    public void UpdateCreateMagicBadgeNumber()
    {
        GameObject badge = GameObject.FindGameObjectWithTag(Constants.Tags.CREATE_MAGIC_COUNT);
        if (badge != null)
        {
            badge.GetComponent<BadgeCount>().SetNumber(AManager<MagicCreationManager>.Instance.IsCanCreateSomeMagic() ? 1 : 0);
        }
    }

    /// <summary>
    /// In the village the DefenceCount badge shows the defences the server counts as new.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (State == GameState.LOADED && Application.loadedLevelName == Constants.SceneName.VILLAGE)
        {
            AManager<ServerManager>.Instance.NewFightActivityLog(UpdateDefenceBadgeNumber);
        }
    }

    private void UpdateDefenceBadgeNumber(JSONNode response, string error)
    {
        GameObject badge = GameObject.FindGameObjectWithTag(Constants.Tags.DEFENCE_COUNT);
        if (badge != null)
        {
            badge.GetComponent<BadgeCount>().SetNumber(response["response"]["count"].AsInt);
        }
    }

    public void UpdateAchievements()
    {
        AchievementsController achievements = AManager<AchievementsController>.Instance;
        achievements.UpdateAchievementsState();

        GameObject badge = GameObject.FindGameObjectWithTag(Constants.Tags.NEW_ACHIEVEMENTS_COUNT);
        if (badge != null)
        {
            badge.GetComponent<BadgeCount>().SetNumber(achievements.numAchievementsGot);
        }
    }

    /// <summary>
    /// delay is in seconds before the load starts.
    /// </summary>
    public void LoadVillageScene(int delay = 0)
    {
        StartCoroutine(LoadScene(Constants.SceneName.VILLAGE, delay));
    }

    public void LoadStoryLineScene(int delay)
    {
        StartCoroutine(LoadScene(Constants.SceneName.STORY_LINE, delay));
    }

    public void LoadBattleScene()
    {
        StartCoroutine(LoadScene(Constants.SceneName.BATTLE, 0));
    }

    public void LoadMetisDistrict()
    {
        StartCoroutine(LoadScene(Constants.SceneName.METIS_D, 0));
    }

    /// <summary>
    /// Back to the district the player was last in, else to the story line.
    /// </summary>
    public void LoadStoryOrDistricts()
    {
        if (AManager<PersistenceManager>.Instance.LastStoryPlace != DistrictID.NONE)
        {
            LoadMetisDistrict();
        }
        else
        {
            LoadStoryLineScene(0);
        }
    }

    private IEnumerator LoadScene(string sceneName, int delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (onLevelStartLaoding != null)
        {
            onLevelStartLaoding(sceneName);
        }
        Application.LoadLevel(sceneName);
    }

    /// <summary>
    /// Lets the requests already queued go out, then destroys the managers and boots again from the
    /// first scene, so settings, language and profile are read anew.
    /// </summary>
    public void RestartGame()
    {
        StopAllCoroutines();
        onLevelStartLaoding = null;
        State = GameState.LOADING;
        StartCoroutine(Restart());
    }

    private IEnumerator Restart()
    {
        while (ServerManager.Exist && AManager<ServerManager>.Instance.HasQueuedRequests)
        {
            yield return null;
        }
        Application.LoadLevel(Constants.SceneName.LOAD);
        DDOnLoad.DestroyAll();
        StartCoroutine(Boot());
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
