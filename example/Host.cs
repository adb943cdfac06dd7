// The engine's part of the start: what the first scene holds and the prefabs the game loads. Scenes and prefabs
// are engine content that is not written; this builds the plain objects the game's code looks up in them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.UI.General;
using Assets.Scripts.UI.Pvp;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Static builder for engine content that is not written. Each Build or Prefab call makes a
/// GameObject with a RectTransform and registers it under a Resources path, or leaves it in the
/// scene when the path is null. It then adds the requested components and fills their empty public
/// fields, so the game's lookups and inspector references find objects.
/// </summary>
public static class Host
{
    /// <summary>
    /// General resolves to "Prefabs/UI/General/", so General + "Tooltip" is
    /// "Prefabs/UI/General/Tooltip".
    /// </summary>
    const string UI = "Prefabs/UI/", General = UI + "General/";
    /// <summary>
    /// Counter shared by Prefab and Part that makes each generated path distinct, e.g.
    /// "Host/Button7" when six generated prefabs came before it; it only grows, so no two generated
    /// paths collide.
    /// </summary>
    static int unnamed;

    /// <summary>Registers the prefabs that the start and its scenes load, creates the first scene's objects; GameControl then boots the game.</summary>
    public static void Start()
    {
        // The prefabs are registered before any scene object is built, because scene scripts woken
        // by SceneObjects.Create may load them.
        Dialogs();
        Battle();
        Economy();
        Units();
        Social();
        World();
        // The Scenes object carries SceneObjects, whose Awake runs when Build activates it and
        // keeps it across loads, so its OnLevelWasLoaded rebuilds each later scene.
        Build("Scenes", null, typeof(SceneObjects));
        // The level that is already loaded gets its objects here; levels loaded afterwards are
        // handled by the SceneObjects instance built just above.
        SceneObjects.Create(Application.loadedLevelName);
        // The inspector's debug switch, set before the game control wakes.
        GameObject control = Build("GameControl", null);
        // Build returned the object active. Deactivating it first keeps AddComponent from running
        // GameControl's Awake at once, and reactivating wakes it with DebugMode already assigned.
        control.SetActive(false);
        // Only the exact value "1" turns debug on; an unset variable, "true" or "0" leave it off.
        control.AddComponent<GameControl>().DebugMode = Environment.GetEnvironmentVariable("DEBUG_MODE") == "1";
        control.SetActive(true);
    }

