/*
 * Tests that drive the story line, quests, camps and production points through the running engine.
 * The static World helper boots a TestGame with one hired warrior, waits until the test server has
 * received that team, and can then load the Metis district. It also performs a player's steps:
 * tapping markers, pressing dialog buttons and ending battles. Each test starts its own game
 * inside a using block and reaches game state through the AManager<T>.Instance singletons. Frames
 * advance with EngineHost.Step, and game.Run polls a condition. Close and Yes expect a modal
 * dialog to be on top when they are called.
 */
using Assets.Scripts.UI.General;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The engine content of the story line, quest and PvP jobs on top of Host's: prefabs with what their views look up
/// beyond their fields. Also the steps a player (or the match-3 board) takes.
/// </summary>
static class World
{
    /// <summary>Hands a quest's reward out as QuestManager does once a battle or a payment met it.</summary>
    public static void Complete(TestGame game, QuestID id)
    {
        // The quest is marked complete and added to CompleteQuestQueueList before RewardRoutine
        // runs, so the routine has it to pay. The test then waits until the quest shows up in
        // CompletedQuestsList, and the failure message names the quest id.
        AQuest quest = Quests.GetQuestByID(id);
        quest.Complete();
        Quests.CompleteQuestQueueList.Add(quest);
        EngineHost.Step();
        EngineHost.Step();
        Quests.RewardRoutine();
        Assert.True(game.Run(() => Quests.CompletedQuestsList.Contains(quest)), "no reward for " + id);
        // One frame lets the reward dialog come up, then Close dismisses it so the next Complete
        // or tap starts with no dialog on top.
        EngineHost.Step();
        Close();
    }

    /// <summary>
    /// Story, Quests and Wallet are not cached in fields: each read asks AManager&lt;T&gt;.Instance
    /// again, so after a scene load they give whatever instance is current at that moment.
    /// </summary>
    public static StoryLineController Story
    {
        get { return AManager<StoryLineController>.Instance; }
    }

    public static QuestManager Quests
    {
        get { return AManager<QuestManager>.Instance; }
    }

    public static ResourceManager Wallet
    {
        get { return AManager<ResourceManager>.Instance; }
    }

    /// <summary>Boots a player with one hired unit, the prefabs registered, and (if asked) in the Metis district.</summary>
    public static TestGame Start(bool inDistrict = true)
    {
        TestGame game = new TestGame();
        game.Boot();
        UnitManager units = AManager<UnitManager>.Instance;
        // First throws InvalidOperationException if HireUnits offers no warrior, so boot fails
        // before any server call.
        units.HireUnit(units.HireUnits.First(u => u.Type.type == UnitType.WARRIOR));
        // The query is the JSON object {"uid":N}, with N being this player's UserId.
        string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
        // The get_u call is repeated until the stored team64 string is longer than 20 characters,
        // which shows the hired team was uploaded.
        Assert.True(game.Run(() => Api(game, "get_u", me)["team64"].Value.Length > 20), "the team did not reach the server");
        if (inDistrict)
            Load(game, () => GameControl.Instance.LoadMetisDistrict(), Constants.SceneName.METIS_D);
        return game;
    }

    public static void Load(TestGame game, Action load, string scene)
    {
        // The action only starts the load. Waiting on loadedLevelName and then stepping two frames
        // gives the new scene's objects time to set up before the caller inspects them.
        load();
        Assert.True(game.Run(() => Application.loadedLevelName == scene), "no " + scene);
        EngineHost.Step();
        EngineHost.Step();
    }

    /// <summary>The point's marker on the district map, as DistrictMapView places it.</summary>
    public static T Marker<T>(DistrictPointID id) where T : DistrictPointMapView
    {
        // The prefab is chosen by T: QuestPointMapView and CampPointMapView get their own prefabs,
        // and any other T falls to the production point prefab. For example,
        // Marker<ProductionPointMapView> takes the third branch.
        GameObject prefab = typeof(T) == typeof(QuestPointMapView) ? QuestPointMapView.GetPointPrefab()
            : typeof(T) == typeof(CampPointMapView) ? CampPointMapView.GetPointPrefab() : ProductionPointMapView.GetPointPrefab();
        // If the prefab lacks a T component, GetComponent returns null and the Init call below
        // throws.
        T view = Object.Instantiate(prefab).GetComponent<T>();
        view.Init(id);
        return view;
    }

