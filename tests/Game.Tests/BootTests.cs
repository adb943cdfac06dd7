/*
 * Drives the whole game through TestGame to check booting and what survives a restart. Each fact
 * creates a game, disposed by using, then boots it or calls Host.Start when the start is expected
 * to stop early. The facts cover settings downloads, device registration, login, saved profiles,
 * the update and maintenance dialogs, the error dialog, profile switching, scene travel, panel
 * navigation, error logging and the debug row. Many call game.Restart and compare the state before
 * and after. TestUi holds the shared steps: reading the visible dialog, waiting for one server
 * answer, saving until the server copy passes a check, waiting for a restart to reach the village,
 * tapping controls and capturing log messages.
 */
using Assets.Scripts.UI.General;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Maps a settings file to the copy the game keeps in its data folder. The directory and the
    /// .xml extension are dropped and .angoria is appended, so a file named UnitTypeData.xml maps
    /// to DataPath/UnitTypeData.angoria.
    /// </summary>
    static string Local(TestGame game, string config) =>
        Path.Combine(game.DataPath, Path.GetFileNameWithoutExtension(config) + ".angoria");

    /// <summary>
    /// Re-enumerated on each access. The facts treat every .xml file in the Config folder beside
    /// the test assembly as a settings file the boot must download, so adding a file there adds it
    /// to their checks.
    /// </summary>
    static string[] Configs => Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Config"), "*.xml");

    [Fact]
    public void FirstStartDownloadsEverySettingsFileAndTheNextStartNone()
    {
        using var game = new TestGame();
        game.Boot();
        // The first boot must leave a local copy of each settings file whose text equals the
        // shipped file exactly.
        foreach (string config in Configs)
            Assert.Equal(File.ReadAllText(config), File.ReadAllText(Local(game, config)));

        // Write times are taken before the restart, so the comparison after it can detect a
        // rewrite even when the content is unchanged.
        var written = Configs.ToDictionary(c => c, c => File.GetLastWriteTimeUtc(Local(game, c)));
        game.Restart();
        foreach (string config in Configs)
            Assert.Equal(written[config], File.GetLastWriteTimeUtc(Local(game, config)));
    }

    [Fact]
    public void AChangedSettingsFileIsDownloadedAgain()
    {
        using var game = new TestGame();
        game.Boot();
        string units = Path.Combine(game.DataPath, "UnitTypeData.angoria");
        string served = File.ReadAllText(units);
        // Appending a comment makes the local copy differ from what the server served. After the
        // restart its text must equal the served text again, so the changed file has to be
        // detected and fetched anew.
        File.AppendAllText(units, "<!-- edited -->");

        game.Restart();
        Assert.Equal(served, File.ReadAllText(units));
    }

    [Fact]
    public void FirstStartRegistersThisDeviceOnTheServer()
    {
        using var game = new TestGame();
        game.Boot();
        int uid = AManager<PersistenceManager>.Instance.UserId;
        // A positive id is taken as proof that the first boot registered the device.
        Assert.True(uid > 0);
        // TestUi.Ask waits for the MigrationCheck answer. Its uid must equal the boot's user id,
        // so the server links this device to the newly registered profile.
        JSONNode linked = TestUi.Ask(game, answer => AManager<ServerManager>.Instance.MigrationCheck(answer));
        Assert.Equal(uid, linked["uid"].AsInt);
    }

    [Fact]
    public void LoginKeepsTheAuthKeyAndTheServerTime()
    {
        using var game = new TestGame();
        game.Boot();
        // The auth key must be exactly 32 lowercase hex characters. LastOnline must fall between
        // two minutes before and one minute after now, so login must have stored a current time
        // rather than leaving a default.
        Assert.Matches("^[0-9a-f]{32}$", AManager<ServerManager>.Instance.CurretnAuthKey);
        Assert.InRange(AManager<PersistenceManager>.Instance.LastOnline, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void TheSavedProfileComesBackAtTheNextStart()
    {
        using var game = new TestGame();
        game.Boot();
        int uid = AManager<PersistenceManager>.Instance.UserId;
        UnitManager units = AManager<UnitManager>.Instance;
        // Adding 321 coins and hiring a unit change the profile. Save then repeats until the
        // server's copy holds the hired uid, so the restart cannot load an older copy.
        AManager<ResourceManager>.Instance.AddRes(ResourceType.COIN, 321);
        UnitData unit = units.HireUnits[0];
        units.HireUnit(unit);
        TestUi.Save(game, saved => saved.userUnits.Exists(u => u.uid == unit.uid));
        // Read after the hire and the save, so the comparison does not depend on what the hire
        // cost.
        int coins = AManager<ResourceManager>.Instance.GetRes(ResourceType.COIN).count;

        game.Restart();
        Assert.Equal(uid, AManager<PersistenceManager>.Instance.UserId);
        Assert.Equal(coins, AManager<ResourceManager>.Instance.GetRes(ResourceType.COIN).count);
        // The hired unit must come back with both the same uid and the same id.
        Assert.Contains(AManager<UnitManager>.Instance.PlayerUnits, u => u.uid == unit.uid && u.id == unit.id);
    }

    [Fact]
    public void AnotherVersionOnTheServerStopsTheStartAtTheUpdateDialog()
    {
        using var game = new TestGame();
        // Set before Host.Start so the client reports a version other than the server's. The
        // finally clears it so later facts in the same process start normally.
        Environment.SetEnvironmentVariable("GAME_VERSION", "99.0");
        try
        {
            Host.Start();
            // Host.Start is used instead of game.Boot because the start is expected to stop at a
            // dialog.
            Assert.True(game.Run(() => TestUi.Shown != null));
            LocaleManager locale = AManager<LocaleManager>.Instance;
            Assert.Equal(locale.TechText(Tech_Txt.UPDATE_VERSION_HEADER).ToUpper(), TestUi.Shown.headerText.text);

            // OpenedUrls keeps only the log lines that begin with OpenURL while yes runs. Exactly
            // one URL must open, and it must be a market details link.
            var urls = TestUi.OpenedUrls(() => TestUi.Shown.yesButton.onClick.Invoke());
            Assert.StartsWith("market://details?id=", Assert.Single(urls));
            // Two more seconds of frames with the user still unregistered shows the start did not
            // continue past the dialog.
            game.Run(() => false, 2);
            Assert.False(AManager<PersistenceManager>.Instance.UserRegistered);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_VERSION", null);
        }
    }

    [Fact]
    public void MaintenanceNowStopsTheStartWithOnlyQuit()
    {
        using var game = new TestGame();
        // Only the end time is set, 3600 seconds ahead. The fact expects this to count as
        // maintenance in progress.
        game.Server.TechWorksEndIn = 3600;
        Host.Start();
        Assert.True(game.Run(() => TestUi.Shown != null));
        LocaleManager locale = AManager<LocaleManager>.Instance;
        Assert.Equal(locale.TechText(Tech_Txt.TECH_WORKS_MESSAGE_CURRENT), TestUi.Shown.GetComponentInChildren<TechWorksView>().messageText.text);
        // With the close button hidden, yes is the only way out, and registration must not have
        // happened.
        Assert.False(TestUi.Shown.closeButton.gameObject.activeSelf);
        Assert.False(AManager<PersistenceManager>.Instance.UserRegistered);

        TestUi.Shown.yesButton.onClick.Invoke();
        // The quit request is observed only through EngineHost.QuitRequested.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ComingMaintenanceIsAnnouncedAndTheStartGoesOn()
    {
        using var game = new TestGame();
        // A start 600 seconds away and an end 4200 seconds away put maintenance in the future. The
        // dialog shows the future message, and confirming it must let the start reach LOADED
        // within 60 seconds.
        game.Server.TechWorksStartIn = 600;
        game.Server.TechWorksEndIn = 4200;
        Host.Start();
        Assert.True(game.Run(() => TestUi.Shown != null));
        string message = TestUi.Shown.GetComponentInChildren<TechWorksView>().messageText.text;
        Assert.Equal(AManager<LocaleManager>.Instance.TechText(Tech_Txt.TECH_WORKS_MESSAGE_FUTURE), message);

        TestUi.Shown.yesButton.onClick.Invoke();
        Assert.True(game.Run(() => GameControl.Instance.State == GameState.LOADED, 60));
    }

    [Fact]
    public void AServerErrorShowsTheErrorDialogInsteadOfTheAnswerAndRetryStartsAgain()
    {
        using var game = new TestGame();
        game.Boot();
        bool answered = false;
        // The callback only flips answered. It must not run, because the error dialog is shown in
        // place of the answer.
        AManager<ServerManager>.Instance.GetUserInfo(999999, (node, error) => answered = true);
        Assert.True(game.Run(() => TestUi.Shown != null));
        Assert.False(answered);
        Assert.Equal("ERROR", TestUi.Shown.headerText.text);
        string text = TestUi.Shown.contentGroup.GetComponentInChildren<Text>().text;
        // EndsWith allows other text before the localized message in the dialog body.
        Assert.EndsWith(AManager<LocaleManager>.Instance.TechText(Tech_Txt.SOMETHING_WENT_WRONG), text);

        // Retry restarts the game. The ResourceManager afterwards must be a different object,
        // which shows the managers were rebuilt.
        ResourceManager before = AManager<ResourceManager>.Instance;
        TestUi.Shown.yesButton.onClick.Invoke();
        TestUi.Started(game);
        Assert.NotSame(before, AManager<ResourceManager>.Instance);
    }

    [Fact]
    public void StartingOverMakesANewPlayerWithoutOfferingTheOldProfile()
    {
        using var game = new TestGame();
        game.Boot();
        int old = AManager<PersistenceManager>.Instance.UserId;

        // The current profile is dropped. TutorialIsDone is set afterwards so the next boot goes
        // past the tutorial.
        UnityEngine.Object.FindObjectOfType<StartFromTheBeginning>().OnClick();
        // Past the tutorial, where the boot would ask the server for this device's other profiles.
        PlayerPrefs.SetInt("TutorialIsDone", 1);
        TestUi.Started(game);
        // A new user id and, after two seconds, no MigrationWindow: the old profile must not be
        // offered, although it was created for this device.
        Assert.NotEqual(old, AManager<PersistenceManager>.Instance.UserId);
        game.Run(() => false, 2);
        Assert.Null(UnityEngine.Object.FindObjectOfType<MigrationWindow>());
    }

    [Fact]
    public void SwitchingToTheProfileLinkedToThisDeviceRemovesTheLeftOneFromTheServer()
    {
        using var game = new TestGame();
        // A profile linked to this device is created on the server and given a nick before the
        // boot. The boot therefore finds a second profile for the device and offers migration.
        int linked = World.Api(game, "u_add", "{\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}")["uid"].AsInt;
        World.Api(game, "u_edit", "{\"uid\":" + linked + ", \"nick\":\"Ada\"}");
        game.Boot();
        int left = AManager<PersistenceManager>.Instance.UserId;
        Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<MigrationWindow>() != null), "no migration offered");

        // The first Button under loginButtonContainer switches to the linked profile.
        UnityEngine.Object.FindObjectOfType<MigrationWindow>().loginButtonContainer.GetComponentInChildren<Button>().onClick.Invoke();
        TestUi.Started(game);
        Assert.Equal(linked, AManager<PersistenceManager>.Instance.UserId);
        // The profile left behind must be gone from the server, so get_u for it answers with the
        // error no_user.
        Assert.Equal("no_user", World.Api(game, "get_u", "{\"uid\":" + left + "}")["error"].Value);
    }

    [Fact]
    public void TheButtonsTravelToTheStoryLineAndBackKeepingTheManagers()
    {
        using var game = new TestGame();
        game.Boot();
        // Kept so Assert.Same can show the managers survive both scene loads instead of being
        // recreated.
        ResourceManager resources = AManager<ResourceManager>.Instance;

        UnityEngine.Object.FindObjectOfType<ContinueStoryLineBtn>().OnClick();
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.STORY_LINE));
        UnityEngine.Object.FindObjectOfType<LoadVillageScene>().LoadVillage();
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.VILLAGE));
        Assert.Same(resources, AManager<ResourceManager>.Instance);
    }

    [Fact]
    public void EachVillageButtonOpensItsScreenAndEachPanelClosesByItsBackButtonWithoutAnError()
    {
        using var game = new TestGame();
        game.Boot();
        UIManager ui = AManager<UIManager>.Instance;
        // Errors captures every Error and Exception logged across both loops, so any fault while
        // opening or closing fails the fact.
        Assert.Empty(TestUi.Errors(() =>
        {
            // the full-screen panels, and the two that no village button opens
            foreach (Action open in new[] { "HireButton", "ShopButton", "BaracksButton", "MagicButton", "AchievementsButton", "AttackReportsButton",
                "RatingButton", "AdviceButton" }.Select(button => (Action)(() => TestUi.Tap(GameObject.Find(button)))).Append(ui.OpenChangeTeamPanel).Append(ui.OpenInventoryPanel))
            {
                // Each opener is given 0.3 seconds of frames, then closed through the BackBtn
                // found by name. CloseCurrentPanel returning false is taken to mean no panel was
                // left open.
                open();
                game.Run(() => false, 0.3f);
                TestUi.Tap(GameObject.Find("BackBtn"));
                game.Run(() => false, 0.1f);
                Assert.False(ui.CloseCurrentPanel(), "a panel stayed open");
            }
            // the dialogs
            foreach (string button in new[] { "SettingsButton", "GoldBankButton", "GemBankButton", "FoodBankButton" })
            {
                // Dialogs are closed through the shown dialog's close button instead of BackBtn.
                TestUi.Tap(GameObject.Find(button));
                game.Run(() => false, 0.3f);
                TestUi.Shown.closeButton.onClick.Invoke();
                game.Run(() => false, 0.1f);
            }
        }));
    }

    [Fact]
    public void ErrorsAreWrittenToExceptionsTxtOnceAlsoAfterARestart()
    {
        using var game = new TestGame();
        game.Boot();
        string log = Path.Combine(game.DataPath, "exceptions.txt");
        Debug.Log("a plain message");
        Debug.LogException(new InvalidOperationException("first fault"));
        // Counts occurrences by splitting on the message: n occurrences give n + 1 pieces, so one
        // logged fault gives 2 − 1 = 1.
        int once = File.ReadAllText(log).Split("first fault").Length - 1;
        Assert.True(once > 0);

        // After the restart, a new error must appear as many times as the first fault did. A
        // second start must not make each error be written more often.
        GameControl.Instance.RestartGame();
        TestUi.Started(game);
        Debug.LogError("second fault");
        string written = File.ReadAllText(log);
        Assert.Equal(once, written.Split("second fault").Length - 1);
        // Plain Debug.Log messages must not reach the file.
        Assert.DoesNotContain("a plain message", written);
    }

    [Fact]
    public void TheVillagesDebugRowShowsInDebugModeAndItsButtonsRunTheTestNotificationTheTestAdChestAndTheTestBattle()
    {
        using var game = new TestGame();
        game.Boot();
        // Without DEBUG_MODE, the Debug child of the overlay canvas is inactive.
        Assert.False(GameObject.FindGameObjectWithTag("OverlayCanvas").transform.Find("Debug").gameObject.activeSelf);

        // debug mode on, the test teams in the data folder, as start.sh puts them
        foreach (string team in new[] { "EnemyTeam.angoria", "PlayerTeam.angoria" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, team), Path.Combine(game.DataPath, team));
        // Set only around the restart, where it is read, and cleared in finally so other facts
        // start without debug mode.
        Environment.SetEnvironmentVariable("DEBUG_MODE", "1");
        try
        {
            game.Restart();
        }
        finally
        {
            Environment.SetEnvironmentVariable("DEBUG_MODE", null);
        }
        TestUi.Tap(GameObject.Find("SetNotifiButton"));
        // The test notification must sit under key 1 and be due 5 to 15 seconds from now. The
        // cancel button must remove that key.
        Assert.InRange(LocalNotifications.Scheduled[1], DateTime.Now.AddSeconds(5), DateTime.Now.AddSeconds(15));
        TestUi.Tap(GameObject.Find("CancelNotifiButton"));
        Assert.False(LocalNotifications.Scheduled.ContainsKey(1));
        TestUi.Tap(GameObject.Find("TestAdsButton"));
        Assert.NotNull(TestUi.Shown.GetComponentInChildren<ChestInfoPanel>());
        TestUi.Tap(TestUi.Shown.closeButton);

        TestUi.Tap(GameObject.Find("BattleTestButton"));
        Assert.True(game.Run(() => BattleController.Exist && BattleTests.Ready(BattleController.Instance), 10), "the test battle did not start");
        // Soul units are excluded and ids are sorted, so spawn order does not matter when
        // comparing with the teams copied into the data folder.
        Assert.Equal(new[] { "ENEMY_BANDIT_WEAK", "ENEMY_WITCH_WEAK" }, BattleController.Instance.EnemyUnits.Where(u => !u.Soul).Select(u => u.UnitData.id).OrderBy(id => id));
        Assert.Equal(new[] { "ARCHER", "WARRIOR" }, BattleController.Instance.PlayerUnits.Where(u => !u.Soul).Select(u => u.UnitData.id).OrderBy(id => id));
    }
}