    /// <summary>The modal panel, its contents and the general panels.</summary>
    static void Dialogs()
    {
        Prefab<GoogleAnalyticsV3>("Prefabs/GoogleAnalytics/GAv3");
        // Fill gave the modal panel's fields flat children. The lines below move them into the
        // nested layout the panel uses, and each Place call reuses or makes the intermediate
        // steps.
        ModalPanelElements modal = Prefab<ModalPanelElements>(General + "GeneralModalPanel");
        // ModalCover and ContentGroup are made as empty children, and the contentGroup object
        // moves under them, renamed Content.
        Place(modal.gameObject, "ModalCover/ContentGroup/Content", modal.contentGroup);
        // contentGroup.parent is the ContentGroup step made just above, so the button panel lands
        // at ModalCover/ContentGroup/Background/ButtonPanel; this line must follow the previous
        // one.
        Place(modal.contentGroup.parent.gameObject, "Background/ButtonPanel", modal.buttonsPanel);
        // Place returns the yes container's object, which becomes the yes button's parent; the no
        // and cancel containers stay where Fill put them.
        modal.yesButton.transform.SetParent(Place(modal.buttonsPanel.gameObject, "YesButtonContainer", modal.YesButtonContainer).transform, false);
        modal.noButton.transform.SetParent(modal.NoButtonContainer, false);
        modal.cancelButton.transform.SetParent(modal.CancelButtonContainer, false);
        // Each label is the Text child that Add creates under every Button it builds, so these
        // lookups find that child.
        modal.YesButtonText = modal.yesButton.GetComponentInChildren<Text>();
        modal.NoButtonText = modal.noButton.GetComponentInChildren<Text>();
        modal.CancelButtonText = modal.cancelButton.GetComponentInChildren<Text>();
        modal.banners[0].name = "Gift";
        modal.headerText.transform.SetParent(modal.headerPanel, false);
        // The header panel, the custom header panel and the close button all move under header,
        // keeping their local layout because worldPositionStays is false.
        foreach (Transform part in new[] { modal.headerPanel, modal.customHeaderPanel, modal.closeButton.transform })
            part.SetParent(modal.header, false);
        Prefab<Text>(General + "MessagePanel");
        Prefab<Text>(General + "ErrorText");
        Prefab<TechWorksView>(General + "TechWorkContent");
        Prefab<MigrationWindow>(General + "MigrationDialogPanel");
        // Child returns the new child, so nested calls build the path
        // BackgroundSubMenu/PanelBackground/ContentWrapper inside the prefab.
        Child(Child(Build("BackgroundSubMenu", General + "BackgroundSubMenu"), "PanelBackground"), "ContentWrapper");
        Prefab<UIInfoPanel>(General + "MainInfoPanelTransparent");
        Prefab<RectTransform>(General + "SpendDiamondsContent");
        Prefab<Tooltip>(General + "Tooltip");
        // Prefab<Button>() with no path registers a generated prefab, "Host/Button" plus the
        // counter, that is reached only through viewPrefab.
        Prefab<ChooseLanguagePanel>(General + "ChooseLanguagePanel").viewPrefab = Prefab<Button>().gameObject;
        Dropbox feedbackType = Prefab<FeedbackView>(General + "FeedbackPanel").feedBackType;
        // The overlay is its own prefab at Host/DropBoxOverlay; the assignment inside the call
        // lets the same expression also add its ScrollPanel child.
        Child(feedbackType.dropBoxOverlayPrefab = Build("DropBoxOverlay", "Host/DropBoxOverlay"), "ScrollPanel");
        feedbackType.dropBoxOverlayPrefab.AddComponent<Button>();
        // Set inactive after its Button is added, so copies instantiated from it start hidden.
        feedbackType.dropBoxOverlayPrefab.SetActive(false);
        // The item prefab carries a Text and a Button, and Add also gives the Button its own Image
        // and a Text child.
        feedbackType.itemPrefab = Prefab<Text>(null, typeof(Button)).gameObject;
        SettingsView settings = Prefab<SettingsView>(General + "SettingsPanel");
        // Because ToggleActivator is a game class, Add's Fill gives its empty fields child
        // objects, while the Toggle itself is left as added.
        settings.musicToggle = Child(settings.gameObject, "Music", typeof(Toggle), typeof(ToggleActivator)).GetComponent<Toggle>();
        settings.soundToggle = Child(settings.gameObject, "Sound", typeof(Toggle), typeof(ToggleActivator)).GetComponent<Toggle>();
        GameObject facebook = Child(settings.gameObject, "FacebookSettings");
        FacebookButton facebookButton = Child(facebook, "Button", typeof(Button), typeof(FacebookButton)).GetComponent<FacebookButton>();
        // Click stores a persistent call, so each instance of the settings prefab calls its own
        // copy of the button's handler.
        Click(facebookButton, facebookButton.OnClick);
        // DiamondCount's parent is ButtonReward, so this hides the reward button together with its
        // count.
        Child(Child(facebook, "ButtonReward", typeof(Button)), "DiamondCount", typeof(Text)).transform.parent.gameObject.SetActive(false);
        Prefab<RateAppView>(UI + "RateApp/RateAppContent");
        Child(Build("StepDebug", UI + "Tutorial/StepDebug"), "Text", typeof(Text));
        Prefab<TutorialDialogView>(UI + "Tutorial/DialogPanel");
        Prefab<HintRayCastBlocker>(UI + "Tutorial/HintPanel");
        Prefab<UserWelcomeView>(UI + "User/WelcomeContentPanel");
        Prefab<UserShortInfoView>(UI + "User/PlayerShortView");
        PlayerTeamView team = Prefab<PlayerTeamView>(UI + "User/TeamInfoContentPanel");
        // Both fields refer to one generated prefab object.
        team.upUnitPrefab = team.downUnitPrefab = Prefab<UnitShortView>().gameObject;
    }