    public static QuestView[] OpenPoint(DistrictPointID id)
    {
        // A fresh quest marker is tapped each time. The QuestViews come back in hierarchy order,
        // and the tests index into that order.
        TestUi.Tap(Marker<QuestPointMapView>(id));
        return Story.DPP.questContainer.GetComponentsInChildren<QuestView>();
    }

    /// <summary>Closes the borderless dialog on top (a reward) with its button.</summary>
    public static void Close()
    {
        // This throws unless a modal panel is current and holds a BorderlessPanel. The three
        // frames give the close time to finish before the caller goes on.
        ModalPanel.CurrentModalPanel.ModalPanelElements.GetComponentInChildren<BorderlessPanel>().closeButton.onClick.Invoke();
        for (int frame = 0; frame < 3; frame++)
            EngineHost.Step();
    }

    /// <summary>Presses the live yes button of the dialog on top.</summary>
    public static void Yes()
    {
        Transform buttons = ModalPanel.CurrentModalPanel.ModalPanelElements.YesButtonContainer;
        // Last(b => b) relies on Unity's bool conversion, so children with no Button or a
        // destroyed one are skipped and the last real button is pressed. If none qualifies, Last
        // throws.
        buttons.Cast<Transform>().Select(t => t.GetComponent<Button>()).Last(b => b).onClick.Invoke();
        EngineHost.Step();
    }

    /// <summary>Another player on the server, registered through its API with a team of the given units.</summary>
    public static int Opponent(TestGame game, int rating, string nick = "Rival")
    {
        // The rival's team is the first two hireable units, serialized to base64 with XMLLoader.
        // u_add creates the account, keyed by the nick as its device id, and u_edit then fills in
        // nick, rating and team.
        List<UnitData> team = AManager<UnitManager>.Instance.HireUnits.Take(2).ToList();
        int uid = Api(game, "u_add", "{\"device_id\":\"" + nick + "\"}")["uid"].AsInt;
        // The doubled braces are literal braces for string.Format. With uid 7, nick Rival and
        // rating 1000 the data is {"uid":7, "nick":"Rival", "rating":1000, "team64":"…"}.
        Api(game, "u_edit", string.Format("{{\"uid\":{0}, \"nick\":\"{1}\", \"rating\":{2}, \"team64\":\"{3}\"}}",
            uid, nick, rating, new XMLLoader<UnitData>().SaveToBase64String(team)));
        return uid;
    }

    public static SimpleJSON.JSONNode Api(TestGame game, string method, string json)
    {
        // The call blocks on .Result, so the test thread waits for the server's answer. The method
        // and data are sent as form fields, and only the "response" node of the reply is returned.
        using var http = new System.Net.Http.HttpClient();
        var form = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { ["method"] = method, ["data"] = json });
        // "api.php" is appended directly to game.Server.Url, so that URL has to end with a slash.
        string answer = http.PostAsync(game.Server.Url + "api.php", form).Result.Content.ReadAsStringAsync().Result;
        return SimpleJSON.JSON.Parse(answer)["response"];
    }

    /// <summary>Ends the running battle the way its last blow does: one side's units fall and the turn passes.</summary>
    public static void EndBattle(TestGame game, bool playerWins)
    {
        // The extra frame after DecideBattle lets the battle act on the decided outcome.
        DecideBattle(game, playerWins);
        EngineHost.Step();
    }

    /// <summary>One side's units fall and the turn passes: the battle ends in this frame.</summary>
    public static void DecideBattle(TestGame game, bool playerWins)
    {
        // This waits until the battle scene is loaded and a BattleController exists, then steps
        // two frames before touching its units.
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.BATTLE && AManager<BattleController>.Exist), "no battle");
        EngineHost.Step();
        EngineHost.Step();
        BattleController battle = AManager<BattleController>.Instance;
        // When the player wins, every enemy unit takes 100000 damage with no attacker; otherwise
        // the player's own units do.
        foreach (BattleUnit unit in playerWins ? battle.EnemyUnits : battle.PlayerUnits)
            unit.Atacked(null, 100000);
        // Setting the phase hands the turn over, and that is the point where the battle notices a
        // side has fallen.
        battle.Phase = BattlePhase.PLAYER_TURN;
    }
}