/// <summary>The dialog on show and a few waits on the game.</summary>
static class TestUi
{
    /// <summary>The dialog currently shown, or null.</summary>
    public static ModalPanelElements Shown
    {
        // Counts a dialog as shown only when a current modal panel exists, has elements, and their
        // game object is active. A hidden dialog yields null, which the waits on Shown != null
        // depend on.
        get
        {
            ModalPanel panel = ModalPanel.CurrentModalPanel;
            ModalPanelElements elements = panel == null ? null : panel.ModalPanelElements;
            return elements != null && elements.gameObject.activeSelf ? elements : null;
        }
    }

    /// <summary>Sends one request and runs the game until its answer comes.</summary>
    public static JSONNode Ask(TestGame game, Action<OnResponse> send)
    {
        JSONNode answer = null;
        // Only the node is kept and the error is ignored. A null node leaves the wait unsatisfied,
        // so it ends in the failed assertion.
        send((node, error) => answer = node);
        Assert.True(game.Run(() => answer != null), "the server did not answer");
        return answer;
    }

    /// <summary>Saves the profile until the server's copy passes the check.</summary>
    public static void Save(TestGame game, Func<UserData, bool> check)
    {
        // Each pass of the wait forces a save, then fetches the profile with Ask, which runs
        // frames of its own. Saves therefore repeat until the server copy passes. A data64 of 20
        // characters or fewer is not decoded.
        Assert.True(game.Run(() =>
        {
            GameControl.Instance.ForceUpdateUserProfile();
            string data64 = Ask(game, AManager<ServerManager>.Instance.FindUserProfile)["response"]["data64"];
            return data64 != null && data64.Length > 20 && check(UserData.GetUserDataFromBase64(data64));
        }), "the profile was not saved");
    }