    /// <summary>
    /// Registers the board's block and cell prefabs, the unit and spell panels, the reward view,
    /// five effect prefabs and the help panel.
    /// </summary>
    static void Battle()
    {
        Prefab<Block>("Prefabs/Battle/BlockPrefab", typeof(Image));
        Prefab<Image>("Prefabs/Battle/CellBGPrefab");
        Prefab<BattleUnitsPanel>(UI + "Battle/PlayerUnitPanel");
        Prefab<BattleUnitsPanel>(UI + "Battle/EnemyUnitPanel");
        Prefab<UnitBattleView>(UI + "Battle/UnitBattleView", typeof(Button));
        Prefab<SpellPanel>(UI + "Battle/SpellPanel");
        Prefab<SpellButtonView>(UI + "Battle/SpellButtonPrefab", typeof(Button));
        Prefab<BattleRewardView>(UI + "Battle/BattleRewardViewPrefab", typeof(BorderlessPanel));
        // Each effect becomes a prefab at Prefabs/Battle/VFX/<name> holding a Label child with a
        // Text, e.g. "Prefabs/Battle/VFX/SoulVFXPrefab".
        foreach (string vfx in new[] { "BlowVFXPrefab", "SpellVFXPrefab", "SoulVFXPrefab", "DamageIndicationVFX", "ManaCounterVFX" })
            Child(Build(vfx, "Prefabs/Battle/VFX/" + vfx), "Label", typeof(Text));
        BattleHelpBuilder help = Prefab<BattleHelpBuilder>(UI + "Battle/BattleHelp");
        help.viewPrefab = Prefab<BattleHelpTextView>().gameObject;
        // The Icon child is added after Build has already activated and filled the view prefab.
        Child(help.viewPrefab, "Icon", typeof(Image));
    }

    /// <summary>The bank, the shop, sales, lives, ads and the resource dialogs.</summary>
    static void Economy()
    {
        BankPanel bank = Prefab<BankPanel>(UI + "Bank/BankPanel");
        (bank.foodBankSprites, bank.goldBankSprites, bank.gemBankSprites) = (Art("bank_food_1"), Art("bank_coins_1", "bank_coins_2"), Art("bank_diamonds_1", "bank_diamonds_2"));
        // Enum.GetNames orders the names by the enum's values, so the sprite at an index matches
        // the member with that position.
        bank.bankStickersSprites = Art(Enum.GetNames(typeof(BankSticker)));
        BankEntryView bankEntry = Prefab<BankEntryView>(UI + "Bank/BankEntry", typeof(Button));
        Click(bankEntry, bankEntry.OnClick);
        // Its Ok first: ShowBankReward takes the first button in it.
        Child(Prefab<RewardsView>(UI + "Bank/BuyResFromBankInfo").gameObject, "Ok", typeof(Button)).transform.SetAsFirstSibling();
        Prefab<RewardsView>(UI + "Rewards/ShopEntryRewards");
        Prefab<ResourceView>(UI + "Rewards/ResourceContainer");
        Prefab<ResourceView>(UI + "Resources/ResourceContainerInfo");
        foreach (string missing in new[] { "Resources/MissingResources", "Magic/MissingMagicResources" })
            Prefab<MissingResourcesView>(UI + missing).spendingButtonPrefab = Prefab<SpendingResourcesView>(null, typeof(Button)).gameObject;
        Prefab<SpendingResourcesView>(UI + "Resources/SpendingResourceButton", typeof(Button));
        Prefab<MissingLifeContent>(UI + "Life/MissingLifeContent");
        Prefab<BuyLifeModalContent>(UI + "Life/BuyLifesModalContent");

        // Built without a path, so the entry is registered as "Host/ShopEntryView" plus the
        // counter and used only through shopEntryPrefab.
        ShopEntryView shopEntry = Prefab<ShopEntryView>();
        // The Button is added to the moved object because Click looks up a Button on the part's
        // object; without it the wiring two lines below would find none.
        Place(shopEntry.gameObject, "NameContainer/PriceContainer/BuyButton", shopEntry.buyButton).AddComponent<Button>();
        Place(shopEntry.gameObject, "NameContainer/PriceContainer/OpenButton", shopEntry.openButton).AddComponent<Button>();
        Click(shopEntry.buyButton, shopEntry.buyButton.Buy);
        Click(shopEntry.openButton, shopEntry.openButton.Buy);
        ShopEntriesBuilder shop = Prefab<ShopEntriesBuilder>(UI + "Shop/ShopPanelExt");
        shop.shopEntryPrefab = shopEntry.gameObject;
        BackButton(shop.gameObject);

        Child(Prefab<SalesWindow>(UI + "Sales/SalesModalContent").bannerView.gameObject, "Text", typeof(Text));
        Prefab<VideoBoostPanel>(UI + "Ads/VideoBoostContent");
        Child(Prefab<Image>(UI + "Ads/VideoResourceContent").gameObject, "ResourceImage", typeof(Image));
        Prefab<Image>(UI + "Ads/VideoLifeContent");
        Prefab<Image>(UI + "Ads/VideoButton", typeof(Button));
        Prefab<ChestInfoPanel>(UI + "Ads/ChestInfoContent");
    }