/// <summary>
/// Every fact creates its own TestGame with World.Start inside a using block, so each game is
/// disposed when its test ends.
/// </summary>
public class QuestAndStoryTests
{
    const DistrictPointID Point1 = DistrictPointID.METIS_DISTRICT_POINT_01;

    [Fact]
    public void OpeningADistrictPointShowsItsQuestsWithOnlyTheFirstUnlocked()
    {
        using TestGame game = World.Start();
        // A fresh player finds the first point NEW and the second LOCKED.
        Assert.Equal(DistrictPointState.NEW, World.Story.GetPointByID(Point1).State);
        Assert.Equal(DistrictPointState.LOCKED, World.Story.GetPointByID(DistrictPointID.METIS_DISTRICT_POINT_02).State);

        QuestView[] quests = World.OpenPoint(Point1);

        Assert.True(World.Story.DPP.gameObject.activeInHierarchy);
        // The point holds two quests in this order. Only the first has an active action panel, and
        // its cost shows as 5, matching the 5 food the battle test later sees taken.
        Assert.Equal(new[] { QuestID.METIS_DISTRICT_01_QUEST_01_01, QuestID.METIS_DISTRICT_01_QUEST_01_02 }, quests.Select(q => q.Data.uid));
        Assert.Equal(new[] { true, false }, quests.Select(q => q.actionPanel.activeSelf));
        Assert.Equal("5", quests[0].actionButton.resourceView.count.text);

        // The close button hides the point panel again.
        Object.FindObjectOfType<CloseStoryLineUIBtn>().OnClick();
        Assert.False(World.Story.DPP.gameObject.activeSelf);
    }