    /// <summary>Runs the restarted game until it is back in the village.</summary>
    public static void Started(TestGame game)
    {
        // LOADED alone is not enough: the loaded level must also be the village, within 120
        // seconds.
        Assert.True(game.Run(() => GameControl.Instance.State == GameState.LOADED
            && Application.loadedLevelName == Constants.SceneName.VILLAGE, 120), "the game did not start again");
    }

    /// <summary>A tap on the control's button, then a frame.</summary>
    public static void Tap(Component control)
    {
        // Invokes the Button's listeners directly, not through a pointer event, then steps one
        // frame so reactions that land on the next frame have run.
        control.GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
    }

    /// <inheritdoc cref="Tap(Component)"/>
    public static void Tap(GameObject control)
    {
        // Passes the transform as the Component, so both overloads share one path.
        Tap(control.transform);
    }

    /// <summary>The errors and exceptions the game logs while action runs.</summary>
    public static List<string> Errors(Action action)
    {
        var errors = new List<string>();
        // Keeps only Error and Exception entries; warnings and plain logs are dropped.
        Listening((message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message); }, action);
        return errors;
    }

    public static List<string> OpenedUrls(Action action)
    {
        // Strips the OpenURL prefix from each matching log line.
        return Logged(_ => action()).Where(m => m.StartsWith("OpenURL: ")).Select(m => m.Substring("OpenURL: ".Length)).ToList();
    }

    /// <summary>What the game logs while action runs (action may wait on the list as it fills).</summary>
    public static List<string> Logged(Action<List<string>> action)
    {
        var messages = new List<string>();
        // The same list is passed to action and returned, so action can poll it while messages
        // arrive.
        Listening((message, stack, type) => messages.Add(message), () => action(messages));
        return messages;
    }

    static void Listening(Application.LogCallback log, Action action)
    {
        // The handler is removed in finally, so it stops collecting even when an assertion inside
        // the action throws.
        Application.logMessageReceived += log;
        try
        {
            action();
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
    }
}
