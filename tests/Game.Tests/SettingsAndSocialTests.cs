/*
 * Drives the booted game through its UI and checks settings and social features end to end: locale
 * texts, switching language, audio choices kept across a restart, feedback checks and send limits,
 * app rating, Facebook login and like rewards, the offer of a profile held under the same Facebook
 * id, Play Games sign-in and name entry. Each test builds its own TestGame and boots it. It then
 * presses buttons by invoking their onClick handlers and reads the results from the
 * AManager<T>.Instance singletons. Dialogs are reached through TestUi.Shown, and game.Run advances
 * game time until a condition holds or its time limit passes.
 */
using Assets.Scripts.UI.General;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsAndSocialTests
{
    const string General = Constants.Paths.UI_GENERAL_PREF_PATH;
    const string Facebook = Constants.Paths.UI_FACEBOOK_PATH;

    /// <summary>
    /// Runs show, then takes the first T under the dialog TestUi.Shown reports and returns its
    /// GameObject, so callers fetch the component again with GetComponent.
    /// </summary>
    static GameObject Open<T>(Action show) where T : Component
    {
        show();
        return TestUi.Shown.GetComponentInChildren<T>().gameObject;
    }

    [Fact]
    public void TextsComeFromTheDownloadedLocalesWithThePlayersName()
    {
        using var game = new TestGame();
        game.Boot();
        LocaleManager locale = AManager<LocaleManager>.Instance;
        Assert.Equal("Settings", locale.Text(Txt.STR_WIN_SETTINGS_HEADER));
        Assert.Equal("Something went wrong. Please try again.", locale.TechText(Tech_Txt.SOMETHING_WENT_WRONG));
        // The name is set before StoryText is called, since the expected story text must already
        // carry it.
        GameControl.Instance.UserData.userName = "Mira";
        Assert.StartsWith("Welcome to Metis, Mira!|", locale.StoryText(StoryTxt.STR_DIALOG_METIS_POINT_01));
    }

    [Fact]
    public void ChoosingRussianRestartsTheGameInRussian()
    {
        using var game = new TestGame();
        game.Boot();

        ChooseLanguagePanel panel = Open<ChooseLanguagePanel>(AManager<UIManager>.Instance.ShowChooseLanguage).GetComponent<ChooseLanguagePanel>();
        // The button is picked by its visible label, so the test does not depend on the order of
        // the language buttons.
        panel.container.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == "Русский").onClick.Invoke();
        // The choice brings up a dialog, and its no button is pressed before TestUi.Started waits
        // on the game, after which the settings header must read in Russian.
        TestUi.Shown.noButton.onClick.Invoke();
        TestUi.Started(game);
        Assert.Equal("Настройки", AManager<LocaleManager>.Instance.Text(Txt.STR_WIN_SETTINGS_HEADER));
    }

    [Fact]
    public void MusicAndSoundSwitchedOffStayOffAfterARestart()
    {
        using var game = new TestGame();
        game.Boot();

        SettingsView view = Open<SettingsView>(AManager<UIManager>.Instance.ShowSettings).GetComponent<SettingsView>();
        // The condition never holds, so this just lets 0.1 game seconds pass before the toggle is
        // read.
        game.Run(() => false, 0.1f);
        Assert.True(view.musicToggle.isOn);
        // hidden and shown again, its toggles still work
        view.gameObject.SetActive(false);
        view.gameObject.SetActive(true);
        // Both toggles are set after the view was reactivated, and the checks after Restart
        // require both choices to outlive a restart.
        view.musicToggle.isOn = false;
        view.soundToggle.isOn = false;
        Assert.False(AManager<AudioSystem>.Instance.GetComponent<AudioSource>().isPlaying);

        game.Restart();
        Assert.False(AManager<AudioSystem>.Instance.BGMusicOnOff);
        Assert.False(AManager<AudioSystem>.Instance.SFXOnOff);
        Assert.False(AManager<AudioSystem>.Instance.GetComponent<AudioSource>().isPlaying);
    }

    /// <summary>
    /// Fills all three fields and submits, and returns the view so a caller can read its error list
    /// when the submission is refused and the dialog stays up.
    /// </summary>
    static FeedbackView OpenFeedback(string theme, string message, string email)
    {
        FeedbackView view = Open<FeedbackView>(AManager<UIManager>.Instance.ShowFeedback).GetComponent<FeedbackView>();
        view.themeInput.text = theme;
        view.messageInput.text = message;
        view.emailInput.text = email;
        view.submitButton.onClick.Invoke();
        return view;
    }

    /// <summary>
    /// Gathers every Text under the errors container in hierarchy order, so the assertions check
    /// both the messages and their order.
    /// </summary>
    static string[] Errors(FeedbackView view) => view.errorsContainer.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    [Fact]
    public void FeedbackIsSentAndAnotherOneTooSoonIsRefused()
    {
        using var game = new TestGame();
        game.Boot();

        // The message holds quotes, a line break and a backslash, and the dialog must still close,
        // so such characters must not stop the sending.
        OpenFeedback("The gate", "The \"village gate\" does not open.\nC:\\gate", "mira@example.com");
        Assert.True(game.Run(() => TestUi.Shown == null), "the dialog stayed open");
        // The send time must fall within the last minute, which is the time the second attempt is
        // measured against.
        Assert.InRange(AManager<PersistenceManager>.Instance.LastFeedbackSending, DateTime.Now.AddMinutes(-1), DateTime.Now);
        game.Run(() => false, 0.1f);

        FeedbackView again = OpenFeedback("The gate", "It still does not open.", "mira@example.com");
        // The expected refusal is the locale template formatted with RANGE_TO_SEND_FEEDBACK, the
        // same text the view must show.
        string tooSoon = string.Format(AManager<LocaleManager>.Instance.Text(Txt.STR_FEEDBACK_ERROR_SEND), Constants.Server.RANGE_TO_SEND_FEEDBACK);
        Assert.Equal(new[] { tooSoon }, Errors(again));
        // Run returns false when 2 game seconds pass without the dialog closing, so this asserts
        // the refused feedback leaves it open.
        Assert.False(game.Run(() => TestUi.Shown == null, 2));
    }

    [Fact]
    public void FeedbackWithAShortSubjectAndABadEmailListsBothErrorsAndIsNotSent()
    {
        using var game = new TestGame();
        game.Boot();

        // "ab" has two characters, below the three-character lower bound in the theme error, and
        // the email has no at sign.
        FeedbackView view = OpenFeedback("ab", "The village gate does not open.", "mira.example.com");
        LocaleManager locale = AManager<LocaleManager>.Instance;
        // Both errors must be listed, the theme error first and formatted with the bounds 3 and
        // 50, then the email error.
        Assert.Equal(new[] { string.Format(locale.Text(Txt.STR_FEEDBACK_ERROR_THEME), 3, 50), locale.Text(Txt.STR_FEEDBACK_ERROR_EMAIL) }, Errors(view));
        Assert.False(game.Run(() => TestUi.Shown == null, 2));
    }

    [Fact]
    public void OnlyFourOrFiveStarsRateTheAppInTheStore()
    {
        using var game = new TestGame();
        game.Boot();
        PersistenceManager persistence = AManager<PersistenceManager>.Instance;

        RateAppView view = Open<RateAppView>(AManager<UIManager>.Instance.ShowRateApp).GetComponent<RateAppView>();
        // The indices start at zero, so buttons[2] is three stars, and the rate press must open no
        // URL and leave the rated flag false.
        view.buttons[2].onClick.Invoke();
        Assert.Empty(TestUi.OpenedUrls(view.rateButton.onClick.Invoke));
        Assert.False(persistence.GetIsAppRatedInStore());

        view = Open<RateAppView>(AManager<UIManager>.Instance.ShowRateApp).GetComponent<RateAppView>();
        // buttons[3] is four stars, and the rate press must open exactly one store URL and set the
        // rated flag.
        view.buttons[3].onClick.Invoke();
        Assert.Contains("market://details?id=", Assert.Single(TestUi.OpenedUrls(view.rateButton.onClick.Invoke)));
        Assert.True(persistence.GetIsAppRatedInStore());
    }

    /// <summary>
    /// Presses the last button in the shown dialog's yes-button container.
    /// </summary>
    static void PressDialogButton() => TestUi.Shown.YesButtonContainer.GetComponentsInChildren<Button>().Last().onClick.Invoke();

    /// <summary>The Facebook stand-in logs in the user the setting names; the test logs out and clears it after.</summary>
    static void FacebookUser(string id)
    {
        // Any current session ends before the id changes, and passing null removes the variable.
        FB.Logout();
        Environment.SetEnvironmentVariable("FB_USER_ID", id);
    }

    [Fact]
    public void TheFirstLoginStickerAndThenTheLikeStickerPayDiamondsOnceAndTheSessionComesBackAtTheNextStart()
    {
        using var game = new TestGame();
        // The id is set before Boot so it is already in place while the game starts.
        FacebookUser("fb-42");
        try
        {
            game.Boot();
            ResourceManager resources = AManager<ResourceManager>.Instance;
            int diamonds = resources.Diamods;
            // includeInactive is true because the like sticker stays hidden until the first login,
            // so a plain search would miss it.
            FBLikeStickerView like = GameObject.FindGameObjectWithTag(Constants.Tags.OVERLAY_CANVAS).GetComponentInChildren<FBLikeStickerView>(true);
            Assert.False(like.gameObject.activeSelf);

            UnityEngine.Object.FindObjectOfType<FBFirstLoginStickerView>().button.onClick.Invoke();
            PressDialogButton();
            Assert.Null(UnityEngine.Object.FindObjectOfType<FBFirstLoginStickerView>());
            // The first-login reward is paid once the dialog button is pressed, and the sticker is
            // destroyed and the Facebook id stored.
            Assert.Equal(diamonds + SocialManager.NUM_DIAMONDS_FIRST_LOGIN, resources.Diamods);
            Assert.Equal("fb-42", AManager<PersistenceManager>.Instance.SocialFBUserID);
            Assert.True(like.gameObject.activeSelf);

            // The like sticker still waits at the next start, and its tap asks once.
            game.Restart();
            // Restart clears every AManager singleton, so the references held before it are stale
            // and are fetched again.
            resources = AManager<ResourceManager>.Instance;
            diamonds = resources.Diamods;
            like = UnityEngine.Object.FindObjectOfType<FBLikeStickerView>();
            like.button.onClick.Invoke();
            // Exactly one URL must be opened by the dialog button, and the reward must be paid
            // with no dialog left shown.
            Assert.Single(TestUi.OpenedUrls(PressDialogButton));
            Assert.Null(TestUi.Shown);
            Assert.Equal(diamonds + SocialManager.NUM_DIAMONDS_FB_LIKE, resources.Diamods);
            Assert.True(AManager<PersistenceManager>.Instance.GetIsGaveDiamondsForFBLike());

            game.Restart();
            SocialManager social = AManager<SocialManager>.Instance;
            // After another restart the session is restored without a login call.
            Assert.True(social.FBIsLoggedIn());
            social.FBLogout();
            diamonds = AManager<ResourceManager>.Instance.Diamods;
            FBLoginResult? result = null;
            // result is asserted right after the call, so the login callback must run before
            // FBLogin returns.
            social.FBLogin(r => result = r);
            Assert.Equal(FBLoginResult.SUCCESS, result);
            // Logging in again must not pay the first-login diamonds a second time.
            Assert.Equal(diamonds, AManager<ResourceManager>.Instance.Diamods);

            // Logged out again, the training dialog's Facebook button logs in, the first-login sticker long hidden.
            social.FBLogout();
            AManager<PersistenceManager>.Instance.SocialFBUserID = null;
            // A training-done dialog for a new WARRIOR unit carries the Facebook button pressed on
            // the next line.
            AManager<UIManager>.Instance.ShowTrainingDone(UnitData.CreateNewUnitData(AManager<UnitManager>.Instance.GetUnitTypeDataById("WARRIOR")));
            TestUi.Shown.GetComponentInChildren<BorderlessPanel>().buttonContainer.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Equal("fb-42", AManager<PersistenceManager>.Instance.SocialFBUserID);
        }
        finally
        {
            // Runs even when an assertion fails, so later tests start without a Facebook user id.
            FacebookUser(null);
        }
    }

    [Fact]
    public void LoggingInWithAFacebookIdAnotherProfileHoldsOffersThatProfile()
    {
        using var game = new TestGame();
        FacebookUser("fb-7");
        try
        {
            game.Boot();
            int first = AManager<PersistenceManager>.Instance.UserId;
            GameControl.Instance.UserData.userName = "Ada";
            AManager<SocialManager>.Instance.FBManager.Login();
            // Waits until the server holds this profile saved with socID fb-7, so the second
            // device can find it.
            TestUi.Save(game, saved => saved.socID == "fb-7");

            // The same Facebook user on another device.
            FB.Logout();
            PlayerPrefs.DeleteAll();
            File.Delete(Path.Combine(game.DataPath, "device_id.txt"));
            game.Restart();
            // With PlayerPrefs and the device id file gone, the restart must register a new user
            // id.
            Assert.NotEqual(first, AManager<PersistenceManager>.Instance.UserId);

            AManager<SocialManager>.Instance.FBManager.Login();
            Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<MigrationWindow>() != null));
            // The migration window must name the first profile, whose user name was set to Ada
            // before the login.
            Assert.Equal("Ada", UnityEngine.Object.FindObjectOfType<MigrationWindow>().userNameMigrationSystem.text);
        }
        finally
        {
            FacebookUser(null);
        }
    }

    [Fact]
    public void TheGoogleButtonSignsInThePlayGamesUserWhoseIdReachesTheServerAndSignsOut()
    {
        using var game = new TestGame();
        // The Play Games user id is set before Boot, and the finally block clears it and signs
        // out.
        Environment.SetEnvironmentVariable("PLAY_GAMES_USER_ID", "gp-3");
        try
        {
            game.Boot();
            GooglePlusButton button = UnityEngine.Object.FindObjectOfType<GooglePlusButton>();
            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(Social.localUser.authenticated);
            // After sign-in the button's label switches to the logout text.
            Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_FB_LOGOUT), button.GetComponentInChildren<Text>().text);
            GameControl.Instance.ForceUpdateUserProfile();
            string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
            // The update is polled, fetching the profile by uid through get_u until platform_id
            // reads gp-3 or the time limit passes.
            Assert.True(game.Run(() => World.Api(game, "get_u", me)["platform_id"].Value == "gp-3"), "the platform id did not reach the server");

            button.GetComponent<Button>().onClick.Invoke();
            Assert.False(Social.localUser.authenticated);
            // After sign-out the stored Play Games id falls back to FAKE and the label goes back
            // to the login text.
            Assert.Equal("FAKE", AManager<PersistenceManager>.Instance.PlatformGameCenterID);
            Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_FB_LOGIN), button.GetComponentInChildren<Text>().text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PLAY_GAMES_USER_ID", null);
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    [Fact]
    public void ANameOutsideThreeToTenCharactersCannotBeConfirmed()
    {
        using var game = new TestGame();
        game.Boot();

        bool named = false;
        AManager<UIManager>.Instance.ShowEnterName(() => named = true);
        UserWelcomeView view = AManager<UIManager>.Instance.UserWelcomeView;
        Assert.False(view.okayButton.interactable);
        // "Abcdefghijk" has eleven characters, and "  ab  " trims to two, so both are out of
        // range.
        foreach (string name in new[] { "Abcdefghijk", "  ab  " })
        {
            view.nameInput.text = name;
            Assert.False(view.okayButton.interactable);
        }

        // " Mira " is accepted and stored trimmed, so the length check and the saved name both
        // work on the trimmed text.
        view.nameInput.text = " Mira ";
        Assert.True(view.okayButton.interactable);
        view.okayButton.onClick.Invoke();
        Assert.True(named);
        Assert.Equal("Mira", GameControl.Instance.UserData.userName);
    }
}