    /// <summary>The tavern, the barracks, the unit dialogs and the magic workshop.</summary>
    static void Units()
    {
        // Registered as a generated prefab; the tavern refers to it only through its view list.
        UnitView hireEntry = Prefab<UnitView>(null, typeof(Button));
        // The reference is set before Add runs, so Fill sees unitView as already set and makes no
        // child for it.
        hireEntry.gameObject.AddComponent<HireUnitView>().unitView = hireEntry;
        // Add finds the HireUnitView just added instead of adding a second one, and fills only its
        // remaining empty fields.
        Add(hireEntry.gameObject, new[] { typeof(HireUnitView) }, 0);
        PublicHouseController tavern = Prefab<PublicHouseController>(UI + "PublicHouse/PublicHousePanel");
        tavern.unitViewList.viewPrefab = hireEntry.gameObject;
        tavern.unitHireTrainingView.nextLevelFullText = null;
        Place(tavern.gameObject, "Content/UnitPanel/RightWrapper/HireButton", tavern.unitHireTrainingView.hireButton);
        BackButton(tavern.gameObject);

        TrainingController barracks = Prefab<TrainingController>(UI + "Units/TrainingPanel");
        // The barracks gets its own plain unit view prefab with a Button but no HireUnitView.
        barracks.unitViewList.viewPrefab = Prefab<UnitView>(null, typeof(Button)).gameObject;
        barracks.unitHireTrainingView.hireButton = null;
        Child(barracks.unitHireTrainingView.gameObject, "ArrowContainer");
        // Place reuses steps that Find locates, so the second call below adds only
        // ResourceTimeTrainingPanel under the existing Wrapper instead of duplicating the path.
        const string right = "Content/UnitPanel/Wrapper/MainUnitPanel/RightWrapper/Wrapper/";
        Place(barracks.gameObject, right + "AccelerateButton", barracks.accelerateButton);
        Place(barracks.gameObject, right + "ResourceTimeTrainingPanel/TimeTrainingButton", barracks.trainButton);
        BackButton(barracks.gameObject);

        Prefab<UnitShortView>(UI + "Units/TrainingDoneContent", typeof(BorderlessPanel));
        Prefab<AccelerateInfoView>(UI + "Units/AccelerateOtherUnitModalContent");
        Prefab<InstantInfoView>(UI + "Units/AccelerateCurrentUnitModalContent");
        Prefab<UnitFullInfoView>(UI + "Units/PlayerUnitFullInfoPanel");
        Prefab<UnitFullInfoView>(UI + "PublicHouse/HireUnitFullInfoPanel");
        Build("HireRanksInfoPanel", UI + "PublicHouse/HireRanksInfoPanel");
        OpenPublicHousePanel openTavern = Prefab<OpenPublicHousePanel>(UI + "PublicHouse/OpenPublicHouseButton", typeof(Button));
        Click(openTavern, openTavern.Open);
        BackButton(Build("ChangeTeamPanel", UI + "Change squad/ChangeTeamPanel"));
        BackButton(Build("InventoryPanelExt", UI + "Inventory/InventoryPanelExt"));

        MagicProdEntryView recipe = Prefab<MagicProdEntryView>(null, typeof(Image));
        Child(recipe.createContainer, "Create", typeof(Button));
        Child(Child(recipe.creatingContainer, "SpeedUp", typeof(Button)), "Price", typeof(Text));
        // Makes slots Need0 to Need2, each with a Count Text; the list keeps the slot transforms
        // (Count's parent), not the texts, because Fill skips list fields.
        recipe.needResources = Enumerable.Range(0, 3).Select(i => Child(Child(recipe.gameObject, "Need" + i), "Count", typeof(Text)).transform.parent).ToList();
        CreateMagicPanel workshop = Prefab<CreateMagicPanel>(UI + "Magic/CreateMagicPanel");
        workshop.entryPrefab = recipe.gameObject;
        // The subpanel order is Create, then the send tab, then the receive tab, and the tab
        // buttons below follow the same order.
        workshop.subpanels = new List<GameObject> { Child(workshop.gameObject, "Create"), GiftsTab(workshop, FriendGiftsEntriesBuilder.FriendGiftsBuilderType.SEND), GiftsTab(workshop, FriendGiftsEntriesBuilder.FriendGiftsBuilderType.RECEIVE) };
        // Each button is named after its subpanel, e.g. "CreateTab", or "SENDTab" for the send
        // tab, whose name comes from the enum member.
        workshop.tabButtons = workshop.subpanels.Select(tab => Child(workshop.gameObject, tab.name + "Tab", typeof(Button)).GetComponent<Button>()).ToList();
        BackButton(workshop.gameObject);
        Child(Build("ResourceIndicationVFXScreenSpace", UI + "Resources/ResourceIndicationVFXScreenSpace"), "Indication", typeof(ResourceIndication));
        GameObject cantCreate = Build("CantCreateMagicContentPanel", UI + "Magic/CantCreateMagicContentPanel");
        Child(Child(Child(cantCreate, "TimePanel"), "TimeTextContainer"), "TimeText", typeof(Text));
        Child(Child(Child(cantCreate, "InstantButton", typeof(Button)), "PriceContainerPanel"), "InstantCostText", typeof(Text));
        Build("SendMagicReachLimitPanel", UI + "Magic/SendMagicReachLimitPanel");
    }

