/*
 * Checks the economy: buying in the bank and shop, refusing payments the wallet cannot cover,
 * unpaid store purchases, shortfalls and lives bought with diamonds, sales, video rewards,
 * resource maximums and offline life generation. EconomyUi supplies the player's steps: pressing
 * the dialog's live yes button, saving until a save is answered without error, setting a resource
 * to an exact count and finding content in the current dialog. EconomyTests adds helpers that open
 * the bank, the shop and a sale. Each fact boots a fresh game, fixes the wallet with Hold, acts
 * through the interface and asserts the resulting counts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine content the economy, unit and magic tests open (on top of Host's), and the player's steps.</summary>
static class EconomyUi
{
    public static ModalPanelElements Dialog
    {
        // Has no null check, so it throws when no modal panel is current; it is only read while a
        // dialog is open.
        get { return ModalPanel.CurrentModalPanel.ModalPanelElements; }
    }

    /// <summary>Presses the dialog's live yes button, as the player does.</summary>
    public static void Yes()
    {
        // The yes container can hold several buttons, so the last active one is pressed. The b
        // check drops missing or destroyed components, and Last throws when none is active.
        Button yes = Dialog.YesButtonContainer.Cast<Transform>().Select(t => t.GetComponent<Button>()).Last(b => b && b.gameObject.activeSelf);
        yes.onClick.Invoke();
        EngineHost.Step();
    }

    /// <summary>Saves the profile through the game and waits until the server stand-in has answered.</summary>
    public static void Save(TestGame game)
    {
        // After one forced save, UpdateProfile is sent on frames 0, 15, 30 and so on until an
        // answer arrives without an error, within 30 seconds.
        AManager<GameControl>.Instance.ForceUpdateUserProfile();
        bool saved = false;
        int frame = 0;
        Assert.True(game.Run(() =>
        {
            if (frame++ % 15 == 0)
                AManager<ServerManager>.Instance.UpdateProfile(AManager<GameControl>.Instance.UserData, (answer, error) => saved = error == null);
            return saved;
        }, 30), "the profile was not saved");
    }

    /// <summary>Gives or takes through the wallet so that exactly count is held.</summary>
    public static void Hold(ResourceType type, int count)
    {
        ResourceManager wallet = AManager<ResourceManager>.Instance;
        int held = wallet.GetRes(type).count;
        // Tops up by the difference or pays the surplus. Holding 70 with a count of 50 pays 20;
        // holding 10 with a count of 25 adds 15. When held equals count, a payment of zero is
        // made.
        if (held < count)
            wallet.AddRes(type, count - held);
        else
            wallet.PayRes(new Resource(type, held - count));
    }

    public static T Content<T>() where T : Component
    {
        // Searches only the current dialog's contentGroup.
        return Dialog.contentGroup.GetComponentInChildren<T>();
    }
}

public class EconomyTests
{
    static ResourceManager Wallet
    {
        get { return AManager<ResourceManager>.Instance; }
    }

    static TestGame Start()
    {
        TestGame game = new TestGame();
        game.Boot();
        return game;
    }

    static BankEntryView[] OpenBank(ResourceType type)
    {
        // Steps a frame after opening so the entries are built before they are read from the
        // bank's scroll.
        AManager<UIManager>.Instance.OpenBankWindow(type);
        EngineHost.Step();
        return AManager<UIManager>.Instance.BankPanel.contentScroll.GetComponentsInChildren<BankEntryView>();
    }

    static int Count(ResourceType type)
    {
        return Wallet.GetRes(type).count;
    }

    /// <summary>
    /// A one-item price, in the form the payment dialogs take.
    /// </summary>
    static List<Resource> Price(ResourceType type, int count)
    {
        return new List<Resource> { new Resource(type, count) };
    }

    [Fact]
    public void FoodIsBoughtInTheBankWithDiamonds()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.DIAMOND, 25);
        int food = Wallet.GetRes(ResourceType.FOOD).count;

        TestUi.Tap(OpenBank(ResourceType.FOOD).Single());

        // Holding 25 diamonds, buying the single food entry must leave 15 and add 50 food, so that
        // entry costs 10 diamonds.
        Assert.Equal(15, Wallet.Diamods);
        Assert.Equal(food + 50, Wallet.GetRes(ResourceType.FOOD).count);
        // the reward, closed by its Ok, back to the bank
        TestUi.Tap(EconomyUi.Content<RewardsView>().GetComponentInChildren<Button>());
        // The reward must close within 2 seconds and leave the bank as the dialog content.
        Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<RewardsView>() == null, 2), "the reward stayed open");
        Assert.NotNull(EconomyUi.Content<BankPanel>());
    }

    [Fact]
    public void PayingMoreThanHeldIsRefusedAndTakesNothing()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.DIAMOND, 5);
        int food = Count(ResourceType.FOOD);

        TestUi.Tap(OpenBank(ResourceType.FOOD).Single());
        // Two 3-diamond items total 6 against 5 held. The payment must be refused as a whole, so
        // neither item is taken.
        Assert.False(Wallet.PayRes(new List<Resource> { new Resource(ResourceType.DIAMOND, 3), new Resource(ResourceType.DIAMOND, 3) }));

        Assert.Equal(5, Wallet.Diamods);
        Assert.Equal(food, Count(ResourceType.FOOD));
        // The missing-resources view from the bank tap shows 5. With the food entry costing 10, as
        // the fact above shows, 10 − 5 = 5.
        Assert.Equal("5", EconomyUi.Content<MissingResourcesView>().container.GetComponentInChildren<ResourceView>().count.text);
    }

    [Fact]
    public void RealMoneyPackIsNotCreditedWhileTheStoreAnswersUnpaid()
    {
        using TestGame game = Start();
        int diamonds = Wallet.Diamods;
        // With payments unpaid, two seconds after the tap neither the diamond count nor
        // PurchasedId may change.
        Assert.False(Store.PaymentsSucceed);

        TestUi.Tap(OpenBank(ResourceType.DIAMOND)[0]);
        game.Run(() => false, 2);

        Assert.Equal(diamonds, Wallet.Diamods);
        Assert.True(string.IsNullOrEmpty(AManager<PersistenceManager>.Instance.PurchasedId));
    }

    [Fact]
    public void APreinstalledBuildOpensTheWebShopTheServerNamesInsteadOfTheBank()
    {
        using TestGame game = new TestGame();
        game.Boot();
        // Set after the boot, so it is read when the bank opens. Logging is captured before
        // opening so the OpenURL line is not missed.
        PlayerPrefs.SetInt("preinstalled", 1);
        TestUi.Logged(log =>
        {
            AManager<UIManager>.Instance.OpenBankWindow(ResourceType.DIAMOND);
            Assert.True(game.Run(() => log.Exists(m => m.StartsWith("OpenURL: " + game.Server.Url))), "the web shop did not open");
        });
    }

    static ShopEntryView OpenShop(string entryId)
    {
        AManager<UIManager>.Instance.OpenShopPanel();
        EngineHost.Step();
        // Throws unless exactly one shop view has this id.
        return UnityEngine.Object.FindObjectOfType<ShopEntriesBuilder>().Views.Single(view => view.Data.id == entryId);
    }

    [Fact]
    public void ShopChestIsPaidAndUnpacked()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.DIAMOND, 20);
        List<Resource> added = new List<Resource>();
        Wallet.onResAdded += res => added.Add(res);

        // Holding 20, the COOL chest must leave 5 plus any diamonds it unpacked, so it costs 15.
        // Every onResAdded entry must also appear as one child of the rewards panel.
        TestUi.Tap(OpenShop("COOL").buyButton);

        Assert.NotEmpty(added);
        Assert.Equal(5 + added.Where(res => res.type == ResourceType.DIAMOND).Sum(res => res.count), Wallet.Diamods);
        Assert.Equal(added.Count, EconomyUi.Content<RewardsView>().rewardsPanel.childCount);
        Assert.Equal("CHEST OPENED!", EconomyUi.Dialog.headerText.text);
    }

    [Fact]
    public void FreeDailyChestOpensOnceUntilMidnight()
    {
        using TestGame game = Start();
        ShopEntryView chest = OpenShop("BLACK");
        int unpacked = 0;
        Wallet.onSpheresUpacked += count => unpacked += count;

        // Opening BLACK must unpack exactly one and set a cooldown ending at the next midnight,
        // within a second either way. The open button hides while the process panel shows.
        TestUi.Tap(chest.openButton);

        ActivityData cooldown = AManager<ActivityManager>.Instance.GetActivityData("BLACK");
        Assert.Equal(1, unpacked);
        Assert.InRange((DateTime.Today.AddDays(1) - cooldown.EndTime).TotalSeconds, -1, 1);
        Assert.False(chest.openButton.gameObject.activeSelf);
        Assert.True(chest.processPanel.gameObject.activeSelf);

        // CompleteNow ends the cooldown early; the open button must return within 120 seconds.
        cooldown.CompleteNow();
        Assert.True(game.Run(() => chest.openButton.gameObject.activeSelf, 120));
        Assert.False(AManager<ActivityManager>.Instance.IsEntryInCooldown("BLACK"));
    }

    [Fact]
    public void ShortfallIsBoughtWithDiamonds()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.COIN, 70);
        EconomyUi.Hold(ResourceType.DIAMOND, 50);
        bool paid = false;

        // With 70 of 100 coins, yes buys the 30 missing with diamonds, taking 50 to 20. All 100
        // coins are then paid, leaving 0.
        AManager<UIManager>.Instance.ShowMissingResources(Price(ResourceType.COIN, 100), () => paid = true);
        EconomyUi.Yes();

        Assert.True(paid);
        Assert.Equal(0, Count(ResourceType.COIN));
        Assert.Equal(20, Wallet.Diamods);
    }

    [Fact]
    public void LivesAreRefilledWithDiamonds()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.LIFE, 1);
        EconomyUi.Hold(ResourceType.DIAMOND, 25);
        // One life held and 4 fights today. The first yes opens the purchase showing 2. The second
        // yes pays 20 diamonds (25 to 5), fills lives to MaxLife and resets FightsToday to 0.
        AManager<PersistenceManager>.Instance.FightsToday = 4;
        bool refilled = false;

        AManager<UIManager>.Instance.ShowMissingLife(() => refilled = true);
        EconomyUi.Yes();
        Assert.Equal("2", EconomyUi.Content<BuyLifeModalContent>().lifeCountText.text);
        EconomyUi.Yes();

        Assert.True(refilled);
        Assert.Equal(Wallet.MaxLife, Wallet.Life);
        Assert.Equal(5, Wallet.Diamods);
        Assert.Equal(0, AManager<PersistenceManager>.Instance.FightsToday);
    }

    static SalesView Sale(SalesType type)
    {
        SalesController sales = UnityEngine.Object.FindObjectOfType<SalesController>();
        // Throws unless exactly one sale view of this type exists.
        return sales.container.GetComponentsInChildren<SalesView>().Single(view => view.Data.type == type);
    }

    [Fact]
    public void SaleBundleShowsItsGoodsAndItsPriceBeforeTheDiscount()
    {
        using TestGame game = Start();

        // The bundle window shows the undiscounted $4.27 and the charged $2.99, a banner
        // containing 30, and the goods as x100 and x5 in container order.
        Sale(SalesType.BUNDLE).button.onClick.Invoke();

        SalesWindow window = EconomyUi.Content<SalesWindow>();
        Assert.Equal("$4.27", window.normalPrice.text);
        Assert.Equal("$2.99", window.fakePrice.text);
        Assert.Contains("30", window.bannerView.GetComponentInChildren<Text>().text);
        // each good of the bundle: the diamonds and the spells
        Assert.Equal(new[] { "x100", "x5" }, window.container.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.StartsWith("x")));
    }

    [Fact]
    public void BankBonusSaleRaisesTheGoodsOfItsType()
    {
        using TestGame game = Start();

        // The modifier sale opens the bank, stepped one frame so it is built. The bank shows +25%,
        // and the first entry's bonus reads 625.
        Sale(SalesType.MODIFICATOR).button.onClick.Invoke();
        EngineHost.Step();

        BankPanel bank = AManager<UIManager>.Instance.BankPanel;
        Assert.Equal("+25%!", bank.salesText.text);
        Assert.Equal("625", bank.contentScroll.GetComponentInChildren<BankEntryView>().discountAmount.count.text);
    }

    [Fact]
    public void VideoFinishesAShortTimer()
    {
        using TestGame game = Start();
        // A light spell creation is started. Confirming the video boost must finish it, adding one
        // SPELL_LIGHT within 120 seconds.
        ActivityData magic = AManager<ActivityManager>.Instance.StartCreateMagic("MAGIC_SPELL_LIGHT");

        Assert.True(AManager<UIManager>.Instance.TryShowVideoBoost(magic));
        EconomyUi.Yes();

        Assert.True(game.Run(() => Count(ResourceType.SPELL_LIGHT) == 1, 120));
    }

    [Fact]
    public void VideoPaysTheOneMissingResource()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.COIN, 49);
        bool paid = false;

        // 49 of 50 coins is a one-coin shortfall. The video pays it, then all 50 are paid, leaving
        // 0.
        Assert.True(AManager<UIManager>.Instance.TryShowVideoResource(Price(ResourceType.COIN, 50), () => paid = true));
        EconomyUi.Yes();

        Assert.True(paid);
        Assert.Equal(0, Count(ResourceType.COIN));
    }

    [Fact]
    public void MaximumsKeepTheirMeaningAcrossARestart()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.MEDAL, 20);
        // 20 medals less 15 leaves Rating 5 while MaxMedals stays 20. Food is full at boot, so the
        // HUD shows its max panel; paying one food switches it to the timer.
        Wallet.PayRes(new Resource(ResourceType.MEDAL, 15));
        UIInfoPanel hud = UnityEngine.Object.FindObjectOfType<UIInfoPanel>();
        Assert.True(Wallet.FoodIsMax);
        Assert.True(hud.maxTimePanel.gameObject.activeSelf);

        Wallet.PayRes(new Resource(ResourceType.FOOD, 1));
        Assert.False(Wallet.FoodIsMax);
        Assert.True(hud.timePanel.gameObject.activeSelf);
        EconomyUi.Save(game);
        game.Restart();

        Assert.Equal(new[] { 5, 20 }, new[] { Wallet.Rating, Wallet.MaxMedals });
        // After the save and restart, both medal values hold, and food is 49 of a 50 maximum.
        Assert.Equal(new[] { 49, 50 }, new[] { Count(ResourceType.FOOD), Wallet.GetRes(ResourceType.FOOD).maxCount });
    }

    [Fact]
    public void LivesGeneratedOfflineStopAtTheMaximum()
    {
        using TestGame game = Start();
        EconomyUi.Hold(ResourceType.LIFE, 1);
        // Three days offline with one life. At the restart the generated lives must stop at the
        // maximum of 3.
        AManager<PersistenceManager>.Instance.LastOnline = DateTime.Now.AddDays(-3);
        EconomyUi.Save(game);

        game.Restart();

        Assert.Equal(3, Wallet.MaxLife);
        Assert.Equal(3, Wallet.Life);
    }
}
