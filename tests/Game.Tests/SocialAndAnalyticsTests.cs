/*
 * Checks the friends rating, Facebook invites and medal sharing, the HUD counters and analytics
 * events by booting a TestGame and reading what the game writes to the log. The constructor
 * subscribes to Application.logMessageReceived and Dispose unsubscribes, so each test's list holds
 * only the messages logged while it ran. AsFacebookUser wraps a test body in a Facebook login and
 * logs out and clears the id afterwards, even when the body throws. FriendsTab opens the rating
 * panel and switches it to the friends tab.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialAndAnalyticsTests : IDisposable
{
    // What the game logs during the test (the analytics stand-ins log each hit).
    readonly List<string> log = new List<string>();

    public SocialAndAnalyticsTests()
    {
        Application.logMessageReceived += Logged;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Logged;
    }

    void Logged(string message, string stackTrace, LogType type)
    {
        // Only the message is kept; the stack trace and log type are dropped.
        log.Add(message);
    }

    /// <summary>Runs act with the player logged in to Facebook as fbId (the stand-in's user), logged out after.</summary>
    static void AsFacebookUser(string fbId, Action act)
    {
        try
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
            // The id goes into the environment first, because the login reads it from there.
            AManager<SocialManager>.Instance.FBManager.Login();
            act();
        }
        finally
        {
            FB.Logout();
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
        }
    }

    /// <summary>Opens the rating and taps its friends' tab.</summary>
    static RatingFriendsBuilder FriendsTab()
    {
        AManager<UIManager>.Instance.OpenRatingPanel();
        Transform rating = UnityEngine.Object.FindObjectOfType<RatingEntriesBuilder>().transform.parent;
        // The tab is found by its child name under the rating's parent, and setting isOn is what
        // switches to it.
        rating.Find("FriendsTab").GetComponent<Toggle>().isOn = true;
        return rating.GetComponentInChildren<RatingFriendsBuilder>();
    }

    [Fact]
    public void TheFriendsRatingListsFacebookFriendsWithTheirMedals()
    {
        using TestGame game = new TestGame();
        game.Boot();
        // the friends log in to Facebook in another order than their medals'
        foreach ((string fbId, int medals) in new[] { ("fb-friend", 42), ("fb-best", 90) })
        {
            // Each friend is registered on the server with its Facebook id as device id, and then
            // gets a nick, a medal count as rating and the same id as soc_id.
            int uid = World.Api(game, "u_add", "{\"device_id\":\"" + fbId + "\"}")["uid"].AsInt;
            World.Api(game, "u_edit", "{\"uid\":" + uid + ", \"nick\":\"Friend\", \"rating\":" + medals + ", \"soc_id\":\"" + fbId + "\"}");
            Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
            FB.Login("user_friends", null);
            FB.Logout();
        }

        AsFacebookUser("fb-me", () =>
        {
            RatingFriendsBuilder tab = FriendsTab();
            Assert.True(game.Run(() => tab.container.GetComponentInChildren<FBUnitView>() != null), "no friend listed");
            // The expected order is by medals, 90 before 42, the reverse of the order the friends
            // logged in.
            Assert.Equal(new[] { "1. FB user fb-best 90", "2. FB user fb-friend 42" }, tab.container.GetComponentsInChildren<FBUnitView>()
                .Select(v => v.positionText.text + " " + v.nameText.text + " " + v.ratingText.text));
        });
    }

    [Fact]
    public void WithoutFriendsTheFriendsRatingOffersTheFacebookInvite()
    {
        using TestGame game = new TestGame();
        game.Boot();

        AsFacebookUser("fb-alone", () =>
        {
            RatingFriendsBuilder tab = FriendsTab();
            // With no friends the no-friends panel must show, not the not-logged-in one.
            Assert.True(game.Run(() => tab.noFriendsPanel.activeSelf), "no invite offered");
            Assert.False(tab.notLoggedInPanel.activeSelf);
            tab.fbButtonFromNoFriendsPanel.GetComponent<Button>().onClick.Invoke();
            Assert.True(game.Run(() => log.Contains("[FBManager] InviteFriends SUCCESSFULL")), "no invite sent");
        });
    }

    [Fact]
    public void SharingAMedalAsksForThePublishPermissionThenPostsItToTheFeedAndReportsBack()
    {
        using TestGame game = new TestGame();
        game.Boot();
        // The server stand-in writes each request it answers to the console: the medal's object is asked for once.
        TextWriter console = Console.Out;
        var served = new StringWriter();
        // Synchronized wraps the writer so every write goes through one lock.
        Console.SetOut(TextWriter.Synchronized(served));
        try
        {
            AsFacebookUser("fb-share", () =>
            {
                bool posted = false;
                AManager<SocialManager>.Instance.FBPostMedalReceived("Hero", 1, "medal", true, () => posted = true);
                Assert.True(game.Run(() => posted, 60), "the medal was not posted");
                // One more second passes after posting, so a repeated request would still reach
                // the captured output.
                game.Run(() => false, 1);
            });
        }
        finally
        {
            Console.SetOut(console);
        }
        // Exactly one get_fb_og_object request must have been answered.
        Assert.Single(served.ToString().Split('\n'), line => line.Trim() == "[server] get_fb_og_object");
    }

    [Fact]
    public void TheHudFollowsThePlayersCoinsAndDiamonds()
    {
        using TestGame game = new TestGame();
        game.Boot();
        ResourceManager wallet = AManager<ResourceManager>.Instance;
        UIInfoPanel hud = UnityEngine.Object.FindObjectOfType<UIInfoPanel>();
        Assert.Equal(wallet.GetRes(ResourceType.COIN).count.ToString(), hud.goldView.count.text);
        // hidden and shown again, it still follows
        hud.gameObject.SetActive(false);
        hud.gameObject.SetActive(true);

        // Seven coins are added and one diamond is paid after the HUD was reactivated, and both
        // counters must show the new totals.
        wallet.AddRes(ResourceType.COIN, 7);
        wallet.PayRes(new Resource(ResourceType.DIAMOND, 1));
        Assert.Equal(wallet.GetRes(ResourceType.COIN).count.ToString(), hud.goldView.count.text);
        Assert.Equal(wallet.Diamods.ToString(), hud.diamondView.count.text);
    }

    [Fact]
    public void ACompletedQuestIsLoggedToAnalytics()
    {
        using TestGame game = World.Start();
        World.Complete(game, QuestID.METIS_DISTRICT_01_QUEST_01_01);
        Assert.Contains(log, m => m.StartsWith("Analytics.CustomEvent quests {") && m.Contains("quest_"));
    }

    [Fact]
    public void EachDayOfTheProfilesLifeIsLoggedOnce()
    {
        using TestGame game = new TestGame();
        game.Boot();
        // Registration is set three days and one hour back, stored as text from DateTime.ToString.
        AManager<PersistenceManager>.Instance.RegistrationDate = DateTime.Now.AddDays(-3).AddHours(-1).ToString();

        game.Restart();
        game.Restart();
        // Splitting on braces takes the text between the first pair, so "Analytics.CustomEvent
        // lifetime {day=2}" gives "day=2", and the boot plus two restarts must log days 1 to 3
        // once each.
        Assert.Equal(new[] { "day=1", "day=2", "day=3" },
            log.Where(m => m.StartsWith("Analytics.CustomEvent lifetime")).Select(m => m.Split('{', '}')[1]));
    }
}