    /// <summary>A tab of the magic workshop listing the friends to send gifts to, or whose gifts wait.</summary>
    static GameObject GiftsTab(CreateMagicPanel workshop, FriendGiftsEntriesBuilder.FriendGiftsBuilderType type)
    {
        // The tab is named by the enum member, e.g. "RECEIVE", and Fill supplies the controller's
        // fields, including builder.
        FBGiftsController tab = Child(workshop.gameObject, type.ToString(), typeof(FBGiftsController)).GetComponent<FBGiftsController>();
        FriendGiftsEntriesBuilder builder = tab.builder;
        builder.builderType = type;
        // Fill gave builder.controller an object of its own; it is destroyed and replaced by the
        // tab, so the builder and the tab refer to each other.
        UnityEngine.Object.DestroyImmediate(builder.controller.gameObject);
        builder.controller = tab;
        // Each of the two gift tabs gets a separate generated view prefab.
        builder.viewPrefab = Prefab<FBUnitGiftView>().gameObject;
        Child(builder.notLoggedInPanel, "ConnectToFBLabel", typeof(Text));
        Child(builder.noFriendsPanel, "InviteFriendsLabel", typeof(Text));
        builder.fbButtonFromNotLoggedInPanel = Child(builder.notLoggedInPanel, "LoginButton", typeof(Button)).transform;
        builder.fbButtonFromNoFriendsPanel = Child(builder.noFriendsPanel, "InviteButton", typeof(Button)).transform;
        return tab.gameObject;
    }

