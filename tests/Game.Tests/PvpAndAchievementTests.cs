/*
 * Checks the arena, defence reports, the world rating, leagues, achievements and the advisor,
 * starting from World.Start and reaching the server through World.Api. Opponents are created on
 * the server with World.Opponent before OpenArena drives the village buttons to a found opponent.
 * World.EndBattle finishes a fight with the chosen result. Before a restart or a second player
 * reads the server's copy, many facts first wait until that copy of the profile or team shows the
 * change. DefenceBadge and Promotion read the village's defence badge and the league dialog
 * several facts check.
 */
using Assets.Scripts.UI.General;
using Assets.Scripts.UI.Pvp;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PvpAndAchievementTests
{
    /// <summary>Opens the arena from the village and waits until the search has found an opponent.</summary>
    static PvpPanel OpenArena(TestGame game)
    {
        // Each step is waited on in turn: the search puts an OpenPvpPanel on the map, its button
        // opens the PvpPanel, and an interactable attack button is taken to mean an opponent was
        // loaded.
        GameObject.Find("SearchEnemyButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(game.Run(() => Object.FindObjectOfType<OpenPvpPanel>() != null), "no arena on the map");
        Object.FindObjectOfType<OpenPvpPanel>().GetComponent<Button>().onClick.Invoke();
        PvpPanel pvp = Object.FindObjectOfType<PvpPanel>();
        Assert.True(game.Run(() => pvp.attackButton.interactable), "no opponent found");
        return pvp;
    }

    [Fact]
    public void TheArenaFindsAnotherPlayerAndAnAttackCostsALife()
    {
        using TestGame game = World.Start(false);
        // The second argument is the opponent's rating, as the world rating fact shows when it
        // reads 90 back.
        World.Opponent(game, 12, "Rival");

        PvpPanel pvp = OpenArena(game);
        Assert.Equal("Rival", pvp.enemyInfoView.userName.text);
        // The opponent's two units must be both in EnemyUnits and shown as two cards.
        Assert.Equal(2, AManager<UnitManager>.Instance.EnemyUnits.Count);
        Assert.Equal(2, pvp.enemyUnitsPanel.GetComponentsInChildren<PvpUnitView>().Length);
        Assert.NotEmpty(pvp.possibleRewardsContainer.GetComponentsInChildren<ResourceDropView>());

        int lives = World.Wallet.Life;
        // The life is taken at the tap, before the battle scene loads, and the battle type is set
        // to PvP.
        TestUi.Tap(pvp.attackButton);
        Assert.Equal(lives - 1, World.Wallet.Life);
        Assert.Equal(BattleType.PvP, AManager<PersistenceManager>.Instance.CurrentBattleType);
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.BATTLE), "no battle");
    }

    [Fact]
    public void ASecondPlayerWithItsOwnDataFolderFindsTheFirstInTheArena()
    {
        using TestGame game = World.Start(false);
        string first = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
        // A save that overlaps the one before it may send the team of the one before, so save until the server has it.
        Assert.True(game.Run(() =>
        {
            GameControl.Instance.ForceUpdateUserProfile();
            // Any non-empty active team decoded from the server's team64 counts as arrived.
            return UserData.GetActiveTeamFromBase64(World.Api(game, "get_u", first)["team64"]).Count > 0;
        }), "the team did not reach the server");

        // The second player has its own data folder, so this start makes a new profile that can
        // meet the first in the arena.
        game.Restart(player: "second");
        UnitManager units = AManager<UnitManager>.Instance;
        units.HireUnit(units.HireUnits.First(u => u.Type.type == UnitType.WARRIOR));
        PvpPanel pvp = OpenArena(game);
        // The opponent found must be the first player, compared by the nick the server stores for
        // it.
        Assert.Equal(World.Api(game, "get_u", first)["nick"].Value, pvp.enemyInfoView.userName.text);
    }

    [Fact]
    public void TheNextUnitArrowOnACardSwapsTheActiveUnitForAnotherOfItsClass()
    {
        using TestGame game = World.Start(false);
        World.Opponent(game, 12, "Rival");
        UnitManager units = AManager<UnitManager>.Instance;
        // Hiring COMMANDOR leaves WARRIOR as the only active unit.
        units.HireUnit(units.HireUnits.First(u => u.id == "COMMANDOR"));
        Assert.Equal("WARRIOR", units.ActiveUnits.Single().id);
        // the hire's own save done first
        string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
        Assert.True(game.Run(() => UserData.GetUserDataFromBase64(World.Api(game, "get_u", me)["data64"]).userUnits.Exists(u => u.id == "COMMANDOR")), "the hire was not saved");

        PvpPanel pvp = OpenArena(game);
        PvpUnitView card = pvp.playerUnitsPanel.GetComponentsInChildren<PvpUnitView>().Single();
        // The arrow must make COMMANDOR active in both UnitManager and the card, and show the
        // class text Commander.
        card.nextUnitButton.onClick.Invoke();

        Assert.Equal("COMMANDOR", units.ActiveUnits.Single().id);
        Assert.Equal("COMMANDOR", card.Data.id);
        Assert.Equal("Commander", card.classText.text);
        // the server's team, at once and at the next start
        Assert.True(game.Run(() => UserData.GetActiveTeamFromBase64(World.Api(game, "get_u", me)["team64"]).Select(unit => unit.id).SequenceEqual(new[] { "COMMANDOR" })), "the team was not saved");
        // The swapped team must also come back from the restart.
        game.Restart();
        Assert.Equal("COMMANDOR", AManager<UnitManager>.Instance.ActiveUnits.Single().id);
    }

    [Fact]
    public void AWonArenaFightGivesBackTheLifeAndMedalsAndTheServerKeepsTheNewRating()
    {
        using TestGame game = World.Start(false);
        int rival = World.Opponent(game, 12, "Rival");
        int lives = World.Wallet.Life;
        TestUi.Tap(OpenArena(game).attackButton);

        // A won fight returns the life the attack took and leaves Rating between 1 and 3. The
        // server's rating must then catch up with it.
        World.EndBattle(game, true);
        Assert.True(game.Run(() => Object.FindObjectOfType<BattleRewardView>() != null), "no reward shown");
        Assert.Equal(lives, World.Wallet.Life);
        Assert.InRange(World.Wallet.Rating, 1, 3);
        Assert.True(game.Run(() => World.Api(game, "get_u", "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}")["rating"].AsInt == World.Wallet.Rating),
            "the server has not the new rating");

        // the rival's defence report
        FightActivityEntry report = FightActivityEntry.CreateList(World.Api(game, "get_def", "{\"id_us_def\":" + rival + ", \"def_count\":30}").ToString()).Single();
        Assert.Equal(World.Wallet.Rating, report.rating);
        Assert.Equal(AManager<PersistenceManager>.Instance.UserId, report.id_us_at);
    }

    [Fact]
    public void AfterALostArenaFightWithOneLifeLeftFightAgainOffersALifeForAVideo()
    {
        using TestGame game = World.Start(false);
        World.Opponent(game, 12, "Rival");
        // With 2 lives, the attack leaves 1 and the lost fight gives none back.
        EconomyUi.Hold(ResourceType.LIFE, 2);
        TestUi.Tap(OpenArena(game).attackButton);

        World.EndBattle(game, false);
        Assert.True(game.Run(() => Object.FindObjectOfType<BattleRewardView>() != null), "no reward shown");
        Assert.Equal(1, World.Wallet.Life);
        TestUi.Tap(Object.FindObjectOfType<BattleRewardView>().GetComponent<BorderlessPanel>().closeButton);
        game.Run(() => false, 0.5f);
        // the one dialog shown (the reward's late close takes the top of the dialog stack, not the offer)
        ModalPanelElements offer = Object.FindObjectOfType<ModalPanel>().gameObject.GetComponents<ModalPanel>()
            .Select(panel => panel.ModalPanelElements).Single(dialog => dialog != null && dialog.gameObject.activeSelf);
        Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_VIDEOLIFE_TITLE).ToUpper(), offer.headerText.text);
        // The offer's last active yes button grants one life for the video, taking 1 back to 2.
        TestUi.Tap(offer.YesButtonContainer.Cast<Transform>().Last(button => button.gameObject.activeSelf));
        Assert.Equal(2, World.Wallet.Life);
    }

    /// <summary>The village loaded anew, once the count it asked for has come (requests are answered in turn).</summary>
    static BadgeCount DefenceBadge(TestGame game)
    {
        // Reloads the village, then waits for one profile answer before reading the badge on the
        // object with the defence-count tag.
        World.Load(game, () => GameControl.Instance.LoadVillageScene(), Constants.SceneName.VILLAGE);
        TestUi.Ask(game, AManager<ServerManager>.Instance.FindUserProfile);
        return GameObject.FindGameObjectWithTag(Constants.Tags.DEFENCE_COUNT).GetComponent<BadgeCount>();
    }

    [Fact]
    public void DefenceReportsListTheFightsAnotherPlayerWonAgainstUsAndTheBadgeCountsTheNewOnes()
    {
        using TestGame game = World.Start(false);
        int me = AManager<PersistenceManager>.Instance.UserId;
        int rival = World.Opponent(game, 0, "Rival");
        // The rival at rating 0 gets us from get_op. rat_edit to 2 then records its win over us,
        // which the badge counts as one new defence.
        Assert.Equal(me, World.Api(game, "get_op", "{\"uid\":" + rival + ", \"rating\":0}")["uid"].AsInt);
        World.Api(game, "rat_edit", "{\"uid\":" + rival + ", \"rating\":2}");
        Assert.Equal("1", DefenceBadge(game).textComp.text);

        Object.FindObjectOfType<OpenAttackReportPanel>().Open();
        AttackReportBuilder builder = Object.FindObjectOfType<AttackReportBuilder>();
        Assert.True(game.Run(() => builder.container.GetComponentsInChildren<AttackReportView>().Length == 1), "no report");
        AttackReportView view = builder.container.GetComponentInChildren<AttackReportView>();
        Assert.Equal("Rival", view.enemyName.text);
        Assert.True(view.resultLoseText.gameObject.activeSelf);
        // A lost defence shows a dash and a change of 2.
        Assert.Equal("-", view.resultRatingText.text);
        Assert.Equal("2", view.resultDeltaRating.count.text);
        Assert.False(builder.noAttacksPanel.activeSelf);
        // Opening the reports marks them seen, so the reloaded village shows an empty badge.
        Assert.Equal("", DefenceBadge(game).textComp.text);
    }

    [Fact]
    public void TheDefencesFoughtWhileTheDefenderWasAwayOutlastTheServersRestart()
    {
        using TestGame game = World.Start(false);
        int me = AManager<PersistenceManager>.Instance.UserId;
        int rival = World.Opponent(game, 0, "Rival");
        World.Api(game, "get_op", "{\"uid\":" + rival + ", \"rating\":0}");
        World.Api(game, "rat_edit", "{\"uid\":" + rival + ", \"rating\":2}");

        // The server restarts before the game does. The badge must still reach 1 and the report
        // list still show the rival, so the defence survives the server restart.
        game.RestartServer();
        game.Restart();
        BadgeCount badge = GameObject.FindGameObjectWithTag(Constants.Tags.DEFENCE_COUNT).GetComponent<BadgeCount>();
        Assert.True(game.Run(() => badge.textComp.text == "1"), "no new defence counted");
        GameObject.Find("AttackReportsButton").GetComponent<Button>().onClick.Invoke();
        AttackReportBuilder builder = Object.FindObjectOfType<AttackReportBuilder>();
        Assert.True(game.Run(() => builder.container.GetComponentsInChildren<AttackReportView>().Length == 1), "no report");
        Assert.Equal("Rival", builder.container.GetComponentInChildren<AttackReportView>().enemyName.text);
    }

    [Fact]
    public void TheWorldRatingListsThePlayersByTheirMedals()
    {
        using TestGame game = World.Start(false);
        World.Opponent(game, 40, "Second");
        World.Opponent(game, 90, "First");

        Object.FindObjectOfType<OpenRatingPanel>().Open();
        RatingEntriesBuilder builder = Object.FindObjectOfType<RatingEntriesBuilder>();
        Assert.True(game.Run(() => builder.container.GetComponentsInChildren<RatingView>().Length == 3), "no rating");
        RatingView[] views = builder.container.GetComponentsInChildren<RatingView>();
        // Three rows ordered by medals: the two opponents at 90 and 40, then our own village.
        // Positions carry a trailing dot.
        Assert.Equal(new[] { "First", "Second", "Village" }, views.Select(v => v.nameText.text));
        Assert.Equal(new[] { "1.", "2.", "3." }, views.Select(v => v.positionText.text));
        Assert.Equal("90", views[0].ratingText.text);
        Assert.False(builder.noRatingPanel.activeSelf);

        // Tapping the first row shows that player's team of two units and its name in the modal's
        // custom header.
        TestUi.Tap(views[0]);
        Assert.True(game.Run(() => Object.FindObjectOfType<PlayerTeamView>() != null), "no team shown");
        Assert.Equal(2, Object.FindObjectOfType<PlayerTeamView>().upContainer.GetComponentsInChildren<UnitShortView>().Length);
        Assert.Equal("First", ModalPanel.CurrentModalPanel.CustomHeader.GetComponent<UserShortInfoView>().userName.text);
    }

    /// <summary>The promotion on show: a framed dialog (the day's league reward is borderless).</summary>
    static LeagueView Promotion()
    {
        ModalPanel modal = ModalPanel.CurrentModalPanel;
        // Null when no modal is current. Only the current dialog's contentGroup is searched.
        return modal == null ? null : modal.ModalPanelElements.contentGroup.GetComponentInChildren<LeagueView>();
    }

    [Fact]
    public void ReachingTheNextLeaguesMedalsInTheVillagePromotesAndPaysItsJoinRewards()
    {
        using TestGame game = World.Start(false);
        LeagueManager leagues = AManager<LeagueManager>.Instance;
        List<LeagueEntryData> promotions = new List<LeagueEntryData>();
        leagues.OnNewLeagueDelegate += promotions.Add;
        LeagueEntryData second = leagues.Leagues[1];
        int coins = World.Wallet.GetRes(ResourceType.COIN).count, diamonds = World.Wallet.Diamods;

        // One medal short of the second league nothing fires. The last medal fires
        // OnNewLeagueDelegate once with that league, makes it current, shows it and pays its coin
        // and diamond join rewards.
        World.Wallet.AddRes(ResourceType.MEDAL, second.needMedals - 1);
        Assert.Empty(promotions);
        World.Wallet.AddRes(ResourceType.MEDAL, 1);

        Assert.Equal(new[] { second }, promotions);
        Assert.Same(second, leagues.CurrentLeague);
        LeagueView view = Promotion();
        Assert.Equal(AManager<LocaleManager>.Instance.Text(second.name), view.nameText.text);
        Assert.Equal(coins + second.joinRewards.Single(r => r.type == ResourceType.COIN).count, World.Wallet.GetRes(ResourceType.COIN).count);
        Assert.Equal(diamonds + second.joinRewards.Single(r => r.type == ResourceType.DIAMOND).count, World.Wallet.Diamods);
    }

    [Fact]
    public void TheLeagueFollowsTheBestMedalCountAndAPromotionAwayFromTheVillageWaitsForIt()
    {
        using TestGame game = World.Start();
        LeagueManager leagues = AManager<LeagueManager>.Instance;
        // League bounds: 0 and 29 medals give league 1, 30 and 79 give league 2, and 80 gives
        // league 3.
        Assert.Equal(new[] { 1, 1, 2, 2, 3 }, new[] { 0, 29, 30, 79, 80 }.Select(m => leagues.FindLeague(m).id));
        LeagueEntryData third = leagues.Leagues[2];

        // The third league becomes current at once, but no promotion dialog is shown yet.
        World.Wallet.AddRes(ResourceType.MEDAL, third.needMedals);
        Assert.Same(third, leagues.CurrentLeague);
        Assert.Null(Promotion());
        int diamonds = World.Wallet.Diamods;

        // Loading the village shows the promotion and pays its diamond join reward.
        World.Load(game, () => GameControl.Instance.LoadVillageScene(), Constants.SceneName.VILLAGE);
        LeagueView view = Promotion();
        Assert.Equal(AManager<LocaleManager>.Instance.Text(third.name), view.nameText.text);
        Assert.Equal(diamonds + third.joinRewards.Single(r => r.type == ResourceType.DIAMOND).count, World.Wallet.Diamods);

        // Paying all those medals drops Rating to 0, yet the league stays at the best count
        // reached.
        World.Wallet.PayRes(new Resource(ResourceType.MEDAL, third.needMedals));
        Assert.Equal(0, World.Wallet.Rating);
        Assert.Same(third, leagues.CurrentLeague);
    }

    [Fact]
    public void TheFirstStartOfTheDayPaysTheLeaguesDailyRewardAndASecondStartDoesNot()
    {
        using TestGame game = new TestGame();
        // With the tutorial done and a fresh profile, Host.Start's boot must show the first
        // league's daily reward within 120 seconds.
        PlayerPrefs.SetInt("TutorialIsDone", 1);
        Host.Start();
        Assert.True(game.Run(() => Object.FindObjectOfType<LeagueView>() != null, 120), "no daily reward shown");
        LeagueEntryData rookie = AManager<LeagueManager>.Instance.Leagues[0];
        int reward = rookie.everydayRewards.Single(r => r.type == ResourceType.COIN).count;
        LeagueView view = Object.FindObjectOfType<LeagueView>();
        Assert.Equal(AManager<LocaleManager>.Instance.Text(rookie.name), view.nameText.text);
        // The assertion expects the new profile to hold no coins before the reward.
        Assert.Equal(reward, World.Wallet.GetRes(ResourceType.COIN).count);
        string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}", data64 = "";
        // The boot's save, after the reward.
        Assert.True(game.Run(() => (data64 = World.Api(game, "get_pr", me)["data64"].Value).Length > 0), "the reward was not saved");
        // The saved profile must carry the league activity, whose cooldown keeps a same-day
        // restart from paying again.
        Assert.Contains(UserData.GetUserDataFromBase64(data64).userActivities, a => a.requireId == Constants.Activities.LEAGUE_ACTIVITY_ID);

        GameControl.Instance.RestartGame();
        Assert.True(game.Run(() => GameControl.Instance.State == GameState.LOADED && Application.loadedLevelName == Constants.SceneName.VILLAGE), "no second start");
        EngineHost.Step();
        // After a same-day restart and one more frame, the coins are unchanged.
        Assert.Equal(reward, World.Wallet.GetRes(ResourceType.COIN).count);

        // The next day: the saved cooldown has ended, and its delivery at load asks for a save of its own.
        SimpleJSON.JSONNode profile = World.Api(game, "get_pr", me);
        UserData saved = UserData.GetUserDataFromBase64(profile["data64"]);
        // The server's profile has its league cooldown ended with CompleteNow. It is then sent
        // back with u_edit, keeping uid, nick, rating and team64 and replacing data64 with
        // XMLLoader's encoding; the doubled braces are literal JSON braces.
        saved.userActivities.Single(a => a.requireId == Constants.Activities.LEAGUE_ACTIVITY_ID).CompleteNow();
        World.Api(game, "u_edit", string.Format("{{\"uid\":{0}, \"nick\":\"{1}\", \"rating\":{2}, \"team64\":\"{3}\", \"data64\":\"{4}\"}}",
            profile["uid"].AsInt, profile["nick"].Value, profile["rating"].AsInt, profile["team64"].Value,
            new XMLLoader<UserData>().SaveToBase64String(new List<UserData> { saved })));
        GameControl.Instance.RestartGame();
        Assert.True(game.Run(() => GameControl.Instance.State == GameState.LOADED && Object.FindObjectOfType<LeagueView>() != null, 120), "no reward the next day");
        // The reward is paid a second time. The server copy must then hold twice the coins and a
        // league cooldown ending in the future.
        Assert.Equal(2 * reward, World.Wallet.GetRes(ResourceType.COIN).count);
        Assert.True(game.Run(() =>
        {
            saved = UserData.GetUserDataFromBase64(World.Api(game, "get_pr", me)["data64"]);
            return saved.userResources.Single(r => r.type == ResourceType.COIN).count == 2 * reward;
        }), "the next day's reward was not saved");
        Assert.Contains(saved.userActivities, a => a.requireId == Constants.Activities.LEAGUE_ACTIVITY_ID && a.EndTime > System.DateTime.Now);

        GameControl.Instance.RestartGame();
        Assert.True(game.Run(() => GameControl.Instance.State == GameState.LOADED && Application.loadedLevelName == Constants.SceneName.VILLAGE), "no third start");
        EngineHost.Step();
        // A further restart after that save pays nothing, so the coins stay at twice the reward.
        Assert.Equal(2 * reward, World.Wallet.GetRes(ResourceType.COIN).count);
    }

    [Fact]
    public void HiringUnitsRaisesTheRecruiterAchievementAndItsLevelIsKept()
    {
        using TestGame game = World.Start(false);
        AchievementsController achievements = AManager<AchievementsController>.Instance;
        // Recruiter starts at level 1. One hire raises it to 2 with nothing claimed and counts one
        // achievement got.
        Assert.Equal(1, achievements.GetAchievementState("recruiter").level);

        UnitManager units = AManager<UnitManager>.Instance;
        units.HireUnit(units.HireUnits.First());
        Assert.Equal(2, achievements.GetAchievementState("recruiter").level);
        Assert.Equal(0, achievements.GetAchievementState("recruiter").acceptedLevel);
        Assert.Equal(1, achievements.numAchievementsGot);

        string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
        // The restart waits until the server's saved profile holds two units, so the reloaded
        // level of 2 comes from that save.
        Assert.True(game.Run(() => UserData.GetUserDataFromBase64(World.Api(game, "get_pr", me)["data64"]).userUnits.Count == 2), "not saved");
        game.Restart();
        Assert.Equal(2, AManager<AchievementsController>.Instance.GetAchievementState("recruiter").level);
    }

    [Fact]
    public void ClaimingAnAchievementPaysItsLevelsRewardAndShowsTheCongratulation()
    {
        using TestGame game = World.Start(false);
        AchievementData recruiter = AManager<AchievementsController>.Instance.achievementsData.Single(a => a.id == "recruiter");
        int diamonds = World.Wallet.Diamods;

        Object.FindObjectOfType<OpenAchievementsPanel>().Open();
        AchievementsEntryBuilder builder = Object.FindObjectOfType<AchievementsEntryBuilder>();
        // Waits until there is one view per achievement. Recruiter must be the first claimable
        // item and show its accept button.
        Assert.True(game.Run(() => builder.Views.Count == AManager<AchievementsController>.Instance.achievementsData.Count), "no entries");
        AchievementEntryView entry = builder.Views.Single(v => v.Data == recruiter);
        Assert.Same(recruiter, AchievementsEntryBuilder.firstActiveItemData);
        Assert.True(entry.acceptButton.activeSelf);

        entry.acceptButton.GetComponent<Button>().onClick.Invoke();
        // Accepting pays levels[0]'s first reward and sets acceptedLevel to 1. It hides the
        // button, and the progress and task move to levels[1].
        Assert.Equal(diamonds + recruiter.levels[0].reward[0].count, World.Wallet.Diamods);
        Assert.Equal(1, AManager<AchievementsController>.Instance.GetAchievementState("recruiter").acceptedLevel);
        Assert.False(entry.acceptButton.activeSelf);
        Assert.Equal("1/" + recruiter.levels[1].task, entry.progressText.text);
        Assert.Equal(recruiter.levels[1].task, AManager<AchievementsController>.Instance.GetAchievementTask(recruiter.id));
        Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_ACHS_CONGRATS_HEADER), ModalPanel.CurrentModalPanel.ModalPanelElements.GetComponentInChildren<BorderlessPanel>().header.text);
        // closed by its close area, the medal's share declined
        Assert.Empty(TestUi.Errors(() => ModalPanel.CurrentModalPanel.CloseArea.onClick.Invoke()));
    }

    [Fact]
    public void AnAchievementRisesSeveralLevelsAtOnceUpToTheLastAndIsClaimedOneLevelAtATime()
    {
        using TestGame game = World.Start(false);
        AchievementsController achievements = AManager<AchievementsController>.Instance;
        AchievementData light = achievements.achievementsData.Single(a => a.statId == Constants.AchievementsStatId.USING_SPELL_LIGHT_COUNTER);
        World.Wallet.AddRes(ResourceType.SPELL_LIGHT, 100000);

        // From a large stock, paying one less than levels[2].task reaches level 2. Paying 90000
        // more jumps straight to MAX_LEVEL.
        World.Wallet.PayRes(new Resource(ResourceType.SPELL_LIGHT, light.levels[2].task - 1));
        Assert.Equal(2, achievements.GetAchievementState(light.id).level);
        World.Wallet.PayRes(new Resource(ResourceType.SPELL_LIGHT, 90000));
        Assert.Equal(Constants.Achievements.MAX_LEVEL, achievements.GetAchievementState(light.id).level);

        int diamonds = World.Wallet.Diamods;
        // Each accept claims one level, so two accepts give acceptedLevel 2 and pay the first
        // rewards of levels 0 and 1. The reward offered next is levels[2]'s.
        achievements.AcceptAchievement(light.id);
        achievements.AcceptAchievement(light.id);
        Assert.Equal(2, achievements.GetAchievementState(light.id).acceptedLevel);
        Assert.Equal(diamonds + light.levels[0].reward[0].count + light.levels[1].reward[0].count, World.Wallet.Diamods);
        Assert.Same(light.levels[2].reward, achievements.GetAchievementReward(light));
    }

    static AdviceType Current
    {
        // The type of the advice the AdvisorManager currently holds.
        get { return AManager<AdvisorManager>.Instance.CurrentAdvice.dataType.type; }
    }

    [Fact]
    public void TheVillagesAdviceFollowsWhatThePlayerCanDo()
    {
        using TestGame game = World.Start(false);
        AdvisorVillageController village = Object.FindObjectOfType<AdvisorVillageController>();
        Assert.Equal(AdviceType.SHOPING, Current);
        Assert.Equal(AManager<AdvisorManager>.Instance.CurrentAdvice.dataType.head, village.adviceText.text);

        // One archer contract switches the advice to HIRING, and the village text follows with its
        // head. Paying the contract back returns to SHOPING.
        World.Wallet.AddRes(ResourceType.CONTRACT_ARCHER, 1);
        Assert.Equal(AdviceType.HIRING, Current);
        Assert.Equal(AManager<AdvisorManager>.Instance.CurrentAdvice.dataType.head, village.adviceText.text);

        World.Wallet.PayRes(new Resource(ResourceType.CONTRACT_ARCHER, 1));
        Assert.Equal(AdviceType.SHOPING, Current);
    }

    [Fact]
    public void FollowingTheFightingAdviceLeadsToTheArenaWithItsHint()
    {
        using TestGame game = World.Start(false);

        Object.FindObjectOfType<OpenAdvisorPanel>().Open();
        EngineHost.Step();
        AdvisorPanelBuilder panel = Object.FindObjectOfType<AdvisorPanelBuilder>();
        AdviceView[] advices = panel.advicePanel.GetComponentsInChildren<AdviceView>();
        // The panel lists the advices in SortedAdvices order. SHOPING comes first, marked
        // important, with a sprite named SHOPING.
        Assert.Equal(AManager<AdvisorManager>.Instance.SortedAdvices, advices.Select(a => a.Data));
        Assert.Equal(AdviceType.SHOPING, advices[0].Data.dataType.type);
        Assert.True(advices[0].importantPanel.activeSelf);
        Assert.Equal("SHOPING", advices[0].icon.sprite.name);

        // Fighting's action button loads the story line. The destroyed panel compares false
        // through Unity's null check, the arena's finger pointer is active, and showPvPHint is
        // false by then.
        advices.Single(a => a.Data.dataType.type == AdviceType.FIGHTING).actionContent.actionButton.onClick.Invoke();
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.STORY_LINE), "no story line");
        Assert.False(panel);
        GameObject finger = GameObject.Find("Arena").transform.Find("FingerWrapper/FingerPointer").gameObject;
        Assert.True(finger.activeSelf);
        Assert.False(AManager<StoryLineController>.Instance.showPvPHint);
    }
}
