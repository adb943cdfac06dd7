/*
 * Tests of hiring, training and magic creation, of the timers behind them, and of the friend gifts
 * in the magic workshop. Each test boots its own TestGame through Start and disposes it with
 * using. The tests drive the game through its buttons, either by invoking onClick or with
 * TestUi.Tap, and then poll with game.Run until a condition holds or its bound runs out. Elapse
 * makes a running activity due without waiting for it. Hold sets the wallet to exact counts, so
 * each test can check that a cost was spent down to zero. The gift tests choose the acting player
 * through the FB_USER_ID environment variable and clear it in finally blocks.
 */
using System.Globalization;
using Assets.Scripts.UI.General;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UnitsAndMagicTests
{
    /// <summary>
    /// Units, Activities and Wallet are read from AManager on every use rather than cached, so
    /// after game.Restart a test reaches whatever instance AManager returns then.
    /// </summary>
    static UnitManager Units
    {
        get { return AManager<UnitManager>.Instance; }
    }

    static ActivityManager Activities
    {
        get { return AManager<ActivityManager>.Instance; }
    }

    static ResourceManager Wallet
    {
        get { return AManager<ResourceManager>.Instance; }
    }

    /// <summary>
    /// The caller owns the returned game and must dispose it.
    /// </summary>
    static TestGame Start()
    {
        TestGame game = new TestGame();
        game.Boot();
        return game;
    }

    /// <summary>The clock moves on by seconds for this activity.</summary>
    static void Elapse(ActivityData activity, double seconds)
    {
        // Both ends move back by the same amount, so the duration is unchanged. For example, a 300
        // s activity from t to t+300, elapsed by 300, runs from t-300 to t, which makes it due on
        // the game's next check.
        activity.StartTime = activity.StartTime.AddSeconds(-seconds);
        activity.EndTime = activity.EndTime.AddSeconds(-seconds);
    }

    static UnitData Hire(string id)
    {
        // Returns the object that was handed to HireUnit; the training tests read Level from it
        // after the timer ends.
        UnitData unit = UnitData.CreateNewUnitData(Units.GetUnitTypeDataById(id));
        Units.HireUnit(unit);
        return unit;
    }

    /// <summary>
    /// Sets each listed resource to its price count, so a purchase that succeeds leaves every one
    /// of them at zero.
    /// </summary>
    static void Hold(List<Resource> price)
    {
        foreach (Resource res in price)
            EconomyUi.Hold(res.type, res.count);
    }

    [Fact]
    public void UnitIsHiredInTheTavern()
    {
        using TestGame game = Start();
        UnitData archer = Units.HireUnits.First();
        // Empties the first non-coin cost of the archer, which the tavern's header asserts is a
        // missing contract, so the first tap must fail. First throws if the cost has no such
        // resource.
        EconomyUi.Hold(archer.CurrentUnitLevelData.cost.First(res => res.type != ResourceType.COIN).type, 0);

        AManager<UIManager>.Instance.OpenPublicHouse();
        EngineHost.Step();
        Button hire = UnityEngine.Object.FindObjectOfType<PublicHouseController>().unitHireTrainingView.hireButton;
        TestUi.Tap(hire);
        Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_MISSING_CONTRACTS_HEADER).ToUpper(), EconomyUi.Dialog.headerText.text);
        TestUi.Tap(EconomyUi.Dialog.closeButton);
        // Once the failure dialog is closed, the wallet is given exactly the cost, so the second
        // tap succeeds and leaves every cost count at zero.
        Hold(archer.CurrentUnitLevelData.cost);
        TestUi.Tap(hire);

        // Hiring moves the unit out of the hire list and into both the player list and the active
        // list.
        Assert.Contains(Units.PlayerUnits, unit => unit.id == archer.id);
        Assert.Contains(Units.ActiveUnits, unit => unit.id == archer.id);
        Assert.DoesNotContain(Units.HireUnits, unit => unit.id == archer.id);
        Assert.All(archer.CurrentUnitLevelData.cost, res => Assert.Equal(0, Wallet.GetRes(res.type).count));
        Assert.NotNull(EconomyUi.Dialog.GetComponentInChildren<UnitShortView>());
        // the hired unit's borderless window shows no title, not the one before it
        Assert.False(EconomyUi.Dialog.headerText.gameObject.activeInHierarchy);
    }

    static TrainingController OpenBarracks(UnitData unit)
    {
        // The next level's cost is held before the panel opens. The Step lets the panel build, so
        // FindObjectOfType can find the controller.
        Hold(unit.NextUnitLevelData.cost);
        AManager<UIManager>.Instance.OpenTrainingPanel();
        EngineHost.Step();
        return UnityEngine.Object.FindObjectOfType<TrainingController>();
    }

    [Fact]
    public void UnitIsTrainedToTheNextLevelWhenItsTimerEnds()
    {
        using TestGame game = Start();
        UnitData warrior = Hire("WARRIOR");
        TrainingController barracks = OpenBarracks(warrior);

        barracks.trainButton.onClick.Invoke();
        ActivityData training = Activities.GetActivityDataForUnit(warrior);
        // Training starts as an activity whose length comes from the next level's data. Its cost
        // is taken at the start, not at the end.
        Assert.Equal(warrior.NextUnitLevelData.durationInSec, training.DurationInSec);
        Assert.All(warrior.NextUnitLevelData.cost, res => Assert.Equal(0, Wallet.GetRes(res.type).count));
        Assert.True(barracks.accelerateButton.gameObject.activeSelf);
        // the speed-up offer is open when the timer ends: it closes and the done dialog stays
        barracks.accelerateButton.onClick.Invoke();

        // The wait allows up to 120 before failing. The extra Step after level 2 lets the view
        // refresh its level text.
        Elapse(training, training.DurationInSec);
        Assert.True(game.Run(() => warrior.Level == 2, 120));
        EngineHost.Step();
        Assert.Equal("2", barracks.unitHireTrainingView.levelText.text);
        Assert.NotNull(EconomyUi.Dialog.GetComponentInChildren<UnitShortView>());
    }

    [Fact]
    public void TheBarracksShownAgainListEachUnitOnce()
    {
        using TestGame game = Start();
        TrainingController barracks = OpenBarracks(Hire("WARRIOR"));

        // Turning the object off and on reruns Unity's OnDisable and OnEnable. Assert.Equal
        // compares element by element, so a list filled a second time with repeated units would
        // fail.
        barracks.gameObject.SetActive(false);
        barracks.gameObject.SetActive(true);
        Assert.Equal(Units.PlayerUnits, barracks.unitViewList.Data);
    }

    [Fact]
    public void TrainingIsSpedUpWithDiamonds()
    {
        using TestGame game = Start();
        UnitData warrior = Hire("WARRIOR");
        TrainingController barracks = OpenBarracks(warrior);
        barracks.trainButton.onClick.Invoke();
        // Five diamonds against a cost of one gem: after Yes, four must be left.
        EconomyUi.Hold(ResourceType.DIAMOND, 5);

        barracks.accelerateButton.onClick.Invoke();
        Assert.Equal("1", EconomyUi.Content<AccelerateInfoView>().gemsCountText.text);
        // The 5 minutes that remained: the analytics group "up to 5".
        Assert.Contains("Analytics.CustomEvent speedup {target=lvlup, time_skipped=3}", TestUi.Logged(_ => EconomyUi.Yes()));

        Assert.Equal(2, warrior.Level);
        Assert.Equal(4, Wallet.Diamods);
        Assert.False(Activities.IsUnitOnTraining(warrior));
    }

    [Fact]
    public void UnitIsLevelledUpInstantlyWithDiamonds()
    {
        using TestGame game = Start();
        UnitData warrior = Hire("WARRIOR");
        TrainingController barracks = OpenBarracks(warrior);
        // The instant price is read from the level data and held exactly, so buying leaves no
        // diamonds.
        int price = warrior.NextUnitLevelData.InstantDiamonds.count;
        EconomyUi.Hold(ResourceType.DIAMOND, price);

        barracks.instantButton.onClick.Invoke();
        EconomyUi.Yes();

        Assert.Equal(2, warrior.Level);
        Assert.Equal(0, Wallet.Diamods);
        Assert.False(Activities.IsUnitOnTraining(warrior));
    }

    [Fact]
    public void ActivityTimersSurviveARestart()
    {
        using TestGame game = Start();
        UnitData warrior = Hire("WARRIOR");
        DateTime end = Activities.StartTraining(warrior.uid).EndTime;
        ActivityData magic = Activities.StartCreateMagic("MAGIC_SPELL_LIGHT");
        // Stopping the manager's coroutines keeps the magic from finishing in this run. Its reward
        // then has to come from the saved timer after the restart.
        Activities.StopAllCoroutines();
        Elapse(magic, magic.DurationInSec);
        int lights = Wallet.LightSpell;
        EconomyUi.Save(game);

        game.Restart();

        // On loading, the overdue magic is credited once and its activity is removed. The training
        // keeps its saved end time.
        Assert.Equal(lights + 1, Wallet.LightSpell);
        Assert.Null(Activities.GetActivityData("MAGIC_SPELL_LIGHT"));
        warrior = Units.GetUnitByUID(warrior.uid);
        ActivityData training = Activities.GetActivityDataForUnit(warrior);
        Assert.Equal(end, training.EndTime);
        // Elapsing the restored training checks that its timer still runs to level 2 after the
        // restart.
        Elapse(training, training.DurationInSec);
        Assert.True(game.Run(() => warrior.Level == 2, 120));
    }

    [Fact]
    public void SpeedUpCostsAGemPerStartedQuarterHour()
    {
        using TestGame game = Start();

        // A gem is due for each started 900 s, with one at least. Traced: 0, 60 and 900 s cost 1;
        // 901 and 1800 s cost 2; 1801 s costs 3.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 3 }, new[] { 0, 60, 900, 901, 1800, 1801 }.Select(secs => Activities.GetGemsForAcceleration(secs).count));
        Assert.Equal(1, Activities.GetGemsForAcceleration(UnitData.CreateNewUnitData(Units.GetUnitTypeDataById("WARRIOR"))).count);
    }

    static MagicProdEntryView OpenWorkshop()
    {
        AManager<UIManager>.Instance.OpenCreateMagicPanel();
        EngineHost.Step();
        // Single throws unless exactly one entry is the light spell.
        return UnityEngine.Object.FindObjectOfType<CreateMagicPanel>().entriesContainer.GetComponentsInChildren<MagicProdEntryView>()
            .Single(view => view.UniqueMagicId() == "MAGIC_SPELL_LIGHT");
    }

    [Fact]
    public void MagicIsCreatedWhenItsTimerEnds()
    {
        using TestGame game = Start();
        Hold(AManager<MagicCreationManager>.Instance.GetMagicProdInfoByUniqueId("MAGIC_SPELL_LIGHT").cost);
        MagicProdEntryView recipe = OpenWorkshop();
        int lights = Wallet.LightSpell;

        recipe.createContainer.GetComponentInChildren<Button>().onClick.Invoke();

        ActivityData creation = Activities.GetActivityData("MAGIC_SPELL_LIGHT");
        Assert.True(recipe.creatingContainer.activeSelf);
        // The energy water held for the recipe is spent at the start of the creation.
        Assert.Equal(0, Wallet.GetRes(ResourceType.ENERGY_WATER).count);
        Elapse(creation, creation.DurationInSec);
        // The create container comes back when the timer ends, and that is the sign that the spell
        // was added.
        Assert.True(game.Run(() => recipe.createContainer.activeSelf, 120));
        Assert.Equal(lights + 1, Wallet.LightSpell);
    }

    [Fact]
    public void MagicCreationIsSpedUpWithDiamonds()
    {
        using TestGame game = Start();
        Hold(AManager<MagicCreationManager>.Instance.GetMagicProdInfoByUniqueId("MAGIC_SPELL_LIGHT").cost);
        // Three diamonds are held. Two must be left after the speed-up.
        EconomyUi.Hold(ResourceType.DIAMOND, 3);
        MagicProdEntryView recipe = OpenWorkshop();
        int lights = Wallet.LightSpell;
        recipe.createContainer.GetComponentInChildren<Button>().onClick.Invoke();

        // The button inside the creating container opens the speed-up offer.
        recipe.creatingContainer.GetComponentInChildren<Button>().onClick.Invoke();
        // The 10 minutes that remained: the analytics group "up to 10".
        Assert.Contains("Analytics.CustomEvent speedup {target=mag, time_skipped=4}", TestUi.Logged(_ => EconomyUi.Yes()));

        Assert.Equal(lights + 1, Wallet.LightSpell);
        Assert.Equal(2, Wallet.Diamods);
        Assert.Null(Activities.GetActivityData("MAGIC_SPELL_LIGHT"));
    }

    /// <summary>Opens the magic workshop and taps the gifts tab of the type.</summary>
    static FriendGiftsEntriesBuilder GiftsTab(FriendGiftsEntriesBuilder.FriendGiftsBuilderType type)
    {
        AManager<UIManager>.Instance.OpenCreateMagicPanel();
        CreateMagicPanel workshop = UnityEngine.Object.FindObjectOfType<CreateMagicPanel>();
        // The tab is found by the subpanel whose name equals the enum's text. FindIndex gives -1
        // when none matches, and the indexing then throws.
        int tab = workshop.subpanels.FindIndex(panel => panel.name == type.ToString());
        workshop.tabButtons[tab].onClick.Invoke();
        return workshop.subpanels[tab].GetComponent<FBGiftsController>().builder;
    }

    // Another player, on another device, who uses the app through the Facebook stand-in.
    static void OtherPlayer(string fbId, Action act)
    {
        // FB_USER_ID is set to the given id around the FB Login and Logout calls, and act runs
        // between them. The variable is left set, so later code that needs another id sets it
        // again.
        Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
        FB.Login("user_friends", null);
        act();
        FB.Logout();
    }

    /// <summary>
    /// Logs in through the game's SocialManager, opens the tab and waits for at least one gift view
    /// before running act, whose result is returned. The finally block clears the id even when an
    /// assertion fails.
    /// </summary>
    static T WithFacebook<T>(TestGame game, string fbId, Func<FriendGiftsEntriesBuilder.FriendGiftsBuilderType> tabType, Func<FriendGiftsEntriesBuilder, T> act)
    {
        try
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
            AManager<SocialManager>.Instance.FBManager.Login();
            FriendGiftsEntriesBuilder tab = GiftsTab(tabType());
            Assert.True(game.Run(() => tab.container.GetComponentInChildren<FBUnitGiftView>() != null));
            return act(tab);
        }
        finally
        {
            FB.Logout();
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
        }
    }

    [Fact]
    public void MagicGiftIsSentToAFriendOnceADay()
    {
        using TestGame game = Start();
        SocialManager social = AManager<SocialManager>.Instance;
        OtherPlayer("fb-gifts-2", () => { });

        WithFacebook(game, "fb-gifts-1", () => FriendGiftsEntriesBuilder.FriendGiftsBuilderType.SEND, tab =>
        {
            tab.container.GetComponentInChildren<FBUnitGiftView>().giftButton.onClick.Invoke();

            // After a send, the friend is blocked until the start of tomorrow. With no other
            // friend left, the tab shows its empty panel.
            Assert.True(game.Run(() => social.NotAvailableFriendsToSend().ContainsKey("fb-gifts-2")));
            Assert.Equal(DateTime.Today.AddDays(1), social.NotAvailableFriendsToSend()["fb-gifts-2"]);
            Assert.Empty(tab.friendsOnScreen);
            Assert.True(tab.noFriendsPanel.activeSelf);
            return 0;
        });
    }

    [Fact]
    public void AMagicGiftSentAsTheWorkshopClosesStillCountsForTheDay()
    {
        using TestGame game = Start();
        OtherPlayer("fb-gifts-7", () => { });

        Assert.True(WithFacebook(game, "fb-gifts-8", () => FriendGiftsEntriesBuilder.FriendGiftsBuilderType.SEND, tab =>
        {
            tab.container.GetComponentInChildren<FBUnitGiftView>().giftButton.onClick.Invoke();
            // The workshop is closed at once after the tap. The wait result is returned, so the
            // assertion outside checks that the send was still recorded.
            TestUi.Tap(GameObject.Find("BackBtn"));
            return game.Run(() => AManager<SocialManager>.Instance.NotAvailableFriendsToSend().ContainsKey("fb-gifts-7"));
        }), "the gift was not counted");
    }

    [Fact]
    public void GiftsSentOnTwoStartsOfADayFirstDeviceBothWaitForTomorrowAfterTheNextStart()
    {
        using TestGame game = Start();
        // The culture is kept so that it can be restored, both inside each send and in finally.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            Environment.SetEnvironmentVariable("FB_GRAPH_FILE", Path.Combine(game.DataPath, "graph.json"));
            OtherPlayer("fb-gifts-9", () => { });
            OtherPlayer("fb-gifts-10", () => { });
            // Two rounds, first under th-TH and then under the original culture. Each round sends
            // one gift and restarts, so the date saved under the Thai culture must be read back
            // after a restart.
            foreach (string locale in new[] { "th-TH", culture.Name })
            {
                WithFacebook(game, "fb-gifts-11", () => FriendGiftsEntriesBuilder.FriendGiftsBuilderType.SEND, tab =>
                {
                    // A Thai device writes its dates day first, and in its own era.
                    CultureInfo.CurrentCulture = new CultureInfo(locale);
                    Dictionary<string, DateTime> sent = AManager<SocialManager>.Instance.NotAvailableFriendsToSend();
                    int before = sent.Count;
                    tab.container.GetComponentInChildren<FBUnitGiftView>().giftButton.onClick.Invoke();
                    // Success means only that the blocked-friends dictionary grew. The friend
                    // counted is not checked here.
                    Assert.True(game.Run(() => sent.Count > before), "the gift was not sent");
                    CultureInfo.CurrentCulture = culture;
                    return 0;
                });
                game.Restart();
            }
            DateTime tomorrow = DateTime.Today.AddDays(1);
            // GetValueOrDefault gives default(DateTime) for a friend that is missing, which fails
            // the comparison with tomorrow.
            Assert.Equal(new[] { tomorrow, tomorrow }, new[] { "fb-gifts-9", "fb-gifts-10" }.Select(id => AManager<SocialManager>.Instance.NotAvailableFriendsToSend().GetValueOrDefault(id)));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            Environment.SetEnvironmentVariable("FB_GRAPH_FILE", null);
        }
    }

    [Fact]
    public void MagicGiftFromAFriendIsReceived()
    {
        using TestGame game = Start();
        // The other id's AppRequest call lists fb-gifts-4, the player who then opens the received
        // tab.
        OtherPlayer("fb-gifts-3", () => FB.AppRequest("gift", Facebook.OGActionType.Send, "og", new[] { "fb-gifts-4" }, "", "", null));
        ResourceType[] gifts = { ResourceType.ENERGY_WATER, ResourceType.SHARDS_OF_CLOCK, ResourceType.SAGE_LEAVES };
        // The gift's type is not fixed, so the test sums the three possible resources and expects
        // the total to grow by exactly one.
        int before = gifts.Sum(type => Wallet.GetRes(type).count);

        WithFacebook(game, "fb-gifts-4", () => FriendGiftsEntriesBuilder.FriendGiftsBuilderType.RECEIVE, tab =>
        {
            tab.container.GetComponentInChildren<FBUnitGiftView>().giftButton.onClick.Invoke();
            return 0;
        });

        Assert.Equal(before + 1, gifts.Sum(type => Wallet.GetRes(type).count));
        Assert.True(AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().ContainsKey("fb-gifts-3"));
    }

    [Fact]
    public void TheReceivedGiftsTabOfAnEndedFacebookSessionStopsWaiting()
    {
        using TestGame game = Start();
        try
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", "fb-gifts-12");
            AManager<SocialManager>.Instance.FBManager.Login();
            // The session ends on Facebook's side (its token expires): the gifts request fails.
            FB.Logout();
            FriendGiftsEntriesBuilder tab = GiftsTab(FriendGiftsEntriesBuilder.FriendGiftsBuilderType.RECEIVE);
            Assert.True(game.Run(() => tab.noFriendsPanel.activeSelf), "the tab still waits");
        }
        finally
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
        }
    }

    [Fact]
    public void AGiftSentInAnotherPlayersStartReachesAPlayerWhoseFacebookLoginComesBackAtTheNextStart()
    {
        using TestGame game = Start();
        try
        {
            Environment.SetEnvironmentVariable("FB_GRAPH_FILE", Path.Combine(game.DataPath, "graph.json"));
            // The first player logs in as fb-gifts-5, then Restart switches to the "friend"
            // player, who sends to fb-gifts-5.
            Environment.SetEnvironmentVariable("FB_USER_ID", "fb-gifts-5");
            AManager<SocialManager>.Instance.FBManager.Login();

            game.Restart(player: "friend");
            Assert.True(WithFacebook(game, "fb-gifts-6", () => FriendGiftsEntriesBuilder.FriendGiftsBuilderType.SEND, tab =>
            {
                tab.container.GetComponentInChildren<FBUnitGiftView>().giftButton.onClick.Invoke();
                return game.Run(() => AManager<SocialManager>.Instance.NotAvailableFriendsToSend().ContainsKey("fb-gifts-5"));
            }), "the gift was not sent");

            // The restart goes back to the first player without calling Login. FBIsLoggedIn must
            // already be true, and the received tab must list the friend's gift.
            game.Restart();
            Assert.True(AManager<SocialManager>.Instance.FBIsLoggedIn(), "the Facebook login did not come back");
            FriendGiftsEntriesBuilder received = GiftsTab(FriendGiftsEntriesBuilder.FriendGiftsBuilderType.RECEIVE);
            Assert.True(game.Run(() => received.container.GetComponentInChildren<FBUnitGiftView>() != null), "no gift");
            received.container.GetComponentInChildren<FBUnitGiftView>().giftButton.onClick.Invoke();
            Assert.True(AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().ContainsKey("fb-gifts-6"));
        }
        finally
        {
            FB.Logout();
            Environment.SetEnvironmentVariable("FB_GRAPH_FILE", null);
        }
    }
}