    /// <summary>Achievements, the advisor, the rating with its friends' tab, defence reports, Facebook's dialogs.</summary>
    static void Social()
    {
        AchievementsEntryBuilder achievements = Prefab<AchievementsEntryBuilder>(UI + "Achievements/AchievementsPanel");
        achievements.scrollRect.verticalScrollbar = Child(achievements.gameObject, "Scrollbar", typeof(Scrollbar)).GetComponent<Scrollbar>();
        BackButton(achievements.gameObject);
        // Eleven blank sprites in this order become the entry's icon list.
        Prefab<AchievementEntryView>(UI + "Achievements/AchievementsEntry").achIconsList = Art("ach_explorer", "ach_fighter", "ach_healer",
            "ach_lightbringer", "ach_medalist", "ach_recruiter", "ach_resurrector", "ach_treasurer", "ach_unpacker", "ach_unstoppable", "ach_winner");
        GameObject glow = Child(Prefab<BorderlessPanel>(UI + "Achievements/AchievementCongratsContentPanel").gameObject, "Glow");
        Child(glow, "AchievmentIcon", typeof(Image));
        Child(glow, "AchievementName", typeof(Text));
        AdvisorPanelBuilder advisor = Prefab<AdvisorPanelBuilder>(UI + "Advisor/AdvisorPanelExt");
        advisor.advicePrefab = Prefab<AdviceView>().gameObject;
        // Hidden on the prefab itself, so each copy starts with the important panel hidden.
        advisor.advicePrefab.GetComponent<AdviceView>().importantPanel.SetActive(false);
        advisor.advicePrefab.GetComponent<AdviceView>().adviceIconSprites = Art(Enum.GetNames(typeof(AdviceType)));
        BackButton(advisor.gameObject);

        GameObject rating = Build("RatingPanel", UI + "Rating/RatingPanel");
        BackButton(rating);
        RatingView row = Prefab<RatingView>(null, typeof(Image), typeof(Button));
        Click(row, row.ShowTeam);
        Child(rating, "World", typeof(RatingEntriesBuilder)).GetComponent<RatingEntriesBuilder>().viewPrefab = row.gameObject;
        RatingFriendsBuilder friends = Child(rating, "Friends", typeof(RatingFriendsBuilder)).GetComponent<RatingFriendsBuilder>();
        friends.viewPrefab = Prefab<FBUnitView>(null, typeof(Image)).gameObject;
        Child(friends.notLoggedInPanel, "ConnectToFBLabel", typeof(Text));
        Child(friends.noFriendsPanel, "InviteFriendsLabel", typeof(Text));
        friends.fbButtonFromNotLoggedInPanel = Child(friends.notLoggedInPanel, "LoginButton", typeof(Button)).transform;
        friends.fbButtonFromNoFriendsPanel = Child(friends.noFriendsPanel, "InviteButton", typeof(Button)).transform;
        // The friends tab starts hidden. The toggle shows onObject (friends) when on and
        // offObject, the World child made above, when off.
        friends.gameObject.SetActive(false);
        ToggleActivator tabs = Child(rating, "FriendsTab", typeof(Toggle), typeof(ToggleActivator)).GetComponent<ToggleActivator>();
        (tabs.onObject, tabs.offObject) = (friends.gameObject, rating.transform.Find("World").gameObject);
        Build("LeaguesInfoContent", UI + "Rating/LeaguesInfoContent");
        Prefab<LeagueView>(UI + "Rating/DailyLeagueRewards", typeof(BorderlessPanel)).showEverydayRewards = true;
        Prefab<LeagueView>(UI + "Rating/ToNextLeague");
        AttackReportBuilder reports = Prefab<AttackReportBuilder>(UI + "Attack Reports/AttackReportsPanel");
        BackButton(reports.gameObject);
        AttackReportView report = Prefab<AttackReportView>(null, typeof(Image), typeof(Button));
        Click(report, report.ShowFight);
        reports.viewPrefab = report.gameObject;
        Child(reports.noAttacksPanel, "Text", typeof(Text));
        Child(reports.noAttacksPanel, "Image", typeof(Image));

        // Each content prefab gets the path InsideContainer/DiamondsCount, with a Text at its end.
        foreach (string content in new[] { "FBLoginWithRewardContent", "AskFBLikeContent" })
            Child(Child(Build(content, UI + "Facebook/" + content), "InsideContainer"), "DiamondsCount", typeof(Text));
        // The DiamondCount Text sits beside the Text child that Add already made for the Button.
        foreach (string button in new[] { "FBLoginWithRewardButton", "AskFBLikeButton" })
            Child(Build(button, UI + "Facebook/" + button, typeof(Button)), "DiamondCount", typeof(Text));
        Prefab<Button>(UI + "Facebook/FacebookButton");
    }

    /// <summary>The story line: the district's points and panels, the camps, the quests' dialogs and the PvP panel.</summary>
    static void World()
    {
        const string story = "Prefabs/StoryLine/";
        Prefab<QuestDialogView>(story + "UI/QuestDialogPanel", typeof(CanvasGroup));
        Prefab<QuestRewardView>(story + "UI/QuestRewardsContent", typeof(BorderlessPanel));
        Prefab<DistrictPointPanel>(story + "UI/DistrictPointPanel").questViewPrefab = Prefab<QuestView>().gameObject;
        QuestPointMapView quest = Prefab<QuestPointMapView>(story + "DistrictQuestPoint", typeof(Button));
        quest.progressImages = new Sprite[3];
        // All three point kinds are built with a Button, so Click finds one and wires each point's
        // OnClick.
        foreach (DistrictPointMapView point in new DistrictPointMapView[] { quest, Prefab<CampPointMapView>(story + "DistrictCampPoint", typeof(Button)),
            Prefab<ProductionPointMapView>(story + "DistrictProductionPoint", typeof(Button)) })
            Click(point, point.OnClick);
        Prefab<Bubble>(story + "UIBubble");
        WayPoint way = Prefab<WayPoint>(story + "WayPointPrefab", typeof(SpriteRenderer));
        // The child image that Fill made is destroyed, and currentImage becomes the prefab root's
        // own SpriteRenderer showing enableSprite.
        UnityEngine.Object.DestroyImmediate(way.currentImage.gameObject);
        (way.currentImage = way.GetComponent<SpriteRenderer>()).sprite = way.enableSprite;
        Prefab<ResourceIndication>(story + "District/VFX/ResourceIndicationVFX");
        Prefab<WorldCanvasFingerPointer>(story + "FingerPointerPrefab");

        // One drop view prefab is shared as possibleRewardPrefab by both the camp panel and the
        // PvP panel.
        ResourceDropView drop = Prefab<ResourceDropView>();
        drop.icon.gameObject.AddComponent<Button>();
        CampPanel camp = Prefab<CampPanel>(story + "District/CampPanel");
        camp.possibleRewardPrefab = drop.gameObject;
        GameObject withCount = Build("ResourceWithCount", story + "UI/ResourceWithCount");
        Child(withCount, "Image", typeof(Image));
        Child(withCount, "Text", typeof(Text));

        PvpPanel pvp = Prefab<PvpPanel>(UI + "Pvp/PvpPanel");
        Click(pvp.attackButton, pvp.Attack);
        Click(pvp.findButton, pvp.Search);
        Click(pvp.worldButton, pvp.ToVillage);
        // The back button has no field on the panel, so it is made as a named child and wired to
        // Back here.
        Click(Child(pvp.gameObject, "BackBtn", typeof(Button)).GetComponent<Button>(), pvp.Back);
        PvpUnitView unit = Prefab<PvpUnitView>();
        foreach (GameObject animated in new[] { unit.infoPanel, unit.unitImageACont, unit.unitImageBCont })
            animated.AddComponent<Animator>();
        // AddComponent returns the new Button, and Click then finds that same Button on infoPanel.
        Click(unit.infoPanel.AddComponent<Button>(), unit.ShowInfo);
        pvp.unitInfoPrefab = unit.gameObject;
        pvp.possibleRewardPrefab = drop.gameObject;
    }