    [Fact]
    public void AWonBattleQuestPaysItsRewardAndUnlocksThePointsNextQuest()
    {
        using TestGame game = World.Start();
        // Food and coins are read before any action so later asserts can compare by difference.
        int food = World.Wallet.GetRes(ResourceType.FOOD).count, coins = World.Wallet.GetRes(ResourceType.COIN).count;
        QuestView[] quests = World.OpenPoint(Point1);

        // The quest's action opens the PvP panel, and the attack starts a PvE battle tied to this
        // quest, charging the 5 food.
        quests[0].actionButton.thisButton.onClick.Invoke();
        TestUi.Tap(Object.FindObjectOfType<PvpPanel>().attackButton);

        Assert.True(World.Quests.BattleQuestIsRunning);
        Assert.Equal(QuestID.METIS_DISTRICT_01_QUEST_01_01, World.Quests.CurrentBattleQuest.uid);
        Assert.Equal(BattleType.PvE, AManager<PersistenceManager>.Instance.CurrentBattleType);
        Assert.Equal(food - 5, World.Wallet.GetRes(ResourceType.FOOD).count);

        // Real time passes as on a device: the battle end's save is prepared before the next frame pays the reward.
        World.DecideBattle(game, true);
        // The quest is no longer running right after DecideBattle, before any frame has passed.
        Assert.False(World.Quests.BattleQuestIsRunning);
        System.Threading.Thread.Sleep(300);
        Assert.True(game.Run(() => Object.FindObjectOfType<QuestRewardView>() != null), "no reward shown");
        // The win pays 50 coins and the first quest point.
        Assert.Equal(coins + 50, World.Wallet.GetRes(ResourceType.COIN).count);
        Assert.Equal(1, World.Wallet.QuestPoint);
        string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
        Assert.True(game.Run(() =>
        {
            // The server copy is polled until its decoded UserData has both the new coin count and
            // the won quest among finishedQuests.
            UserData saved = UserData.GetUserDataFromBase64(World.Api(game, "get_pr", me)["data64"]);
            return saved.userResources.Single(r => r.type == ResourceType.COIN).count == coins + 50
                && saved.quests.finishedQuests.Exists(q => q.uid == QuestID.METIS_DISTRICT_01_QUEST_01_01);
        }), "the won quest was not saved");

        // Closing the reward view leads back to the district. One frame later the first point
        // reads IN_PROGRESS and its second quest is unlocked.
        Object.FindObjectOfType<QuestRewardView>().GetComponent<BorderlessPanel>().closeButton.onClick.Invoke();
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.METIS_D), "not back in the district");
        EngineHost.Step();
        Assert.Equal(DistrictPointState.IN_PROGRESS, World.Story.GetPointByID(Point1).State);
        quests = World.OpenPoint(Point1);
        Assert.True(quests[0].doneCont.activeSelf);
        Assert.True(quests[1].actionPanel.activeSelf);
        // The precision argument rounds both values to three decimals, so a fill of 0.3333 would
        // round to 0.333 and fail; only fills that round to 0.330 pass.
        Assert.Equal(0.33f, World.Story.DPP.starsFG.fillAmount, 3);
    }

    [Fact]
    public void APayResQuestStartsWithItsPointAndTakesTheResourcesAsTheyAreAdded()
    {
        using TestGame game = World.Start();
        // These two completions leave point 3 NEW, with its pay-resource quest already counted as
        // in progress.
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_01_01);
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_02_01);
        PayResQuest quest = (PayResQuest)World.Quests.GetQuestByID(QuestID.METIS_DISTRICT_01_QUEST_03_02);
        Assert.Equal(DistrictPointState.NEW, World.Story.GetPointByID(DistrictPointID.METIS_DISTRICT_POINT_03).State);
        Assert.True(World.Quests.ResQuestInProgress(quest.uid));

        // Taking the quest's action closes the point panel and shows a finger pointer in the
        // world.
        World.OpenPoint(DistrictPointID.METIS_DISTRICT_POINT_03)[0].actionButton.thisButton.onClick.Invoke();
        Assert.False(World.Story.DPP.gameObject.activeSelf);
        Assert.NotNull(Object.FindObjectOfType<WorldCanvasFingerPointer>());

        int coins = World.Wallet.GetRes(ResourceType.COIN).count;
        // Bridges go into the quest as they arrive: two make the progress "2 / 3", and the third
        // completes it, leaving 0 bridges in the wallet.
        World.Wallet.AddRes(ResourceType.BRIDGE, 2);
        Assert.Equal("2 / 3", quest.GetCurrentProgress());
        Assert.False(quest.Done());
        World.Wallet.AddRes(ResourceType.BRIDGE, 1);
        Assert.Equal(0, World.Wallet.GetRes(ResourceType.BRIDGE).count);
        Assert.True(game.Run(() => World.Quests.CompletedQuestsList.Contains(quest)), "no reward");
        // The reward adds 100 coins, and this third completed quest brings the quest points to 3.
        Assert.Equal(coins + 100, World.Wallet.GetRes(ResourceType.COIN).count);
        Assert.Equal(3, World.Wallet.QuestPoint);
        Assert.False(World.Quests.ResQuestInProgress(quest.uid));
    }

    [Fact]
    public void AQueuedRewardIsPaidOnTheVillagesLoadAndTheDistrictTellsTheNewPointsStory()
    {
        using TestGame game = World.Start(false);
        // The game stays out of the district. The quest is queued without calling RewardRoutine,
        // so only the village load can pay it.
        int coins = World.Wallet.GetRes(ResourceType.COIN).count;
        AQuest quest = World.Quests.GetQuestByID(QuestID.METIS_DISTRICT_01_QUEST_01_01);
        quest.Complete();
        World.Quests.CompleteQuestQueueList.Add(quest);

        World.Load(game, () => GameControl.Instance.LoadVillageScene(), Constants.SceneName.VILLAGE);
        Assert.True(game.Run(() => World.Quests.CompletedQuestsList.Contains(quest)), "no reward");
        Assert.Equal(coins + 50, World.Wallet.GetRes(ResourceType.COIN).count);
        Assert.Empty(World.Quests.CompleteQuestQueueList);

        World.Load(game, () => GameControl.Instance.LoadMetisDistrict(), Constants.SceneName.METIS_D);
        // After the district load a dialog for the new point is pending. Its story text is split
        // on '|' into pages, and the first page is shown first.
        DistrictPointDialogInfo info = World.Quests.upcomingDialog;
        Assert.NotNull(info);
        Assert.True(game.Run(() => Object.FindObjectOfType<QuestDialogView>() != null), "no dialog");
        QuestDialogView dialog = Object.FindObjectOfType<QuestDialogView>();
        string[] pages = AManager<LocaleManager>.Instance.StoryText(info.content).Split('|');
        Assert.Equal(pages[0], dialog.messageText.text);
        // One press per page is made; the last press closes the dialog.
        for (int i = 0; i < pages.Length; i++)
            dialog.nextButton.onClick.Invoke();
        // !dialog uses Unity's null check, which turns true once the dialog object is destroyed.
        Assert.True(game.Run(() => !dialog), "the dialog stayed");
        Assert.Null(World.Quests.upcomingDialog);
    }

    static DistrictPointState State(DistrictPointID id)
    {
        return World.Story.GetPointByID(id).State;
    }

    [Fact]
    public void PointsOpenInTheOrderOfTheStory()
    {
        using TestGame game = World.Start();
        // At the start two camps are open, while the wizard camp and point 3 are locked.
        Assert.Equal(DistrictPointState.NEW, State(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR));
        Assert.Equal(DistrictPointState.NEW, State(DistrictPointID.METIS_DISTRICT_CAMP_ARCHER));
        Assert.Equal(DistrictPointState.LOCKED, State(DistrictPointID.METIS_DISTRICT_CAMP_WIZARD));
        Assert.Equal(DistrictPointState.LOCKED, State(DistrictPointID.METIS_DISTRICT_POINT_03));

        // The first quest opens point 2 and the wizard camp, but not point 3 or the production
        // point 6.
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_01_01);
        Assert.Equal(DistrictPointState.IN_PROGRESS, State(Point1));
        Assert.Equal(DistrictPointState.NEW, State(DistrictPointID.METIS_DISTRICT_POINT_02));
        Assert.Equal(DistrictPointState.NEW, State(DistrictPointID.METIS_DISTRICT_CAMP_WIZARD));
        Assert.Equal(DistrictPointState.LOCKED, State(DistrictPointID.METIS_DISTRICT_POINT_03));
        Assert.Equal(DistrictPointState.LOCKED, State(DistrictPointID.METIS_DISTRICT_POINT_06));

        // The second quest opens point 3 and the bombardier camp and starts point 6 with its time
        // quest running, while point 7 stays locked.
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_02_01);
        Assert.Equal(DistrictPointState.NEW, State(DistrictPointID.METIS_DISTRICT_POINT_03));
        Assert.Equal(DistrictPointState.NEW, State(DistrictPointID.METIS_DISTRICT_CAMP_BOMBARDIER));
        Assert.Equal(DistrictPointState.LOCKED, State(DistrictPointID.METIS_DISTRICT_CAMP_ASSASIN));
        Assert.Equal(DistrictPointState.IN_PROGRESS, State(DistrictPointID.METIS_DISTRICT_POINT_06));
        Assert.True(World.Quests.TimeQuestInProgress(QuestID.METIS_DISTRICT_QUEST_01_06_rp01));
        Assert.Equal(DistrictPointState.LOCKED, State(DistrictPointID.METIS_DISTRICT_POINT_07));

    }

    /// <summary>The loads that a tap on the story line's district button starts, the button standing for the district.</summary>
    static List<string> TapDistrict(TestGame game, District district)
    {
        // The story line scene is loaded first, and its first DistrictButton is redirected to the
        // given district.
        World.Load(game, () => GameControl.Instance.LoadStoryLineScene(0), Constants.SceneName.STORY_LINE);
        DistrictButton button = Object.FindObjectOfType<DistrictButton>();
        button.districtID = district.id;
        List<string> loads = new List<string>();
        // Only loads that start synchronously inside OnClick are captured, since the listener is
        // removed right after the click. An empty list means the tap started no load.
        GameControl.Instance.onLevelStartLaoding += loads.Add;
        button.OnClick();
        GameControl.Instance.onLevelStartLaoding -= loads.Add;
        return loads;
    }

    [Fact]
    public void ALockedDistrictOpensOnceThePlayerHoldsItsQuestPoints()
    {
        using TestGame game = World.Start();
        // The settings hold one district; a second one, locked behind two quest points, stands beside it.
        District next = new District { id = DistrictID.COUNT, Locked = true, unlockQP = new Resource(ResourceType.QUEST_POINT, 2) };
        // The district is stored under its own id, so the button can look it up by districtID.
        World.Story.districts[next.id] = next;

        World.OpenPoint(Point1);
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_01_01);
        // One quest point is not enough for the requirement of two, so the district stays locked
        // and the tap loads nothing.
        Assert.True(next.Locked);
        Assert.Empty(TapDistrict(game, next));

        World.Load(game, () => GameControl.Instance.LoadMetisDistrict(), Constants.SceneName.METIS_D);
        World.OpenPoint(DistrictPointID.METIS_DISTRICT_POINT_02);
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_02_01);
        // With two quest points the district unlocks and its own requirement drops to 0, while
        // METIS keeps its requirement of 2. The tap then loads the Metis scene.
        Assert.Equal(2, World.Wallet.QuestPoint);
        Assert.False(next.Locked);
        Assert.Equal(0, next.unlockQP.count);
        Assert.Equal(2, World.Story.districts[DistrictID.METIS].unlockQP.count);
        Assert.Equal(new[] { Constants.SceneName.METIS_D }, TapDistrict(game, next));
    }

    [Fact]
    public void ACampAttackOfAPlayerAloneFightsItsUnitSpendsOneOfTheDaysAttacksAndWinsOneOfItsRewards()
    {
        using TestGame game = World.Start();
        CampInfo camp = World.Story.GetCampInfoByID(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR);
        int food = World.Wallet.GetRes(ResourceType.FOOD).count;
        // ToDictionary throws if two possible rewards share a type. The map records the current
        // holding of each rewardable type.
        Dictionary<ResourceType, int> held = camp.possibleRewards.ToDictionary(r => r.type, r => World.Wallet.GetRes(r.type).count);

        TestUi.Tap(World.Marker<CampPointMapView>(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR));
        CampPanel panel = Object.FindObjectOfType<CampPanel>();
        // A camp starts the day with all three attacks.
        Assert.EndsWith("3 / 3", panel.effortCount.text);
        panel.attackBtn.onClick.Invoke();
        PvpPanel pvp = Object.FindObjectOfType<PvpPanel>();
        // The attack stays disabled until an opponent is found. The camp's enemy turns out to be a
        // single warrior.
        Assert.True(game.Run(() => pvp.attackButton.interactable), "no opponent found");
        Assert.Equal(new[] { "WARRIOR" }, AManager<UnitManager>.Instance.EnemyUnits.Select(u => u.id));
        TestUi.Tap(pvp.attackButton);

        Assert.Equal(BattleType.PvC, AManager<PersistenceManager>.Instance.CurrentBattleType);
        // Starting the fight uses one attack (3 to 2) and 5 food.
        Assert.Equal(2, camp.attacksPerDay.count);
        Assert.Equal(food - 5, World.Wallet.GetRes(ResourceType.FOOD).count);
        World.EndBattle(game, true);
        Assert.True(game.Run(() => Object.FindObjectOfType<BattleRewardView>() != null), "no reward shown");
        // Single requires exactly one reward type to have changed, so receiving none or several
        // fails the test. That one type must have grown by its reward count.
        Resource won = camp.possibleRewards.Single(r => World.Wallet.GetRes(r.type).count != held[r.type]);
        Assert.Equal(held[won.type] + won.count, World.Wallet.GetRes(won.type).count);
        // The active camp is reset once the battle's reward is handed out.
        Assert.Equal(DistrictPointID.NONE, AManager<PersistenceManager>.Instance.ActiveCamp);
    }

    [Fact]
    public void ACampsAttacksRefillForDiamondsOrByThemselvesAfterMidnight()
    {
        using TestGame game = World.Start();
        CampInfo camp = World.Story.GetCampInfoByID(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR);
        // With no attacks left and a battle just now, the camp offers a refill, priced at the 5
        // diamonds added here.
        camp.attacksPerDay.count = 0;
        camp.lastBattle = DateTime.Now;
        World.Wallet.AddRes(ResourceType.DIAMOND, 5);
        int diamonds = World.Wallet.Diamods;

        TestUi.Tap(World.Marker<CampPointMapView>(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR));
        CampPanel panel = Object.FindObjectOfType<CampPanel>();
        Assert.True(panel.refeshEffortsPanel.activeSelf);
        Assert.Equal("5", panel.refreshEffortsBtn.GetComponentInChildren<Text>().text);
        panel.attackBtn.onClick.Invoke();
        // Confirming spends the 5 diamonds, restores all three attacks, counts one refill for
        // today and hides the refill panel.
        World.Yes();
        Assert.Equal(diamonds - 5, World.Wallet.Diamods);
        Assert.Equal(3, camp.attacksPerDay.count);
        Assert.Equal(1, camp.refreshCountToday);
        Assert.False(panel.refeshEffortsPanel.activeSelf);

        camp.attacksPerDay.count = 1;
        // While the last battle is still today, refreshing the point leaves the count at 1.
        World.Story.RefreshParticularPoint(camp.pointID);
        Assert.Equal(1, camp.attacksPerDay.count);
        // DateTime.Today.AddMinutes(-1) is 23:59 of the previous day, so the next refresh counts
        // as a new day and refills to 3.
        camp.lastBattle = DateTime.Today.AddMinutes(-1);
        World.Story.RefreshParticularPoint(camp.pointID);
        Assert.Equal(3, camp.attacksPerDay.count);
    }

    const QuestID Production = QuestID.METIS_DISTRICT_QUEST_01_06_rp01;

    /// <summary>The production point of the district, running since its predecessor opened.</summary>
    static TimeQuest StartProduction(TestGame game)
    {
        // Completing the first two quests starts point 6, whose time quest has to be running
        // before it is returned.
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_01_01);
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_02_01);
        Assert.True(World.Quests.TimeQuestInProgress(Production));
        return (TimeQuest)World.Quests.GetQuestOfTypeByID(QuestType.TIME_QUEST, Production);
    }

    [Fact]
    public void AProductionPointRunsItsTimerAndItsOutputIsCollectedIntoTheBridgeQuest()
    {
        using TestGame game = World.Start();
        TimeQuest quest = StartProduction(game);
        ProductionPointMapView marker = World.Marker<ProductionPointMapView>(DistrictPointID.METIS_DISTRICT_POINT_06);
        // While the timer runs the bar advances, but elapsedTime stays at zero.
        Assert.True(game.Run(() => marker.progressBar.slider.value >= 0.5f, 40), "the bar did not move");
        Assert.False(quest.requirements.requirementsInfo.elapsedTime > 0);

        // Once the timer ends, the bar is full and a tap collects the output. The quest is then
        // completed, its times counter reads 4, and it starts over.
        Assert.True(game.Run(() => !World.Quests.TimeQuestInProgress(Production), 40), "the timer did not end");
        Assert.Equal(1f, marker.progressBar.slider.value);
        TestUi.Tap(marker);
        Assert.True(game.Run(() => World.Quests.CompletedQuestsList.Contains(quest)), "nothing collected");
        Assert.Equal(4, quest.requirements.requirementsInfo.times);
        Assert.True(World.Quests.TimeQuestInProgress(Production));
        // The collected output counts toward the bridge quest, which is why it reads "1 / 3". A
        // resource indication appears on screen as well.
        Assert.Equal("1 / 3", World.Quests.GetQuestByID(QuestID.METIS_DISTRICT_01_QUEST_03_02).GetCurrentProgress());
        Assert.NotNull(Object.FindObjectOfType<ResourceIndication>());
    }

    [Fact]
    public void SpeedingUpAProductionPointCostsDiamondsAndEndsItsTimer()
    {
        using TestGame game = World.Start();
        TimeQuest quest = StartProduction(game);
        World.Wallet.AddRes(ResourceType.DIAMOND, 50);
        int diamonds = World.Wallet.Diamods;
        // The expected price is computed with the same ActivityManager call for 60. That 60
        // matches the elapsedTime checked after the speed-up.
        int price = AManager<ActivityManager>.Instance.GetGemsForAcceleration(60).count;

        TestUi.Tap(World.Marker<ProductionPointMapView>(DistrictPointID.METIS_DISTRICT_POINT_06));
        AccelerateInfoView offer = Object.FindObjectOfType<AccelerateInfoView>();
        Assert.Equal(price.ToString(), offer.gemsCountText.text);
        World.Yes();
        Assert.Equal(diamonds - price, World.Wallet.Diamods);
        // Paying ends the timer at once and records the full 60 as elapsed.
        Assert.True(game.Run(() => !World.Quests.TimeQuestInProgress(Production), 1), "the timer still runs");
        Assert.Equal(60, quest.requirements.requirementsInfo.elapsedTime);
    }

    [Fact]
    public void AHasUnitQuestIsMetByOneUnitFittingItsAnyPairAndItsOwn()
    {
        using TestGame game = World.Start();
        // This chain of completions is what unlocks point 7 and its unit quest.
        foreach (QuestID done in new[] { QuestID.METIS_DISTRICT_01_QUEST_01_01, QuestID.METIS_DISTRICT_01_QUEST_02_01,
            QuestID.METIS_DISTRICT_01_QUEST_03_02, QuestID.METIS_DISTRICT_01_QUEST_07_01 })
            World.Complete(game, done);
        HasUnitQuest quest = (HasUnitQuest)World.Quests.GetQuestByID(QuestID.METIS_DISTRICT_01_QUEST_07_02);
        // the settings' pair for any unit of level 3, then one for a warrior of level 3
        quest.requirements.requirementsInfo.rankInfo.Add(new UnitIDRangPair { uid = "WARRIOR", level = 3 });
        UnitData warrior = AManager<UnitManager>.Instance.PlayerUnits.Single(u => u.id == "WARRIOR");
        // The one warrior is levelled twice so that it alone has to satisfy both the settings'
        // pair and the added warrior pair.
        AManager<UnitManager>.Instance.LevelUpUnit(warrior.uid);
        AManager<UnitManager>.Instance.LevelUpUnit(warrior.uid);

        // Single throws unless exactly one view at point 7 belongs to this quest. Its action is
        // the check that marks the quest done.
        World.OpenPoint(DistrictPointID.METIS_DISTRICT_POINT_07).Single(q => q.Data.uid == quest.uid).actionButton.thisButton.onClick.Invoke();
        Assert.True(quest.Done());
    }

    [Fact]
    public void TheDistrictMapShownAgainHoldsEachPointAndPathOnce()
    {
        using TestGame game = World.Start();
        DistrictMapView map = World.Story.DistrictMapView;
        // The number of children before hiding the map is the reference count.
        int parts = map.pointContainer.childCount;

        map.gameObject.SetActive(false);
        // Hiding and showing the map again, then stepping a frame, must leave the same number of
        // children, so no marker or path is added twice.
        map.gameObject.SetActive(true);
        EngineHost.Step();
        Assert.Equal(parts, map.pointContainer.childCount);
    }
}