    /// <summary>The part moved to the path under the parent (its missing steps made), named as the path's last step.</summary>
    public static GameObject Place(GameObject parent, string path, Component part)
    {
        // Example: "Background/ButtonPanel" walks only "Background", found or made under the
        // parent, then renames the part "ButtonPanel" and moves it there; a path without a slash
        // only renames and reparents.
        Transform at = parent.transform;
        string[] steps = path.Split('/');
        foreach (string step in steps.Take(steps.Length - 1))
            at = at.Find(step) ?? Child(at.gameObject, step).transform;
        part.name = steps.Last();
        // worldPositionStays false keeps the part's local position and scale under its new parent.
        part.transform.SetParent(at, false);
        return part.gameObject;
    }

    /// <summary>
    /// The button on the part's object calls the handler, as the editor wires it: a persistent call, which an instance of
    /// a prefab makes on its own copy of the handler's object.
    /// </summary>
    public static void Click(Component part, UnityAction handler)
    {
        // Callers give the part's object a Button first, either among its built components or by
        // adding one.
        UnityEventTools.AddPersistentListener(part.GetComponent<Button>().onClick, handler);
    }

    /// <summary>A panel's back button, closing the panel on top.</summary>
    static void BackButton(GameObject panel)
    {
        // The back button is a BackBtn child carrying both a Button and a PanelBackButton, so
        // Click finds the Button and calls Close.
        PanelBackButton back = Child(panel, "BackBtn", typeof(Button), typeof(PanelBackButton)).GetComponent<PanelBackButton>();
        Click(back, back.Close);
    }

    /// <summary>Blank sprites named as the art that the settings name.</summary>
    public static Sprite[] Art(params string[] names)
    {
        // Art("a", "b") returns two blank sprites named "a" and "b", in that order; with no names
        // it returns an empty array.
        return names.Select(name => new Sprite { name = name }).ToArray();
    }

    /// <summary>A prefab of T and the more components at the Resources path, or (path null) one that only a field refers to.</summary>
    public static T Prefab<T>(string path = null, params Type[] more) where T : Component
    {
        // "Prefabs/UI/General/Tooltip" yields "Tooltip"; a null path yields the type name, e.g.
        // "Button".
        string name = path == null ? typeof(T).Name : path.Substring(path.LastIndexOf('/') + 1);
        // T is put first in the component list, so Add creates it before the extra components and
        // GetComponent<T> returns it.
        return Build(name, path ?? "Host/" + name + ++unnamed, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();
    }

    /// <summary>A scene object (path null) or a prefab with the components, woken only once their fields are set.</summary>
    public static GameObject Build(string name, string path, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // Every built object gets a RectTransform, so Part can hand it out for fields typed as a
        // transform.
        go.AddComponent<RectTransform>();
        // A prefab is registered before its components are added. A scene object (path null) stays
        // inactive while Add fills its fields, so its Awake only runs at the SetActive(true)
        // below.
        if (path != null)
            EngineHost.RegisterPrefab(path, go);
        else
            go.SetActive(false);
        Add(go, components, 0);
        go.SetActive(true);
        return go;
    }

    /// <summary>A child object with the components, their fields set as in Build.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        return Node(parent, name, components, 0);
    }

    /// <summary>
    /// Makes a named child under parent and adds its components at the given depth; Child starts at
    /// 0 and Part passes depth + 1, which bounds the nesting.
    /// </summary>
    static GameObject Node(GameObject parent, string name, Type[] components, int depth)
    {
        GameObject child = new GameObject(name);
        child.AddComponent<RectTransform>();
        child.transform.SetParent(parent.transform, false);
        Add(child, components, depth);
        return child;
    }

    /// <summary>Each component, a button as the editor makes one (an image, a label child), its empty fields set.</summary>
    static void Add(GameObject go, Type[] components, int depth)
    {
        foreach (Type type in components)
        {
            // A component already on the object, like the HireUnitView in Units, is reused and
            // only its empty fields are filled.
            Component component = go.GetComponent(type) ?? go.AddComponent(type);
            if (component is Button)
            {
                // A Button gets an Image and a Text child at the same depth, as the editor makes
                // one, before its own fields are filled.
                Add(go, new[] { typeof(Image) }, depth);
                Node(go, "Text", new[] { typeof(Text) }, depth);
            }
            Fill(component, depth);
        }
    }

    /// <summary>
    /// As a prefab's inspector holds them, each empty public field (and null array entry, five for an empty array) of
    /// the game's own classes gets a blank sprite named after it or a child object holding the field's component; a
    /// GameObject field named as a button holds a button, one named as a prefab a separate prefab of a resource view.
    /// </summary>
    static void Fill(Component component, int depth)
    {
        // Walks up the base classes while they belong to the game's assembly, stopping at the
        // first engine type. Fields at depths 0 to 2 are filled; an object made at depth 3 gets
        // its components but no filled fields, which ends self-referencing chains.
        for (Type t = component.GetType(); depth < 3 && t.Assembly == typeof(GameControl).Assembly; t = t.BaseType)
        {
            // DeclaredOnly visits each class level's own fields once while the loop walks the base
            // types.
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                // Only Sprite, GameObject and concrete Component fields or arrays are filled;
                // strings, numbers, lists and abstract component types are left as they are.
                if (type != typeof(Sprite) && type != typeof(GameObject) && (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)))
                    continue;
                // A null array field becomes five slots, while an existing array, even one of
                // length zero, keeps its length.
                Array array = !field.FieldType.IsArray ? null : (Array)field.GetValue(component) ?? Array.CreateInstance(type, 5);
                if (array == null && field.GetValue(component) == null)
                    field.SetValue(component, Part(component.gameObject, field.Name, type, depth));
                // Each null slot gets a part named after the field and its index, e.g. banners0 to
                // banners4.
                for (int i = 0; array != null && i < array.Length; i++)
                    if (array.GetValue(i) == null)
                        array.SetValue(Part(component.gameObject, field.Name + i, type, depth), i);
                // Writing the array back is what stores a newly created array in the field.
                if (array != null)
                    field.SetValue(component, array);
            }
        }
    }

    /// <summary>
    /// Makes the value for one empty field or slot: a named blank sprite, a child object, or a
    /// separate prefab.
    /// </summary>
    static object Part(GameObject owner, string name, Type type, int depth)
    {
        if (type == typeof(Sprite))
            return new Sprite { name = name };
        // A GameObject field whose name contains "utton", such as closeButton or ButtonPanel,
        // holds a Button; one ending in "refab" holds a ResourceView; any other holds nothing.
        Type[] holds = type != typeof(GameObject) ? new[] { type } : name.Contains("utton") ? new[] { typeof(Button) }
            : name.EndsWith("refab") ? new[] { typeof(ResourceView) } : new Type[0];
        // A prefab-named field, e.g. viewPrefab, becomes a registered prefab "Host/viewPrefab"
        // plus the counter, filled again from depth 0; other fields become children of the owner
        // one level deeper.
        GameObject go = name.EndsWith("refab") ? Build(name, "Host/" + name + ++unnamed, holds) : Node(owner, name, holds, depth + 1);
        // A GameObject field gets the object itself, a Transform or RectTransform field gets its
        // transform, and any other type gets the component built on it.
        return type == typeof(GameObject) ? go : type.IsInstanceOfType(go.transform) ? go.transform : go.GetComponent(type);
    }
}

/// <summary>
/// The prefabs' back button: a prefab's click can't point to the scene's UIManager, so this closes the panel on top
/// through it.
/// </summary>
public class PanelBackButton : MonoBehaviour
{
    public void Close()
    {
        AManager<UIManager>.Instance.CloseCurrentPanel();
    }
}
