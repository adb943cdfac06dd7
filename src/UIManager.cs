/*
 * Central singleton for the game's interface. It keeps full-screen panels on a stack under a
 * shared background. It builds modal pop-ups by instantiating a content prefab from
 * AngoriaAssetsStore and passing it to the shared ModalPanel with header text and button handlers.
 * Scene loads decide what is prepared: the village scene stores panel prefab paths, creates the
 * background and resource bar, and subscribes to training and magic-creation finish events, while
 * the story-line and district scenes create only the resource bar. Purchase dialogs pay through
 * ResourceManager and fall back to ShowLackOfDiamonds, which leads on to the bank. Speed-up
 * dialogs record themselves in currentAccelerateModalPanel so that a finish event can close them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.General;
using Assets.Scripts.UI.Pvp;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Unity requires a ModalPanel component on the same GameObject as this manager. The pop-up methods
/// below reach the modal through ModalPanel.Instance() and reuse that one panel for every dialog.
/// </summary>
[RequireComponent(typeof(ModalPanel))]
public class UIManager : AManager<UIManager>
{

    /// <summary>
    /// Panels opened through OpenPanel, with the newest on top. ClosePanel pops one entry per call,
    /// and the entry left on top decides whether the shared background stays visible. PvP panels
    /// and modal pop-ups never go on this stack.
    /// </summary>
    private readonly Stack<GameObject> panelStack = new Stack<GameObject>();
    /// <summary>
    /// Set each time OpenBankWindow builds a bank panel in-game. It still points at the last one
    /// built after that panel closes.
    /// </summary>
    private BankPanel currentBankPanel;
    /// <summary>
    /// Resources paths of the full-screen panels. They are assigned only in InitializeVillageScene,
    /// so they stay null until the village scene has loaded at least once.
    /// </summary>
    private string achievementsPanelPath;
    private string attackReportsPanelPath;
    private string advisorPanelPath;
    private string changeTeamPanelPath;
    private string trainingPanelPath;
    private string publicHousePanelPath;
    private string inventoryPanelPath;
    private string ratingPanelPath;
    private string shopPanelPath;
    private string bankPanelPath;
    private string magicCreatePanelPath;
    /// <summary>
    /// Resource bar created on every scene load handled here. SetupOrder moves it to the last
    /// sibling so it draws above opened panels.
    /// </summary>
    private UIInfoPanel resPanel;
    /// <summary>
    /// The modal currently showing a speed-up offer, or null. The accept and close handlers of
    /// those dialogs clear it, and the finish-event handlers close and clear it when the activity
    /// ends on its own.
    /// </summary>
    private ModalPanel currentAccelerateModalPanel;

    public BankPanel BankPanel
    {
        get { return currentBankPanel; }
    }
    
    public GameObject CurrentCanvas
    {
        get
        {
            // Unity's overloaded bool conversion is false for destroyed objects. Because of this,
            // a canvas reference left over from a previous scene counts as missing and is looked
            // up again by the "OverlayCanvas" tag.
            if (!currentCanvas)
            {
                if (overlayCanvas == null)
                {
                    overlayCanvas = GameObject.FindGameObjectWithTag("OverlayCanvas");
                }

                // In this class only the overlay canvas is ever assigned to currentCanvas, both
                // here and in ClosePanel. Every panel, tooltip and dialog parented through
                // CurrentCanvas therefore lands on that canvas.
                currentCanvas = overlayCanvas;
            }
            return currentCanvas;
        }
    }
    
     public GameObject SecondOverlayCanvas
     {
         get
         {
             // This is looked up lazily by tag in the same way as the overlay canvas. A destroyed
             // reference also triggers a fresh search.
             if (!secondOverlayCanvas)
             {
                 secondOverlayCanvas = GameObject.FindGameObjectWithTag("SecondOverlayCanvas");
             }
             return secondOverlayCanvas;
         }
     }
    public GameObject GeneralPanelsBG
    {
        get
        {
            // If the background was destroyed with its scene or never created, it is instantiated
            // on first use. It is parented to CurrentCanvas and starts inactive, because
            // LoadAndAddPrefab deactivates it by default. OpenPanel switches it on.
            if (generalBackground == null)
            {
                generalBackground = LoadAndAddPrefab("Prefabs/UI/General/BackgroundSubMenu");
            }

            return generalBackground;
        }
    }
    /// <summary>
    /// A single tooltip instance, created on the first ShowTooltip call and reused for every later
    /// tooltip.
    /// </summary>
    private Tooltip tooltip;
    private GameObject overlayCanvas;
    private GameObject secondOverlayCanvas;
    private GameObject currentCanvas;
    private GameObject generalBackground;
    private Transform fbModalPanelButton;


    private AngoriaAssetsStore AngoriaAssetsStore
    {
        get
        {
            // Caches the store singleton on first access. OnDisable clears the cache so the next
            // access reads AngoriaAssetsStore.Instance again.
            return angoriaAssetsStore ?? (angoriaAssetsStore = AngoriaAssetsStore.Instance);
        }
    }

    public UserWelcomeView UserWelcomeView
    {
        get
        {
            // Non-null only while the name-entry dialog from ShowEnterName is open. It is reset to
            // null once that dialog's okay button is clicked.
            return userWelcomeView;
        }
    }

    private UserWelcomeView userWelcomeView;
    private AngoriaAssetsStore angoriaAssetsStore;

    protected override void Init()
    {
        // Keeps this manager alive across scene loads, which is why OnLevelWasLoaded rebuilds
        // per-scene UI references instead of relying on serialized ones.
        DontDestroyOnLoad(gameObject);

        base.Init();
    }

    private void OnLevelWasLoaded(int level)
    {
        // Both handlers are removed before anything else. Removing a delegate that was never added
        // does nothing, so unconditional removal followed by conditional adding leaves at most one
        // subscription after repeated village loads.
        ActivityManager.Instance.onTrainingActivityFinish -= OnTrainingFinished;
        ActivityManager.Instance.onCreateMagicActivityFinish -= OnMagicCreationFinished;

        // Scenes are told apart by name. Only the village scene receives the finish events, so
        // training and magic completions in other scenes do not open dialogs from here.
        if (Application.loadedLevelName.Equals("VillageScene"))
        {
            InitializeVillageScene();
            ActivityManager.Instance.onTrainingActivityFinish += OnTrainingFinished;
            ActivityManager.Instance.onCreateMagicActivityFinish += OnMagicCreationFinished;
        }
        else if (Application.loadedLevelName.Equals("StoryLineScene"))
        {
            InitializeStoryLine();
        } else if (Application.loadedLevelName.Equals("DistrictMetisScene"))
        {
            InitializeDistrictScene();
        }
    }

    private void OnDisable()
    {
        // The Exist check avoids touching ActivityManager.Instance when that manager is already
        // gone, for example while the application shuts down.
        if (ActivityManager.Exist)
        {
            ActivityManager.Instance.onTrainingActivityFinish -= OnTrainingFinished;
            ActivityManager.Instance.onCreateMagicActivityFinish -= OnMagicCreationFinished;
        }

        angoriaAssetsStore = null;
    }

    private void InitializeVillageScene()
    {
        // The overlay canvas is re-fetched directly here. The tooltips and ClosePanel use the
        // overlayCanvas field without going through CurrentCanvas.
        overlayCanvas = GameObject.FindGameObjectWithTag("OverlayCanvas");
        achievementsPanelPath = "Prefabs/UI/Achievements/AchievementsPanel";
        attackReportsPanelPath = "Prefabs/UI/Attack Reports/AttackReportsPanel";
        advisorPanelPath = "Prefabs/UI/Advisor/AdvisorPanelExt";
        changeTeamPanelPath = "Prefabs/UI/Change squad/ChangeTeamPanel";
        trainingPanelPath = "Prefabs/UI/Units/TrainingPanel";
        publicHousePanelPath = "Prefabs/UI/PublicHouse/PublicHousePanel";
        inventoryPanelPath = "Prefabs/UI/Inventory/InventoryPanelExt";
        ratingPanelPath = "Prefabs/UI/Rating/RatingPanel";
        shopPanelPath = "Prefabs/UI/Shop/ShopPanelExt";
        bankPanelPath = "Prefabs/UI/Bank/BankPanel";
        // The background and resource bar are created fresh for the new scene and assigned over
        // any old references.
        generalBackground = LoadAndAddPrefab("Prefabs/UI/General/BackgroundSubMenu");
        // LoadUIComponent parents the resource bar to CurrentCanvas. SetupOrder needs resPanel to
        // be set before any panel opens or closes.
        resPanel = LoadUIComponent<UIInfoPanel>("Prefabs/UI/General/MainInfoPanelTransparent");
        magicCreatePanelPath = "Prefabs/UI/Magic/CreateMagicPanel";
    }

    public void InitializeStoryLine()
    {
        // The story-line scene only gets the resource bar. Panel paths, background and event
        // subscriptions are left as they were.
        resPanel = LoadUIComponent<UIInfoPanel>("Prefabs/UI/General/MainInfoPanelTransparent");
    }

    public void InitializeDistrictScene()
    {
        resPanel = LoadUIComponent<UIInfoPanel>("Prefabs/UI/General/MainInfoPanelTransparent");
    }

    public void OpenAchievementsPanel()
    {
        // LoadAndAddPrefab returns the instance inactive. This matters because OpenPanel ignores
        // objects that are already active, so an active instance would never be pushed or shown.
        OpenPanel(LoadAndAddPrefab(achievementsPanelPath));
    }

    public void OpenAttackReportsPanel()
    {
        OpenPanel(LoadAndAddPrefab(attackReportsPanelPath));
    }

    public void OpenAdvisorPanel()
    {
       OpenPanel(LoadAndAddPrefab(advisorPanelPath));
    }

    public void OpenChangeTeamPanel()
    {
        OpenPanel(LoadAndAddPrefab(changeTeamPanelPath));
    }

    public void OpenTrainingPanel()
    {
        OpenPanel(LoadAndAddPrefab(trainingPanelPath));
    }

    public void OpenPublicHouse()
    {
        OpenPanel(LoadAndAddPrefab(publicHousePanelPath));
    }

    public void OpenInventoryPanel()
    {
        OpenPanel(LoadAndAddPrefab(inventoryPanelPath));
    }

    public void OpenRatingPanel()
    {
        OpenPanel(LoadAndAddPrefab(ratingPanelPath));
    }

    public void OpenShopPanel()
    {
        OpenPanel(LoadAndAddPrefab(shopPanelPath));
    }

    public void OpenPvpPanel(Resource attackPrice, UnityAction onFightCallback = null)
    {
        // If the player's units cannot fight, nothing is created. Any message to the player comes
        // from CheckUserUnitsToFight itself, not from here.
        if (!UnitManager.Instance.CheckUserUnitsToFight())
        {
            return;
        }

        // The PvP panel is created active and stays directly under the canvas. It bypasses
        // OpenPanel, so it is not put on panelStack and does not show the shared background.
        var pvpPanel = LoadAndAddPrefab("Prefabs/UI/Pvp/PvpPanel", true);
	    pvpPanel.GetComponent<PvpPanel>().Init(attackPrice, onFightCallback);
    }

    public void OpenPvpPanel(List<UnitData> units, List<Resource> rewardResources, Resource attackPrice, UnityAction onFightCallback = null)
    {
        if (!UnitManager.Instance.CheckUserUnitsToFight())
        {
            return;
        }

        var pvpPanel = LoadAndAddPrefab("Prefabs/UI/Pvp/PvpPanel", true);
        // The custom enemy is set before Init, so Init runs with the enemy units and rewards
        // already in place.
        pvpPanel.GetComponent<PvpPanel>().SetCustomEnemy(units, rewardResources);
		pvpPanel.GetComponent<PvpPanel>().Init(attackPrice, onFightCallback);
    }

    public void OpenPvpPanel(string specifiedUnitId, List<Resource> rewaredResources, Resource attackPrice, UnityAction onFightCallback = null)
    {
        // A single unit id is wrapped in a one-element list and handled by the list overload.
        OpenPvpPanel(new List<string>() {specifiedUnitId}, rewaredResources, attackPrice, onFightCallback);
    }

    public void OpenPvpPanel(List<string> specifiedUnitIds, List<Resource> rewaredResources, Resource attackPrice, UnityAction onFightCallback = null)
    {
        if (!UnitManager.Instance.CheckUserUnitsToFight())
        {
            return;
        }

        var pvpPanel = LoadAndAddPrefab("Prefabs/UI/Pvp/PvpPanel", true);
        // As with the custom enemy, the specified units are set before Init is called.
        pvpPanel.GetComponent<PvpPanel>().SetSpecifiedUnits(specifiedUnitIds, rewaredResources);
        pvpPanel.GetComponent<PvpPanel>().Init(attackPrice, onFightCallback);
    }

    public void OpenBankWindow(ResourceType type, UnityAction onCloseHandler = null)
    {
        // Any resource other than food on a preinstalled build skips the in-game bank. It asks the
        // server for a payment URL, and OnXSollaURLResponce opens it externally. In that case
        // onCloseHandler is never attached.
        if (type != ResourceType.FOOD && PersistenceManager.Instance.CheckPreinstalled())
        {
            ServerManager.Instance.GetXSollaURL(OnXSollaURLResponce);
            return;
        }

		// The bank prefab is loaded inactive and configured with its type and contents. After that
		// it is placed inside the modal and activated.
		GameObject prefab = LoadAndAddPrefab(bankPanelPath);
		currentBankPanel = prefab.GetComponent<BankPanel>();
	    currentBankPanel.SetType(type);

        currentBankPanel.Rebuild();
		
		var modalPanel = ModalPanel.Instance();
		// The header is read from the panel after Rebuild, so it matches the type set just before.
		modalPanel.HeaderText = currentBankPanel.GetHeader();
		modalPanel.Show(prefab);
		currentBankPanel.gameObject.SetActive(true);

        if (onCloseHandler != null)
        {
            // The handler is added to the panel's onDisable, so it runs whenever that bank panel
            // is disabled, which includes when the modal closes it.
            currentBankPanel.onDisable += onCloseHandler;
        }
    }

    public void ShowTooltip(Vector3 position, string text)
    {
        // The tooltip is parented to overlayCanvas directly rather than through CurrentCanvas. The
        // village scene is the one shown here that assigns that field.
        if (tooltip == null)
        {
            GameObject prefab = Tooltip.GetPrefab();
            prefab = Instantiate(prefab);

            tooltip = prefab.GetComponent<Tooltip>();
            prefab.transform.SetParent(overlayCanvas.transform, false);
        }

        
        // Moving the tooltip to the last sibling draws it above everything else on the canvas,
        // including panels opened after it was created.
        tooltip.gameObject.transform.SetAsLastSibling();
        tooltip.Show(position, text, null, null);
    }

    public void ShowTooltip(Vector3 position, ResourceType resourceType, bool isShowInventorySprite = false)
    {
        if (tooltip == null)
        {
            GameObject prefab = Tooltip.GetPrefab();
            prefab = Instantiate(prefab);

            tooltip = prefab.GetComponent<Tooltip>();
            prefab.transform.SetParent(overlayCanvas.transform, false);
        }


        tooltip.gameObject.transform.SetAsLastSibling();
        // The description and name come from the player's resource entry for this type. The sprite
        // starts as the general resource icon.
        Resource res = ResourceManager.Instance.GetRes(resourceType);
        var sprite = AngoriaAssetsStore.Instance.GetResSpriteByType(resourceType);

        // When the inventory variant is requested, the inventory icon replaces the general one.
        if (isShowInventorySprite)
        {
            sprite = AngoriaAssetsStore.Instance.GetInventoryResourceIcon(resourceType);
        }
        tooltip.Show(position, res.Description, res.Name, sprite);
    }

    public void EmptyMehod() { }

    public void ShowRateApp()
    {
		var localizationSystem = LocaleManager.Instance;
		var modalPanel = ModalPanel.Instance();

        GameObject content = Instantiate(AngoriaAssetsStore.GetRateAppContentPrefab());
        // The rate button only closes the modal. Any rating action has to be wired inside
        // RateAppView or its prefab.
        content.GetComponent<RateAppView>().rateButton.onClick.AddListener(() => 
        {
            modalPanel.Close(true);
        });
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_RATE_APP_HEADER);
        // The font size is set after the header text and stays on the shared modal header until
        // another dialog changes it.
        modalPanel.Header.fontSize = 33;
        modalPanel.Show(content);
    }

    public void ShowLackOfResources(List<Resource> price, UnityAction handler = null)
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetRewardPrefab());
        RewardsView rewardView = content.GetComponent<RewardsView>();
        // The full price list is passed to the view, not only the missing part.
        rewardView.SetData("Not enough resources: ", price, AngoriaAssetsStore.GetResourceContainer());
        // Without a handler the modal gets only a button label, and with one the handler runs from
        // that button. The label is the literal "Shop" in both cases.
        if (handler == null)
        {
            ModalPanel.Instance().Show(content, "Shop");
        }
        else
        {
            ModalPanel.Instance().Show(content, handler, "Shop");
        }
    }

    public void ShowLackOfDiamonds(Resource price, UnityAction onCloseShopHandler = null)
    {
	    var assetsStore = AngoriaAssetsStore;
	    var modalPanel = ModalPanel.Instance();
	    var localizationSystem = LocaleManager.Instance;
		var resourceManager = ResourceManager.Instance;

		GameObject content = Instantiate(assetsStore.GetMissingResources());

        // The price is wrapped in a one-element list because CalculateMissingResources works on
        // lists. The result is what the view lists as lacking.
        List<Resource> missingResources = resourceManager.CalculateMissingResources(new List<Resource> { price });

        // Set Header
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_NORES_TITLE);
        modalPanel.Header.fontSize = 35;

        // Set Content
        MissingResourcesView missingResourcesView = content.GetComponent<MissingResourcesView>();
        missingResourcesView.SetData(localizationSystem.Text(Txt.STR_WIN_NORES_TEXT_1), missingResources, true);

        // Set Close Button Text
        string okButtonText = localizationSystem.Text(Txt.STR_BANK_ENTER_BTN).Replace("\n", string.Empty);
        modalPanel.ExpandContent(true, true);

        // Confirming opens the bank for the same resource type as the price. The caller's
        // onCloseShopHandler is passed on, so it runs when that bank panel is disabled.
        modalPanel.Show(content, () =>
        {
            OpenBankWindow(price.type, onCloseShopHandler); 
        }, okButtonText);
    }

    public void ShowMissingResources(Resource resource, UnityAction handler)
    {
        // A single resource is wrapped in a list and handled by the list overload.
        ShowMissingResources(new List<Resource>() { resource }, handler);
    }

    public void ShowMissingResources(List<Resource> price, UnityAction handler)
    {
	    var assetsStore = AngoriaAssetsStore;
	    var modalPanel = ModalPanel.Instance();
	    var localizationSystem = LocaleManager.Instance;
	    var resourceManager = ResourceManager.Instance;

		GameObject content = Instantiate(assetsStore.GetMissingResources());

        List<Resource> missingResources = resourceManager.CalculateMissingResources(price);
        // The diamond cost covers only the missing amounts, not the whole price.
        Resource needDiamonds = resourceManager.CalculateDiamondsForPrice(missingResources);

        // Set Header
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_NORES_TITLE);
        modalPanel.Header.fontSize = 35;

        // Set Content
        MissingResourcesView missingResourcesView = content.GetComponent<MissingResourcesView>();
        missingResourcesView.SetData(localizationSystem.Text(Txt.STR_WIN_NORES_TEXT_1), missingResources, true);
        // The buy button comes from the view's spendingButtonPrefab field. It is configured here
        // with the diamond cost and label, then passed to Show as the modal's action button.
        SpendingResourcesView spendingResourcesView = missingResourcesView.spendingButtonPrefab.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(needDiamonds);
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_ADV_BTN_3);

        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content, missingResourcesView.spendingButtonPrefab, () =>
        {
            // If the diamond payment fails, the flow switches to the lack-of-diamonds dialog,
            // which offers the bank. The purchase is abandoned and the handler is not called.
            if (!resourceManager.PayRes(needDiamonds))
            {
                ShowLackOfDiamonds(needDiamonds);
                return;
            }

            // The missing amounts are credited before the full price is paid. For example, if 30
            // of a 100-unit price are reported missing, 30 are added and then all 100 are taken.
            // The handler runs after both steps and must not be null.
            resourceManager.AddRes(missingResources);
            resourceManager.PayRes(price);
            // Only the diamonds spent on the shortfall are logged, not the value of the resources
            // themselves.
            AnalyticsManager.Instance.LogGemSpend(GemSpendType.RESS, needDiamonds.count);

            handler();
        });
    }
    
    public void ShowMissingContracts(Resource resource, UnityAction handler)
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(AngoriaAssetsStore.GetMissingResources());
        // Set Header
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_MISSING_CONTRACTS_HEADER);
        modalPanel.Header.fontSize = 35;

        // Set Content
        MissingResourcesView missingResourcesView = content.GetComponent<MissingResourcesView>();
        // The single resource is listed as the missing item. The third SetData argument is true,
        // as in the other missing-resource dialogs.
        missingResourcesView.SetData(localizationSystem.Text(Txt.STR_MISSING_CONTRACTS_MESSAGE), new List<Resource>() { resource }, true);

        modalPanel.ExpandContent(true, true);
        // The caller's handler runs from the confirm button, which shows the localized contracts
        // button text.
        modalPanel.Show(content, handler, localizationSystem.Text(Txt.STR_MISSING_CONTRACTS_BUTTON));
    }

    public void ShowMissingLife()
    {
        // Delegates with a null handler. The purchase flow below checks the handler for null
        // before calling it.
        ShowMissingLife(null);
    }

    public void ShowSpendingResources(Resource res, UnityAction handler)
    {
	    var assetsStore = AngoriaAssetsStore;
	    var modalPanel = ModalPanel.Instance();
	    var localizationSystem = LocaleManager.Instance;

		GameObject content = Instantiate(assetsStore.ConfirmDiamondsSpendingContent());
        // The spending button from the store is configured directly and passed to Show as the
        // action button. The handler runs from that button, not from the content.
        GameObject button = assetsStore.GetSpendingResourceButton();

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_WIN_UNDCONS_BTN_1);
        // The button shows the diamond amount given by the caller.
        spendingResourcesView.resourceView.SetData(res);


        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_CONFIRM_DIAMOND_SPENDING_HEADER);

        modalPanel.Show(content, button, handler);
    }
    public void ShowMissingLife(UnityAction handler)
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        var resourceManager = ResourceManager.Instance;

        GameObject content = Instantiate(assetsStore.GetMissingLife());
        GameObject button = assetsStore.GetSpendingResourceButton();

        // The missing count is the gap between maximum and current lives. For example, MaxLife 5
        // and Life 2 give a Resource of 3 lives, and the diamond cost is calculated for exactly
        // those 3.
        Resource numLifeMissing = new Resource(ResourceType.LIFE, resourceManager.MaxLife - resourceManager.Life);
        Resource needDiamonds = resourceManager.CalculateDiamondsForPrice(new List<Resource>{numLifeMissing});

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(needDiamonds);
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_MISSING_LIFE_BUTTON);

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_MISSING_LIFE_HEADER);
        modalPanel.Header.fontSize = 35;

        MissingLifeContent lifeContent = content.GetComponent<MissingLifeContent>();
        // The content view receives both numbers so it can display them next to the buy button.
        lifeContent.Init(numLifeMissing, needDiamonds);

        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content, button, () =>
        {
            // The balance is compared before the confirmation step. With enough diamonds a second
            // confirmation dialog (ShowBuyLife) appears. Otherwise the lack-of-diamonds dialog
            // opens, and closing it reopens this dialog with the same handler.
            if (ResourceManager.Instance.Diamods >= needDiamonds.count)
            {
                ShowBuyLife(numLifeMissing.count, needDiamonds, () =>
                {
                    // Payment is checked again when the player confirms. If it fails, the player
                    // is sent to the lack-of-diamonds dialog, and this dialog is reopened
                    // afterwards.
                    if (!resourceManager.PayRes(needDiamonds))
                    {
                        ShowLackOfDiamonds(needDiamonds, () =>
                        {
                            ShowMissingLife(handler);
                        });
                        return;
                    }

                    // On success the missing lives are added and the day's fight counter is reset
                    // to zero. The user profile is then refreshed before the optional handler
                    // runs.
                    resourceManager.AddRes(numLifeMissing);
                    PersistenceManager.Instance.FightsToday = 0;
                    GameControl.Instance.ForceUpdateUserProfile();

                    if (handler != null)
                    {
                        handler();
                    }
            });
            }
            else
            {
                ShowLackOfDiamonds(needDiamonds, () =>
                {
                    ShowMissingLife(handler);
                });
            }
        });
    }

    public bool TryShowVideoBoost(ActivityData activityData)
    {
        // The offer applies only to short activities. For example, with MaxActivityBoostTime at
        // 300 seconds, an activity with 600 seconds left returns false and nothing is shown.
        if (activityData.RemainingTime.TotalSeconds > AdsController.Instance.config.MaxActivityBoostTime)
        {
            return false;
        }

        // Without a rewarded video ready the method also returns false, so the caller can fall
        // back to another dialog.
        if (!AdsController.Instance.IsRewardedVideoAvaible)
        {
            return false;
        }

        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        
        GameObject content = Instantiate(assetsStore.GetVideoBoost());
        GameObject button = assetsStore.GetVideoButton();
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_VIDEOBOOST_TITLE);
        modalPanel.Header.fontSize = 35;


        content.GetComponent<VideoBoostPanel>().Init(activityData);
        // The accept action belongs to VideoBoostPanel, which was initialised with the activity
        // just before. Returning true tells the caller a dialog is now showing.
        modalPanel.Show(content, button, content.GetComponent<VideoBoostPanel>().OnAccept);
        return true;
    }

    public bool TryShowVideoResource(List<Resource> price, UnityAction handler)
    {
        var resourceManager = ResourceManager.Instance;

        List<Resource> missingResources = resourceManager.CalculateMissingResources(price);
        // The video offer is used only when exactly one resource is missing, that shortfall equals
        // the configured MaxResourceReward exactly, and a video is ready. In every other case the
        // normal diamond dialog is shown instead and false is returned, so a false result still
        // means a dialog is on screen.
        if (missingResources.Count != 1 || missingResources[0].count != AdsController.Instance.config.MaxResourceReward || !AdsController.Instance.IsRewardedVideoAvaible)
        {
            ShowMissingResources(price, handler);
            return false;
        }

        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.GetVideoResource());
        Image resImage =
            content.GetComponentsInChildren<Image>()
                .First(img => img.gameObject.name == "ResourceImage");
        resImage.sprite = assetsStore.GetResSpriteByType(missingResources[0].type);

        GameObject button = assetsStore.GetVideoButton();
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_VIDEORESOURCE_TITLE);
        modalPanel.Header.fontSize = 35;


        modalPanel.Show(content, button, () =>
        {
            AdsController.Instance.ShowRewardedVideo(() =>
            {
                    // After a completed video the missing amount is credited and the full price
                    // paid, in the same order as the diamond flow, before the handler runs.
                    resourceManager.AddRes(missingResources);
                    resourceManager.PayRes(price);
                    handler();
            },
                () =>
                {
                    // If the video does not complete, the player falls back to the diamond
                    // purchase dialog for the same price and handler.
                    ShowMissingResources(price, handler);
                });
        });
        return true;
    }

    public bool TryShowVideoLife()
    {
        // The video life offer applies only when the player has exactly one life left and a video
        // is ready. Any other life count returns false without showing anything.
        if (ResourceManager.Instance.Life != 1 || !AdsController.Instance.IsRewardedVideoAvaible)
        {
            return false;
        }

        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.GetVideoLifeContent());
        GameObject button = assetsStore.GetVideoButton();
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_VIDEOLIFE_TITLE);
        modalPanel.Header.fontSize = 35;

        modalPanel.Show(content, button, () =>
        {
            AdsController.Instance.ShowRewardedVideo(() =>
            {
                // The configured number of lives is added after a completed video. No failure
                // callback is given, so an unfinished video just ends the flow.
                ResourceManager.Instance.AddRes(new Resource(ResourceType.LIFE, AdsController.Instance.config.VideoLifeReward));
            }, null);
        });
        return true;
    }
    
    public bool ShowChestInfo()
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.GetChestInfo());
        GameObject button = assetsStore.GetVideoButton();
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_CHESTINFO_TITLE);
        modalPanel.Header.fontSize = 35;
        modalPanel.ExpandContent(false, true);
        
        // The dialog's action button runs ChestInfoPanel.OnAccept. The method always returns true.
        modalPanel.Show(content, button, content.GetComponent<ChestInfoPanel>().OnAccept);
        return true;
    }

    public void ShowShopRewards(List<Resource> resources, UnityAction handler, bool several = false)
    {
		var localizationSystem = LocaleManager.Instance;

        // The several flag switches both the message and the header to the texts for multiple
        // purchases. No banner name is passed, so ShowRewards uses the shop entry banner.
        var message = several ? localizationSystem.Text(Txt.STR_SHOP_TEXT_4) : localizationSystem.Text(Txt.STR_SHOP_TEXT_1);
	    var header = several ? localizationSystem.Text(Txt.STR_SHOP_TEXT_5) : localizationSystem.Text(Txt.STR_SHOP_TEXT_2);

        ShowRewards(resources, handler, header, message, null);
    }
    
    public void ShowNewTerritoryRewards(List<Resource> resources, UnityAction handler)
    {
        var localizationSystem = LocaleManager.Instance;
        // Territory rewards reuse the quest reward layout with zero stars and a custom title and
        // button text.
        ShowQuestRewards(0, resources, handler, localizationSystem.StoryText(StoryTxt.STR_NEW_DISTRICT_POINT_AVAILABLE_TITLE), localizationSystem.StoryText(StoryTxt.STR_NEW_DISTRICT_POINT_OK_BTN));
    }

    public void ShowQuestRewards(int starCount, List<Resource> resources, UnityAction handler, string title = null, string buttonText = null, string message = null)
    {
        var localizationSystem = LocaleManager.Instance;

        var header = localizationSystem.StoryText(StoryTxt.STR_QUEST_COMPLETE_REWARD_TITLE);
        var btn = localizationSystem.StoryText(StoryTxt.STR_QUEST_REWARD_OK_BTN);

        GameObject content = Instantiate(AngoriaAssetsStore.GetQuestRewardPrefab());
        QuestRewardView rewardView = content.GetComponent<QuestRewardView>();
        // The title and button text given by the caller override the localized defaults. The
        // message parameter is not used by this method.
        if (title != null)
        {
            header = title;
        }
        if (buttonText != null)
        {
            btn = buttonText;
        }
        var modal = ModalPanel.Instance();
        var borderlessPanel = content.GetComponent<BorderlessPanel>();
        // Borderless mode is switched on before the content's close handler is wired and before
        // Show is called.
        modal.BorderlessWindow();
        borderlessPanel.SetCloseHandler(modal, btn, handler);
        rewardView.SetData(starCount, header, resources);

        modal.Show(content);
        // Listeners are cleared after Show, so anything registered on the close area up to that
        // point is dropped. Tapping outside then closes the modal and runs the optional handler.
        modal.CloseArea.onClick.RemoveAllListeners();
        modal.CloseArea.onClick.AddListener(() =>
        {
            modal.Close(true);
            if (handler != null)
            {
                handler();
            }

        });
    }

    public void ShowRewards(List<Resource> resources, UnityAction handler, string header, string message, string bannerSpriteName = null, string buttonText = null, GameObject resourcePrefab = null)
    {
		var localizationSystem = LocaleManager.Instance;

		GameObject content = Instantiate(AngoriaAssetsStore.GetRewardPrefab());
		RewardsView rewardView = content.GetComponent<RewardsView>();
	    BorderlessPanel borderlessPanel = content.GetComponent<BorderlessPanel>();
		var modalPanel = ModalPanel.Instance();

        // A custom resource prefab, when given, changes how each reward entry is drawn. Otherwise
        // the view's default is used.
        if (resourcePrefab == null)
        {
            rewardView.SetData(message, resources);
        }
        else
        {
            rewardView.SetData(message, resources, resourcePrefab);
        }
        
        // A null banner name selects the shop entry banner. Any other name is looked up in the
        // modal's banner set.
        rewardView.BannerSprite = bannerSpriteName == null ? modalPanel.ModalPanelElements.ShopEntryBanner : modalPanel.ModalPanelElements.GetBanner(bannerSpriteName);

	    // Reward prefabs that carry a BorderlessPanel get the borderless layout, with an
	    // uppercased header and button text and a close area that runs the handler. The method
	    // returns early in that case. Other prefabs fall through to the framed modal below.
	    if (borderlessPanel != null)
	    {
            borderlessPanel.SetCloseHandler(modalPanel, (buttonText ?? localizationSystem.Text(Txt.STR_SHOP_TEXT_3)).ToUpper(), handler);
            borderlessPanel.HeaderText = header.ToUpper();
            modalPanel.BorderlessWindow();
            modalPanel.Show(content);
            modalPanel.ClearAndSetCloseAreaHandler(handler);

			return;
	    }

        modalPanel.HideCloseButton();
        modalPanel.ExpandContent(true, true);
        modalPanel.HeaderText = header;
		// In the framed layout the close button is hidden, so the localized confirm button running
		// the handler is the only way out.
		modalPanel.Show(content, handler, localizationSystem.Text(Txt.STR_SHOP_TEXT_3));
    }

    public void ShowBankReward(List<Resource> resources)
    {
		var assetsStore = AngoriaAssetsStore;
		var modalPanel = ModalPanel.Instance();
		var localizationSystem = LocaleManager.Instance;

		GameObject content = Instantiate(assetsStore.GetBuyResFromBankInfo());
        RewardsView rewardView = content.GetComponent<RewardsView>();
        rewardView.SetData(localizationSystem.Text(Txt.STR_BANK_WIN_TXT), resources);

        modalPanel.HideCloseButton();
        modalPanel.ExpandContent(true, true);
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_BANK_WIN_HEADER);

        // The first Button found under the reward view is treated as the OK button, so the
        // prefab's button order matters.
        Button okButton = rewardView.transform.GetComponentInChildren<Button>();

        okButton.onClick.AddListener(() =>
        {
            modalPanel.Close(true);
        });

        modalPanel.Show(content);

        // The shop-entry sound plays after the dialog is shown. The two numbers are arguments to
        // AudioSystem.OnShopEntryOpen.
        AudioSystem.Instance.OnShopEntryOpen(2, 0.9f);
    }

    public void ShowMessage(string message, string title, UnityAction okayHandler = null)
    {
        // Passes null as the button text and forwards to the four-argument overload. Note that
        // this overload takes the message first, while the six-argument overload takes the header
        // first.
        ShowMessage(message, title, null, okayHandler);            
    }
    
    public void ShowMessage(string message, UnityAction okayHandler, UnityAction closeHandler)
    {
		var assetsStore = AngoriaAssetsStore;
		var modalPanel = ModalPanel.Instance();

        GameObject content = Instantiate(assetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = message;

        // The header is the fixed English word "Message" rather than a localized text. The named
        // closeHandler argument lets the close button carry its own action.
        modalPanel.HeaderText = "Message";
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content, okayHandler, closeHandler: closeHandler);
    }

    public void ShowErrorMessage(string message, string okayText, UnityAction handler, UnityAction closeHandler)
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();

        GameObject content = Instantiate(assetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = message;

        // Same layout as ShowMessage, with a fixed "Error" header and a caller-supplied confirm
        // button label.
        modalPanel.HeaderText = "Error";
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content, handler, okayText, closeHandler: closeHandler);
    }

    public void ShowMessage(string message, string title, string okayText, UnityAction handler = null)
    {
	    var assetsStore = AngoriaAssetsStore;
	    var modalPanel = ModalPanel.Instance();

		GameObject content = Instantiate(assetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = message;

        modalPanel.HeaderText = title;
        modalPanel.ExpandContent(true, true);
        // The title becomes the header. The handler is optional and runs from the button labelled
        // okayText.
        modalPanel.Show(content, handler, okayText);
    }

    public void ShowMessage(string header, string message, string okayText, UnityAction okHandler, string cancelText, UnityAction CancelHandler)
    {
        var assetsStore = AngoriaAssetsStore.Instance;
        var modalPanel = ModalPanel.Instance();

        GameObject content = Instantiate(assetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = message;

        modalPanel.HeaderText = header;
        modalPanel.ExpandContent(true, true);
        // The only message overload with two actions: the modal shows separate confirm and cancel
        // buttons, each with its own text and handler.
        modalPanel.Show(content, okHandler, okayText, CancelHandler, cancelText);
    }
    
    public void ShowUnderConstruction()
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(AngoriaAssetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = localizationSystem.Text(Txt.STR_WIN_UNDCONS_TEXT_1);

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_UNDCONS_TITLE);
        modalPanel.ExpandContent(true, true);
        // No handler is given, so the single localized button only dismisses the dialog.
        modalPanel.Show(content, localizationSystem.Text(Txt.STR_WIN_UNDCONS_BTN_1));
    }
    
    public void ShowInfoMessage(string header, string message, string okayText)
    {
        var modalPanel = ModalPanel.Instance();

        GameObject content = Instantiate(AngoriaAssetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = message;
        modalPanel.HeaderText = header;
        // Unlike the other message dialogs, this one does not call ExpandContent.
        modalPanel.Show(content, okayText);
    }

    public void ShowEnterName(UnityAction callback = null)
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetWelcomeContentPanel());
        ModalPanel modalPanel = ModalPanel.Instance();

        UserWelcomeView userWelcomeView = content.GetComponent<UserWelcomeView>();
        userWelcomeView.ModalPanel = modalPanel;
        // The view gets the modal and callback so it can close the dialog and report the entered
        // name itself.
        userWelcomeView.Callback = callback;

        var localizationSystem = LocaleManager.Instance;



        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_ENTNAME_TITLE).Replace("\n", string.Empty);
        // NoCloseHandler is set and the close button hidden, so the dialog can only be left
        // through the view's own okay button.
        modalPanel.NoCloseHandler = true;
        modalPanel.HideCloseButton();
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);

        // The view is stored so other code can reach the open name dialog through the
        // UserWelcomeView property.
        this.userWelcomeView = userWelcomeView;

        Button closeButton = this.userWelcomeView.okayButton;
        closeButton.onClick.AddListener(() =>
        {
            // On the first okay click every runtime listener on the button is removed, this one
            // included, and the stored view reference is cleared.
            closeButton.onClick.RemoveAllListeners();
            this.userWelcomeView = null;
        });
    }

    public void ShowAskFBLike(UnityAction action = null)
    {

        GameObject content = Instantiate(AngoriaAssetsStore.GetAskFbLikeContent());
        var localizationSystem = LocaleManager.Instance;

        ModalPanel modalPanel = ModalPanel.Instance();
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_FB_LIKE_HEADER);
        modalPanel.Header.fontSize = 33;

        var likeButton = AngoriaAssetsStore.GetAskFbLikeButton();
        // Both the button and the content show the same diamond reward constant. Find returns null
        // if the child path is missing, which would make the GetComponent call throw.
        likeButton.transform.Find("DiamondCount").GetComponent<Text>().text = SocialManager.NUM_DIAMONDS_FB_LIKE.ToString();
        content.transform.Find("InsideContainer/DiamondsCount").GetComponent<Text>().text = SocialManager.NUM_DIAMONDS_FB_LIKE.ToString();
        modalPanel.Show(content, likeButton, () =>
        {
            if (action != null)
            {
                // The optional action runs from the like button. The dialog itself performs no
                // Facebook request.
                action.Invoke();
            }

        });
    }

    public void ShowLoginFBWithReward(UnityAction action = null) 
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetFacebookLoginWithRewardContent());
        var localizationSystem = LocaleManager.Instance;

        ModalPanel modalPanel = ModalPanel.Instance();
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_FB_LOGIN_REWARD_HEADER);
        modalPanel.Header.fontSize = 33;

        var likeButton = AngoriaAssetsStore.Instance.GetFacebookLoginWithRewardButton();
        likeButton.transform.Find("DiamondCount").GetComponent<Text>().text = SocialManager.NUM_DIAMONDS_FIRST_LOGIN.ToString();
        // The same pattern as the like dialog, but the counts show the first-login reward.
        content.transform.Find("InsideContainer/DiamondsCount").GetComponent<Text>().text = SocialManager.NUM_DIAMONDS_FIRST_LOGIN.ToString();
        modalPanel.Show(content, likeButton, () =>
        {
            if (action != null)
            {
                action.Invoke();
            }

        });
    }


    public void ShowNeedHireUnit()
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(AngoriaAssetsStore.GetMessagePrefab());
        GameObject button = AngoriaAssetsStore.GetHireOpenButton();

        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = localizationSystem.Text(Txt.STR_WIN_RECUN_TEXT_1);

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_RECUN_TITLE);
        modalPanel.HideCloseButton();
        modalPanel.ExpandContent(true, true);
        // The button's own prefab decides what it opens. The handler passed to Show is empty, and
        // the close button is hidden.
        modalPanel.Show(content, button, () => { });
    }

    public void ShowHireUnitInfo(UnitData unit)
    {
        // A null unit leaves the method without any dialog.
        if (unit == null)
        {
            return;
        }
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        var unitManager = UnitManager.Instance;


        GameObject content = Instantiate(assetsStore.GetHireUnitInfoPrefab());

        UnitFullInfoView unitInfoView = content.GetComponent<UnitFullInfoView>();
        unitInfoView.SetData(unit);
        // CanHireUnit selects which variant of the large avatar sprite is used.
        unitInfoView.unitDescriptionView.bigAvatar.sprite = assetsStore.GetHireUnitBigAvatar(unit.Type.iconSpriteName, unitManager.CanHireUnit(unit));

        // The unit type's name field is a localization key, turned into display text for the
        // header.
        modalPanel.HeaderText = localizationSystem.Text(unit.Type.name);
        modalPanel.Show(content);
    }

    public void ShowUnitInfo(UnitData uData)
    {
        if (uData == null)
        {
            return;
        }
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.GetUnitInfoPrefab());

        UnitFullInfoView unitInfoView = content.GetComponent<UnitFullInfoView>();
        unitInfoView.SetData(uData);

        modalPanel.HeaderText = localizationSystem.Text(uData.Type.name);
        modalPanel.Show(content);
    }

    public void ShowRanksInfo()
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

            GameObject content = Instantiate(assetsStore.GetHireRanksInfoPrefab());
            modalPanel.HeaderText = localizationSystem.Text(Txt.STR_REC_TEXT_7);
            modalPanel.ExpandContent(false, true);
            modalPanel.Show(content);
    }
    
    public void ShowUserTeam(AnyUser user)
    {
        var assetsStore = AngoriaAssetsStore.Instance;
        var modalPanel = ModalPanel.Instance();


        GameObject shortInfo = assetsStore.GetUserShortInfo();
        GameObject content = Instantiate(assetsStore.GetTeamInfoContentPrefab());

        content.GetComponent<PlayerTeamView>().SetData(user);

        // A short user-info view replaces the normal text header. It is filled with the same user
        // as the team content.
        modalPanel.CustomHeader = shortInfo;
        modalPanel.CustomHeader.GetComponent<UserShortInfoView>().SetData(user);
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);
    }

    public void ShowTrainingDone(UnitData uData)
    {
        var localizationSystem = LocaleManager.Instance;
        var modalPanel = ModalPanel.Instance();

        // The default action, used when Facebook is already logged in, posts the trained unit with
        // the share flag true and closes the modal.
        UnityAction callback = () =>
        {
            SocialManager.Instance.FBPostUnitTrained(localizationSystem.Text(uData.Type.name), uData.Level, uData.Type.iconSpriteName, true);
            modalPanel.Close(false);
        };


        // When not logged in, the button first runs the login. On success the same button
        // container gets a share button that posts and closes. On any other result the modal just
        // closes.
        if (!SocialManager.Instance.FBIsLoggedIn())
        {
            callback = () =>
            {
                SocialManager.Instance.FBLogin((result) =>
                {
                    if (result == FBLoginResult.SUCCESS)
                    {
                        GameObject fbPrefab = Resources.Load("Prefabs/UI/Facebook/FacebookButton") as GameObject;
                        modalPanel.ChangeButtonInContainer(modalPanel.ModalPanelElements.YesButtonContainer, fbPrefab, () =>
                        {
                            SocialManager.Instance.FBPostUnitTrained(localizationSystem.Text(uData.Type.name), uData.Level, uData.Type.iconSpriteName, true);
                            modalPanel.Close(false);
                        }, GetFacebookButtonText());
                        FBFirstLoginStickerView.HideInScene();
                    }
                    else
                    {
                        modalPanel.Close(false);
                    }
                });
            };
        }

        // Closing through the shared close button also posts, but with the share flag false. This
        // listener is added to the modal's close button before the dialog is built.
        ModalPanel.Instance().CloseButton.onClick.AddListener(() =>
        {
            SocialManager.Instance.FBPostUnitTrained(localizationSystem.Text(uData.Type.name), uData.Level, uData.Type.iconSpriteName, false);
        });

        // The public overload only supplies the header and the Facebook-aware action. The layout
        // is built by the private overload.
        ShowTrainingDone(uData,
            localizationSystem.Text(Txt.STR_TRA_WIN_TITLE),
            callback);
    }

    public void ShowHiringDone(UnitData uData)
    {
        var localizationSystem = LocaleManager.Instance;
        var modalPanel = ModalPanel.Instance();

        // Mirrors ShowTrainingDone but posts a hire event, which carries no level, and uses the
        // recruiting header.
        UnityAction callback = () =>
        {
            SocialManager.Instance.FBPostUnitHired(localizationSystem.Text(uData.Type.name), uData.Type.iconSpriteName, true);
            modalPanel.Close(false);
        };


        if (!SocialManager.Instance.FBIsLoggedIn())
        {
            callback = () =>
            {
                SocialManager.Instance.FBLogin((result) =>
                {
                    if (result == FBLoginResult.SUCCESS)
                    {
                        GameObject fbPrefab = Resources.Load("Prefabs/UI/Facebook/FacebookButton") as GameObject;
                        modalPanel.ChangeButtonInContainer(modalPanel.ModalPanelElements.YesButtonContainer, fbPrefab, () =>
                        {
                            SocialManager.Instance.FBPostUnitHired(localizationSystem.Text(uData.Type.name), uData.Type.iconSpriteName, true);
                            modalPanel.Close(false);
                        }, GetFacebookButtonText());
                        FBFirstLoginStickerView.HideInScene();
                    }
                    else
                    {
                        modalPanel.Close(false);
                    }
                });
            };
        }

        ModalPanel.Instance().CloseButton.onClick.AddListener(() =>
        {
            SocialManager.Instance.FBPostUnitHired(localizationSystem.Text(uData.Type.name), uData.Type.iconSpriteName, false);
        });

        // Hiring reuses the training-done layout with a different header text.
        ShowTrainingDone(uData,
            localizationSystem.Text(Txt.STR_REC_WIN_TITLE),
            callback);
    }

    private void ShowTrainingDone(UnitData uData, string headerText, UnityAction buttonHandler)
    {
        // While the tutorial runs, nothing is shown. Listeners already attached by the callers
        // remain on the close button.
        if (GameControl.Instance.TutorialInAction)
        {
            return;
        }
        var modalPanel = ModalPanel.Instance();
        GameObject content = Instantiate(AngoriaAssetsStore.GetTrainingDoneContent());

        UnitShortView unitView = content.GetComponent<UnitShortView>();
        BorderlessPanel panel = content.GetComponent<BorderlessPanel>();
        

        panel.header.text = headerText;
        unitView.SetData(uData);

        modalPanel.BorderlessWindow();

        // NoCloseHandler is set before the dialog is shown, together with the borderless layout.
        modalPanel.NoCloseHandler = true;
        GameObject facebookButton = null;
        // Players who have logged in to Facebook before get the share button with its login or
        // share text. Others get the reward login button with the first-login diamond count.
        if (PersistenceManager.Instance.GetIsFBLoggedInBefore())
        {
            facebookButton = AngoriaAssetsStore.GetFacebookButtonPrefab();
            facebookButton.transform.Find("Text").GetComponent<Text>().text = GetFacebookButtonText();
        }
        else
        {
            facebookButton = AngoriaAssetsStore.GetFacebookLoginWithRewardButton();
            facebookButton.transform.Find("DiamondCount").GetComponent<Text>().text = SocialManager.NUM_DIAMONDS_FIRST_LOGIN.ToString();
        }
        // The same action is attached through the borderless panel and passed to Show with the
        // same button.
        panel.SetCloseHandler(modalPanel, facebookButton, GetFacebookButtonText(), buttonHandler);
        
        modalPanel.Show(content, facebookButton, buttonHandler);
    }

    public void OpenCreateMagicPanel()
    {
        var prefab = LoadAndAddPrefab(magicCreatePanelPath);
        // SetOpenSubpanel is called while the panel is still inactive, before OpenPanel activates
        // it and pushes it on the stack.
        prefab.GetComponent<CreateMagicPanel>().SetOpenSubpanel();
        OpenPanel(prefab);
    }

    public void OpenCantCreateMagicPopup()
    {
        // The popup is based on the current magic production activity, looked up by type.
        ActivityData magicProdActivityData =
            ActivityManager.Instance.GetActivityDataByType(ActivityType.MAGIC_PRODUCTION);

        GameObject content = Instantiate(AngoriaAssetsStore.GetCantCreateMagicContent());

        Text hoursMinutesSeconds =
            content.transform.Find("TimePanel/TimeTextContainer/TimeText").GetComponent<Text>();
        // Each field is zero-padded to two digits. For example, 1 h 5 min 9 s becomes "01:05:09".
        // TimeSpan.Hours runs from 0 to 23, so whole days are not shown.
        hoursMinutesSeconds.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
            magicProdActivityData.RemainingTime.Hours,
            magicProdActivityData.RemainingTime.Minutes,
            magicProdActivityData.RemainingTime.Seconds);

        MagicProdEntry magicProdInfo =
            MagicCreationManager.Instance.GetMagicProdInfoByUniqueId(magicProdActivityData.requireId);
        // The acceleration price is looked up from the production entry that belongs to the
        // activity's requireId.
        Resource accelerationPrice = ActivityManager.Instance.GetGemsForAcceleration(magicProdInfo);

        ModalPanel modalPanel = ModalPanel.Instance();
        Button accelerateButton = content.transform.Find("InstantButton").GetComponent<Button>();
        // Listeners are cleared before the speed-up action is attached, so repeated use of the
        // prefab does not stack actions. Clicking closes the modal first and then attempts the
        // paid speed-up.
        accelerateButton.onClick.RemoveAllListeners();
        accelerateButton.onClick.AddListener(() =>
        {
            modalPanel.Close(true);
            UIManager.Instance.AccelerateMagicCreation(magicProdInfo);
        });
        content.transform.Find("InstantButton/PriceContainerPanel/InstantCostText").GetComponent<Text>().text =
            accelerationPrice.count.ToString();

        modalPanel.HeaderText = LocaleManager.Instance.Text(Txt.STR_MAGIC_CANT_CREATE_HEADER);
        modalPanel.Header.fontSize = 35;
        ModalPanel.Instance().Show(content);

        // The countdown runs as a coroutine on this persistent manager and is keyed by the
        // activity id, not by the ActivityData captured above.
        StartCoroutine(UpdateTimer(hoursMinutesSeconds, magicProdActivityData.requireId));
    }

    private IEnumerator UpdateTimer(Text timerLabel, string activityId)
    {
        // The label is refreshed about once per second while it is active in the hierarchy. The
        // loop ends as soon as the label is hidden or the activity is gone.
        while (timerLabel.gameObject.activeInHierarchy)
        {
            ActivityData magicProdActivityData = ActivityManager.Instance.GetActivityData(activityId);
            // A finished creation has left the current activities, and its countdown ends.
            if (magicProdActivityData == null)
            {
                yield break;
            }
            timerLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                magicProdActivityData.RemainingTime.Hours,
                magicProdActivityData.RemainingTime.Minutes,
                magicProdActivityData.RemainingTime.Seconds);
            yield return new WaitForSeconds(1);
        }
    }

    public void ShowMissingResourcesForMagicCreation(List<Resource> price, UnityAction handler)
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        var resourceManager = ResourceManager.Instance;

        // Same purchase flow as ShowMissingResources, but with the magic-specific content prefab
        // and false as the third SetData argument. No diamond spend is logged here.
        GameObject content = Instantiate(assetsStore.GetMissingMagicResources());
        List<Resource> missingResources = resourceManager.CalculateMissingResources(price);
        Resource needDiamonds = resourceManager.CalculateDiamondsForPrice(missingResources);

        // Set Header
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_NORES_TITLE);
        modalPanel.Header.fontSize = 35;

        // Set Content
        MissingResourcesView missingResourcesView = content.GetComponent<MissingResourcesView>();
        missingResourcesView.SetData(localizationSystem.Text(Txt.STR_WIN_NORES_TEXT_1), missingResources, false);
        SpendingResourcesView spendingResourcesView = missingResourcesView.spendingButtonPrefab.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(needDiamonds);
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_ADV_BTN_3);

        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content, missingResourcesView.spendingButtonPrefab, () =>
        {
            // A failed diamond payment opens the lack-of-diamonds dialog. The handler is skipped.
            if (!resourceManager.PayRes(needDiamonds))
            {
                ShowLackOfDiamonds(needDiamonds);
                return;
            }

            // The shortfall is credited before the full price is taken, in the same order as the
            // general missing-resources flow.
            resourceManager.AddRes(missingResources);
            resourceManager.PayRes(price);

            handler();
        });
    }

    public void ShowMagicGiftReceived(List<Resource> gifts)
    {
        // The drop is logged before the dialog opens, whether or not the player dismisses it.
        AnalyticsManager.Instance.LogFriendDrop(gifts);

        // The gift dialog passes an empty message and an empty handler. "Gift" is the banner name
        // looked up by ShowRewards.
        ShowRewards(gifts, () =>
        {
        }, LocaleManager.Instance.Text(Txt.STR_MAGIC_GIFT_DIALOG_HEADER), string.Empty, "Gift", LocaleManager.Instance.Text(Txt.STR_MAGIC_GIFT_DIALOG_CONT_BUTTON));
    }

    public void ShowSendMagicGiftLimitReached()
    {
	    var assetsStore = AngoriaAssetsStore;
	    var modalPanel = ModalPanel.Instance();
	    var localizationSystem = LocaleManager.Instance;

		GameObject content = Instantiate(assetsStore.GetSendMagicReachLimitPanel());
		modalPanel.HeaderText = localizationSystem.Text(Txt.STR_MAGIC_SEND_DIALOG_MAX_LIMIT_HEADER);
        modalPanel.Header.fontSize = 35;
        // A single localized button only dismisses the dialog.
        ModalPanel.Instance().Show(content, localizationSystem.Text(Txt.STR_MAGIC_SEND_DIALOG_MAX_LIMIT_BUTTON));
    }

    public void ShowAccelerateMagicCreation(MagicProdEntry magicProdInfo)
    {
	    var assetsStore = AngoriaAssetsStore;
	    var modalPanel = ModalPanel.Instance();
	    var localizationSystem = LocaleManager.Instance;


		// The magic speed-up reuses the unit acceleration content. The unit text pieces are filled
		// with the magic reward name in quotes, and the closing piece is empty.
		GameObject content = Instantiate(assetsStore.AccelerateAnotherUnitModalContent());
		GameObject button = assetsStore.GetSpendingResourceButton();

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_MAGIC_ACCELERATE_HEADER);
        Resource resPrice = ActivityManager.Instance.GetGemsForAcceleration(magicProdInfo);
        
        AccelerateInfoView accelerateInfoView = content.GetComponent<AccelerateInfoView>();
        accelerateInfoView.unitFirstPart.text = localizationSystem.Text(Txt.STR_MAGIC_ACCELERATE_TEXT1) + " ";
        accelerateInfoView.unitNamePart.text = "\"" + magicProdInfo.reward.Name + "\"";
        accelerateInfoView.unitSecondClosePart.text = string.Empty;
        accelerateInfoView.gemsText.text = localizationSystem.Text(Txt.STR_MAGIC_ACCELERATE_TEXT2) + " ";
        accelerateInfoView.gemsCountText.text = resPrice.count.ToString();
        // The progress panel is tied to whichever MAGIC_PRODUCTION activity is current, found by
        // type, not to the magicProdInfo passed in. It is left untouched when no such activity
        // exists.
        ActivityData activityData =
            ActivityManager.Instance.GetActivityDataByType(ActivityType.MAGIC_PRODUCTION);

        if (activityData != null)
        {
            accelerateInfoView.trainingProcessPanel.SetData(activityData.requireId);
        }

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(resPrice);
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_MAGIC_ACCELERATE_BUTTON);

        // Both the accept and close handlers clear currentAccelerateModalPanel. Accepting then
        // performs the paid speed-up.
        modalPanel.Show(content, button, () =>
        {
            currentAccelerateModalPanel = null;
            AccelerateMagicCreation(magicProdInfo);
        }, () =>
        {
            currentAccelerateModalPanel = null;
        });

        // The reference is stored after Show, so a later finish event can close this dialog.
        currentAccelerateModalPanel = modalPanel;
    }

    public void ShowAccelerateCurrentUnit(UnitData uData)
    {
        // The current-unit and another-unit variants differ only in the three localized texts
        // passed on.
        ShowAccelerateUnit(uData,
            Txt.STR_WIN_SPUPTRA_TITLE,
            Txt.STR_WIN_SPUPTRA_TEXT_1,
            Txt.STR_WIN_SPUPTRA_BTN_1);
    }

    public void ShowAccelerateAnotherUnit(UnitData uData)
    {
        ShowAccelerateUnit(uData,
            Txt.STR_TRA_TEXT_9,
            Txt.STR_TRA_TEXT_10,
            Txt.STR_TRA_BTN_3);
    }
    
    private void ShowAccelerateUnit(UnitData uData, Txt headerText, Txt contentText, Txt buttonText)
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;


        GameObject content = Instantiate(assetsStore.AccelerateAnotherUnitModalContent());
        GameObject button = assetsStore.GetSpendingResourceButton();
        Resource resPrice = ActivityManager.Instance.GetGemsForAcceleration(uData);

        modalPanel.HeaderText = localizationSystem.Text(headerText);
        AccelerateInfoView accelerateInfoView = content.GetComponent<AccelerateInfoView>();
        
        string fullAnotherUnitText = localizationSystem.Text(contentText);
        // The localized template is taken apart to surround the unit name with separate text
        // fields. Quotes are removed, the text is cut at the first "." into a unit sentence and a
        // gem sentence, and the unit sentence is split around "{0}". For example, 'Speed up "{0}"
        // now. Costs {1}' gives "Speed up " and " now" around the name, and the gem text " Costs
        // ".
        fullAnotherUnitText = fullAnotherUnitText.Replace("\"", string.Empty);
        int gemsPartStart = fullAnotherUnitText.IndexOf(".", StringComparison.Ordinal);
        string anotherUnitText = fullAnotherUnitText.Substring(0, gemsPartStart);
        // The template must contain a "." with "{0}" before it and a "{" after it. Without them,
        // Substring gets -1 and throws ArgumentOutOfRangeException, or the missing second split
        // part throws IndexOutOfRangeException.
        string[] parsedUnitText = anotherUnitText.Split(new [] { "{0}" }, StringSplitOptions.None);
        accelerateInfoView.unitFirstPart.text = parsedUnitText[0];
        accelerateInfoView.unitNamePart.text = localizationSystem.Text(uData.Type.name);
        accelerateInfoView.unitSecondClosePart.text = parsedUnitText[1];

        string gemsPartText = fullAnotherUnitText.Substring(gemsPartStart + 1, fullAnotherUnitText.Length - gemsPartStart - 1);
        accelerateInfoView.gemsText.text = gemsPartText.Substring(0, gemsPartText.IndexOf("{", StringComparison.Ordinal));

        accelerateInfoView.gemsCountText.text = resPrice.count.ToString();
        // The progress panel is bound to the unit's own training activity when one exists.
        ActivityData activityData =
            ActivityManager.Instance.GetActivityDataForUnit(uData);

        if (activityData != null)
        {
            accelerateInfoView.trainingProcessPanel.SetData(activityData.requireId);
        }

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(resPrice);
        spendingResourcesView.headerText.text = localizationSystem.Text(buttonText);

        // During the tutorial the close button is hidden, so the speed-up button is the only way
        // out.
        if (GameControl.Instance.TutorialInAction)
        {
            modalPanel.HideCloseButton();
        }

        // Accepting or closing clears the stored modal. Accepting then runs AccelerateUnit, which
        // checks again that the unit is still training.
        modalPanel.Show(content, button, () =>
        {
            currentAccelerateModalPanel = null;
            AccelerateUnit(uData);
        }, () =>
        {
            currentAccelerateModalPanel = null;
        });

        currentAccelerateModalPanel = modalPanel;
    }

    public void ShowInstantTrainUnit(UnitData uData)
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;


        GameObject content = Instantiate(assetsStore.AccelerateCurrentUnitModalContent());
        GameObject button = assetsStore.GetSpendingResourceButton();
        // The instant price comes from the next level's data, not from the acceleration formula.
        Resource resPrice = uData.NextUnitLevelData.InstantDiamonds;

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_INSTRA_TITLE);
        InstantInfoView instantInfoView = content.GetComponent<InstantInfoView>();

        string fullInstantText = localizationSystem.Text(Txt.STR_WIN_INSTRA_TEXT_1);
        // The localized text is cut just before "{1}", and that part is split around "{0}" for the
        // unit name. For example, "Train {0} now for {1}" gives "Train " and " now for ". The
        // template must contain "{1}" after "{0}" or Substring and the index lookup throw.
        int instantUnitStart = fullInstantText.IndexOf("{1}", StringComparison.Ordinal);
        string instantUnitText = fullInstantText.Substring(0, instantUnitStart);

        string[] parsedUnitText = instantUnitText.Split(new[] { "{0}" }, StringSplitOptions.None);
        instantInfoView.unitFirstPart.text = parsedUnitText[0];
        instantInfoView.unitNamePart.text = localizationSystem.Text(uData.Type.name);
        instantInfoView.unitSecondClosePart.text = parsedUnitText[1];

        instantInfoView.gemsCountText.text = resPrice.count.ToString();

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(resPrice);
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_WIN_INSTRA_BTN_1);

        // Both ExpandContent flags are false here, unlike most other dialogs.
        modalPanel.ExpandContent(false, false);
        modalPanel.Show(content, button, () =>
        {
            InstantUpgradeUnit(uData);            
        });
    }

    public void ShowBuyLife(int numLifes, Resource payGems, UnityAction handler)
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.BuyLifesModalContent());
        GameObject button = assetsStore.GetSpendingResourceButton();

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_BUY_LIFE_TITLE);

        BuyLifeModalContent buyLifeContent = content.GetComponent<BuyLifeModalContent>();
        string fullText = localizationSystem.Text(Txt.STR_BUY_LIFE_TEXT);

        // The text is split around "{0}", and the three characters of that placeholder are
        // skipped. The second part is then cut at the next "{". For example, "Buy {0} lives for
        // {1} gems" gives "Buy " and " lives for ", with the counts in their own fields.
        int lifeStartIndx = fullText.IndexOf("{0}", StringComparison.Ordinal);
        buyLifeContent.firstPartText.text = fullText.Substring(0, lifeStartIndx);
        buyLifeContent.lifeCountText.text = numLifes.ToString();

        string secondPart = fullText.Substring(lifeStartIndx + 3, fullText.Length - lifeStartIndx - 3);
        buyLifeContent.secondPartText.text = secondPart.Substring(0, secondPart.IndexOf("{", StringComparison.Ordinal));
        buyLifeContent.diamondCountText.text = payGems.count.ToString();

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(payGems);
        spendingResourcesView.headerText.text = localizationSystem.Text(Txt.STR_BUY_LIFE_BTN);

        // The caller's handler is run by the spend button as given. Payment is left to that
        // handler, as ShowMissingLife does.
        modalPanel.Show(content, button, handler);
    }

    private void AccelerateUnit(UnitData uData)
    {
        // The price is calculated before the training check, but diamonds are only taken once the
        // unit is confirmed to be training.
        Resource resPrice = ActivityManager.Instance.GetGemsForAcceleration(uData);

        if (!ActivityManager.Instance.IsUnitOnTraining(uData))
        {
            return;
        }

        // If payment fails the player is sent to the lack-of-diamonds dialog, and training
        // continues untouched.
        if (!ResourceManager.Instance.PayRes(resPrice))
        {
            ShowLackOfDiamonds(resPrice);

            return;
        }

        ActivityData activityData = ActivityManager.Instance.GetActivityDataForUnit(uData);
        // The activity data is read before FinishTraining. The logged value is the remaining time
        // in whole minutes. For example, 25% complete on a 3600 s activity gives round(0.75 × 3600
        // / 60) = 45.
        AnalyticsManager.Instance.LogSpeedUpEvent("lvlup", Mathf.RoundToInt((1.0f - activityData.PercentageComplete) * activityData.DurationInSec / 60.0f));
        ActivityManager.Instance.FinishTraining(uData);
        AnalyticsManager.Instance.LogLevelUpEvent(uData.id, uData.Level, uData.Rank, false);
        AnalyticsManager.Instance.LogGemSpend(GemSpendType.SPEED_UP, resPrice.count);
    }

    private void InstantUpgradeUnit(UnitData uData)
    {
        // Instant upgrade applies only to a unit that is not already training. Units in training
        // are handled by AccelerateUnit.
        if (ActivityManager.Instance.IsUnitOnTraining(uData))
        {
            return;
        }

        Resource resPrice = uData.NextUnitLevelData.InstantDiamonds;

        if (!ResourceManager.Instance.PayRes(resPrice))
        {
            ShowLackOfDiamonds(resPrice);
            return;
        }

        // The level-up is carried out by starting a training activity and finishing it
        // immediately, after the diamonds have been taken.
        ActivityManager.Instance.StartTraining(uData.uid);
        ActivityManager.Instance.FinishTraining(uData);
        AnalyticsManager.Instance.LogLevelUpEvent(uData.Type.id, uData.Level, uData.Rank, true);
        AnalyticsManager.Instance.LogGemSpend(GemSpendType.INST_LVLUP, resPrice.count);
    }

    public void AccelerateMagicCreation(MagicProdEntry magicProdInfo)
    {
	    Resource resPrice = ActivityManager.Instance.GetGemsForAcceleration(magicProdInfo);

        // Nothing happens if the creation has already finished and left the current activities. No
        // diamonds are charged in that case.
        if (ActivityManager.Instance.GetActivityData(magicProdInfo.uniqueId) == null)
        {
            return;
        }

        if (!ResourceManager.Instance.PayRes(resPrice))
        {
            ShowLackOfDiamonds(resPrice);

            return;
        }

        ActivityData activityData = ActivityManager.Instance.GetActivityData(magicProdInfo.uniqueId);
        // Remaining minutes are logged the same way as in AccelerateUnit, read before
        // FinishMagicCreation is called.
        AnalyticsManager.Instance.LogSpeedUpEvent("mag", Mathf.RoundToInt((1.0f - activityData.PercentageComplete) * activityData.DurationInSec / 60.0f));
        ActivityManager.Instance.FinishMagicCreation(magicProdInfo.uniqueId);
        AnalyticsManager.Instance.LogGemSpend(GemSpendType.SPEED_UP, resPrice.count);
    }

    public void ShowResourceInfo(ResourceType resourceType)
    {
        var assetsStore = AngoriaAssetsStore.Instance;
        var modalPanel = ModalPanel.Instance();

        GameObject content = Instantiate(assetsStore.GetResourceContainerInfo());
        // A zero-count resource is built only to give the view and header the type's name and
        // details.
        var resource = new Resource(resourceType, 0);
        content.GetComponent<ResourceView>().SetData(resource);
        modalPanel.HeaderText = resource.Name;
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);
    }
    
    public void ShowResourcesInfo()
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.GetResourceContainerInfo());
        ResourceView view = content.GetComponent<ResourceView>();
        // The shared resource info content is reused with the PIRIT drop sprite and a localized
        // description instead of a single resource's data.
        view.icon.sprite = AngoriaAssetsStore.Instance.GetPossibleDropResourceSprite(ResourceType.PIRIT);
        view.description.text = localizationSystem.Text(Txt.STR_INV_TEXT_22);
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_INV_BTN_1);
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);
    }

    public void ShowBattleHelp()
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        
        GameObject content = Instantiate(assetsStore.GetBattleHelp());
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_BATHELP_TITLE);
        modalPanel.ExpandContent(false, true);
        modalPanel.Show(content);
    }

    public void ShowCurrentTechWorks(TimeSpan leftTime)
    {
        // Current maintenance quits the application when its button is pressed.
        ShowTechWorks(Tech_Txt.TECH_WORKS_HEADER, Tech_Txt.TECH_WORKS_MESSAGE_CURRENT, Tech_Txt.QUIT, leftTime, Quit);
    }

    public void ShowFutureTechWorks(TimeSpan leftTime)
    {
        // Future maintenance passes no handler, so the button only dismisses the dialog and the
        // game continues.
        ShowTechWorks(Tech_Txt.TECH_WORKS_HEADER, Tech_Txt.TECH_WORKS_MESSAGE_FUTURE, Tech_Txt.CONTINUE, leftTime);
    }

    private void ShowTechWorks(Tech_Txt header, Tech_Txt message, Tech_Txt buttonText, TimeSpan leftTime, UnityAction handler = null, bool offTimer = false)
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(AngoriaAssetsStore.TechWorksModalContent());
        
        modalPanel.HeaderText = localizationSystem.TechText(header);

        modalPanel.HideCloseButton();
        // NoCloseHandler is set only when a handler is given. The close button is hidden in every
        // case, so the dialog can only be left through its single button.
        modalPanel.NoCloseHandler = !(handler == null);

        if(handler == null)
            modalPanel.Show(content, localizationSystem.TechText(buttonText));
        else
            modalPanel.Show(content, handler, localizationSystem.TechText(buttonText));
        
        // The view is filled after Show with the message and countdown. offTimer turns the
        // countdown off, as the time warning does.
        TechWorksView view = content.GetComponent<TechWorksView>();

        view.SetData(localizationSystem.TechText(message), leftTime);
        view.TurnOffTimer(offTimer);
    }


    public void ShowTimeWarning(TimeSpan leftTime)
    {
        // A wrong device time reuses the maintenance dialog, with a quit button and the timer
        // turned off.
        ShowTechWorks(Tech_Txt.WRONG_TIME_HEADER, Tech_Txt.WRONG_TIME_MESSAGE, Tech_Txt.QUIT, leftTime, Quit, true);
    }

    public void ShowSettings()
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        var content = Instantiate(AngoriaAssetsStore.SettingsContent());

        // Players who are not logged in and have never logged in see the reward login button in
        // place of the normal Facebook button, with the first-login diamond count.
        if (!SocialManager.Instance.FBIsLoggedIn() && ! PersistenceManager.Instance.GetIsFBLoggedInBefore())
        {
            content.transform.Find("FacebookSettings/Button").gameObject.SetActive(false);
            GameObject fbRewardButton = content.transform.Find("FacebookSettings/ButtonReward").gameObject;
            fbRewardButton.SetActive(true);
            fbRewardButton.transform.Find("DiamondCount").GetComponent<Text>().text = SocialManager.NUM_DIAMONDS_FIRST_LOGIN.ToString();
            var button = fbRewardButton.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                SocialManager.Instance.FBLogin((result) =>
                {
                    if (result != FBLoginResult.SUCCESS)
                    {
                        return;
                    }

                    // After a successful login the normal Facebook button comes back and the
                    // reward button is hidden. The first-login sticker is also removed from the
                    // scene.
                    content.transform.Find("FacebookSettings/Button").gameObject.SetActive(true);
                    content.transform.Find("FacebookSettings/ButtonReward").gameObject.SetActive(false);
                    FBFirstLoginStickerView.HideInScene();
                });
            });
        }

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_SETTINGS_HEADER);
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);
    }

    public void ShowChooseLanguage()
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        var content = Instantiate(AngoriaAssetsStore.ChooseLanguagePanel());

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_LANGUAGE_HEADER);
        modalPanel.ExpandContent(false, true);
        modalPanel.Show(content);
    }

    public void ShowChangeLanguage(SystemLanguage language)
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        
        GameObject content = Instantiate(AngoriaAssetsStore.GetMessagePrefab());
        Text contentText = content.GetComponentInChildren<Text>();
        contentText.text = localizationSystem.Text(Txt.STR_WIN_LANGUAGE_MESSAGE);

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_WIN_LANGUAGE_HEADER);
        modalPanel.ExpandContent(true, true);
        // The first action is empty and carries the cancel label. The second carries the change
        // label; it does nothing if the language is already selected, and otherwise saves the new
        // language and restarts the game.
        modalPanel.Show(content, () => { }, localizationSystem.Text(Txt.STR_WIN_LANGUAGE_CANCEL_BTN), () => 
        {
            if (PersistenceManager.Instance.Language == language)
            {
                return;
            }

            PersistenceManager.Instance.Language = language;
            GameControl.Instance.RestartGame();
        }, localizationSystem.Text(Txt.STR_WIN_LANGUAGE_CHANGE_BTN));
    }

    public void ShowFeedback()
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        var content = Instantiate(AngoriaAssetsStore.FeedbackPanel());
        var feedbackView = content.GetComponent<FeedbackView>();
        feedbackView.ModalPanel = modalPanel;

        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_FEEDBACK_HEADER);
        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);
    }

    public void ShowUpdateVersion()
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        var content = Instantiate(AngoriaAssetsStore.GetMessagePrefab());
        var contentText = content.GetComponentInChildren<Text>();
        contentText.text = localizationSystem.TechText(Tech_Txt.UPDATE_VERSION_MESSAGE);

        modalPanel.HeaderText = localizationSystem.TechText(Tech_Txt.UPDATE_VERSION_HEADER);
        modalPanel.ExpandContent(true, true);
        // The confirm button opens the store page for the application. Quit is passed as the last
        // Show argument, and the cancel slot gets a null handler with empty text.
        modalPanel.Show(content, () =>
        {
            Application.OpenURL("market://details?id=com.alvevo.angoria");
        }, localizationSystem.TechText(Tech_Txt.UPDATE_VERSION_BUTTON), null, string.Empty, Quit);
    }

    public void ShowLeaguesInfo()
    {
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.GetLeaguesInfoPrefab());
        modalPanel.HeaderText = localizationSystem.Text(Txt.STR_LEAGUE_WIN_INFO_HEADER);
        modalPanel.Header.fontSize = 35;
        modalPanel.ExpandContent(false, true);

        modalPanel.Show(content);
    }

    public void ShowToNextLeague(LeagueEntryData league)
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetToNextLeaguePrefab());
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        modalPanel.HeaderText = LocaleManager.Instance.Text(Txt.STR_LEAGUE_WIN_INFO_HEADER);
        modalPanel.ExpandContent(true, true);
        LeagueView view = content.GetComponent<LeagueView>();
        view.SetData(league);
        // Join rewards are credited as soon as the dialog is built, before the player reacts to
        // it.
        ResourceManager.Instance.AddRes(league.joinRewards);

        modalPanel.NoCloseHandler = true;
        // Closing through the close button posts the league change with the share flag false.
        modalPanel.CloseButton.onClick.AddListener(() =>
        {
            SocialManager.Instance.FBPostNextLeague(localizationSystem.Text(league.name), league.name, false, null);
        });
        // The action button shares when already logged in. Otherwise it logs in first and, on
        // success, swaps in a share button, the same pattern as the training dialog.
        modalPanel.Show(content, GetFacebookButton(), () =>
        {
            if (SocialManager.Instance.FBIsLoggedIn())
            {
                SocialManager.Instance.FBPostNextLeague(localizationSystem.Text(league.name), league.name, true, null);
                modalPanel.Close(false);
            }
            else
            {
                SocialManager.Instance.FBLogin((result) =>
                {
                    if (result == FBLoginResult.SUCCESS)
                    {
                        GameObject fbPrefab = Resources.Load("Prefabs/UI/Facebook/FacebookButton") as GameObject;
                        modalPanel.ChangeButtonInContainer(modalPanel.ModalPanelElements.YesButtonContainer, fbPrefab, () =>
                        {
                            SocialManager.Instance.FBPostNextLeague(localizationSystem.Text(league.name), league.name, true, null);
                            modalPanel.Close(false);
                        }, GetFacebookButtonText());
                        FBFirstLoginStickerView.HideInScene();
                    }
                    else
                    {
                        modalPanel.Close(false);
                    }
                });
            }
        });
    }

    public void ShowDailyLeagueRewards(LeagueEntryData league)
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetDailyLeagueRewardsPrefab());

        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;
        LeagueView view = content.GetComponent<LeagueView>();
        view.SetData(league);
        BorderlessPanel panel = content.GetComponent<BorderlessPanel>();

        // Daily rewards are credited when the dialog is shown. The borderless close button has no
        // extra handler.
        ResourceManager.Instance.AddRes(league.everydayRewards);
        
        panel.HeaderText = LocaleManager.Instance.Text(Txt.STR_LEAGUE_WIN_REWARDS_HEADER).ToUpper();
        panel.SetCloseHandler(modalPanel, localizationSystem.Text(Txt.STR_ACCEPT_ACH_BTN).ToUpper(), null);
        modalPanel.BorderlessWindow();
        modalPanel.Show(content);
    }

    public void ShowSales(SalesEntryData salesEntryData)
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetSalesModalPrefab());
        var modalPanel = ModalPanel.Instance();

        SalesWindow salesWindow = content.GetComponent<SalesWindow>();
        // SalesWindow receives the modal so it can act on the dialog itself, for example to close
        // it.
        salesWindow.SetData(modalPanel, salesEntryData);
        var localizationSystem = LocaleManager.Instance;
        string header = localizationSystem.Text(Txt.STR_SALES_HEADER_NORMAL);

        modalPanel.HeaderText = header;


        modalPanel.ExpandContent(true, true);
        modalPanel.Show(content);
    }

    public void AccelerateStoryLineProductPoint(TimeQuest timeQuest, UnityAction onBought)
    {
        int elapsedTime = timeQuest.requirements.requirementsInfo.elapsedTime;
        int requiredTime = timeQuest.requirements.requirementsInfo.requiredTime;
        // The price is based on the time still needed, requiredTime minus elapsedTime. For
        // example, 3600 required and 1200 elapsed price the remaining 2400.
        Resource payGems = ActivityManager.Instance.GetGemsForAcceleration(requiredTime - elapsedTime);
        var assetsStore = AngoriaAssetsStore;
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(assetsStore.AccelerateAnotherUnitModalContent());
        GameObject button = assetsStore.GetSpendingResourceButton();

        modalPanel.HeaderText = localizationSystem.Text(localizationSystem.StoryText(StoryTxt.STR_STORY_PRODUCT_HEADER));
        AccelerateInfoView accelerateInfoView = content.GetComponent<AccelerateInfoView>();
        // The unit text area is hidden because a story product has no unit name. Only the gem line
        // is shown.
        accelerateInfoView.unitTextWrapper.SetActive(false);
        accelerateInfoView.gemsText.text = localizationSystem.Text(localizationSystem.StoryText(StoryTxt.STR_STORY_PRODUCT_TEXT1));
        accelerateInfoView.gemsCountText.text = payGems.count.ToString();

        SpendingResourcesView spendingResourcesView = button.GetComponent<SpendingResourcesView>();
        spendingResourcesView.resourceView.SetData(payGems);
        spendingResourcesView.headerText.text = localizationSystem.Text(localizationSystem.Text(localizationSystem.StoryText(StoryTxt.STR_STORY_PRODUCT_BUTTON)));

        modalPanel.Show(content, button, () =>
        {
            currentAccelerateModalPanel = null;
            // The stored modal is cleared before payment. A failed payment opens the
            // lack-of-diamonds dialog without calling onBought.
            if (!ResourceManager.Instance.PayRes(payGems))
            {
                ShowLackOfDiamonds(payGems);
                return;
            }

            onBought();
        }, () =>
        {
            currentAccelerateModalPanel = null;
        });

        currentAccelerateModalPanel = modalPanel;
        // The progress panel is bound to the quest's uid after the dialog is shown and recorded.
        accelerateInfoView.trainingProcessPanel.SetData(timeQuest.uid);
    }
    
    public void ShowTutorialDialog(Tutorial_Txt name, Tutorial_Txt message, UnityAction nextButtonCallback)
    {
        var localizationSystem = LocaleManager.Instance;

        // The message key is resolved here, and the string overload does the rest.
        ShowTutorialDialog(name, localizationSystem.TutorialText(message), nextButtonCallback);
    }

    public void ShowTutorialDialog(Tutorial_Txt name, string message, UnityAction nextButtonCallback)
    {
        var localizationSystem = LocaleManager.Instance;

        var content = Instantiate(AngoriaAssetsStore.GetTutorialDialogPanel());
        // Tutorial dialogs do not use the modal. They are placed directly on the current canvas,
        // and the view handles its own next button.
        content.transform.SetParent(CurrentCanvas.transform, false);
        TutorialDialogView tutorialDialogView = content.GetComponent<TutorialDialogView>();
        tutorialDialogView.SetData(name, localizationSystem.TutorialText(name), message, nextButtonCallback);
    }

    public void ShowTutorialDialog(Tutorial_Txt name, Tutorial_Txt message, TutorialDialogView.Images image, UnityAction nextButtonCallback)
    {

        var localizationSystem = LocaleManager.Instance;

        var content = Instantiate(AngoriaAssetsStore.GetTutorialDialogPanel());
        content.transform.SetParent(CurrentCanvas.transform, false);
        TutorialDialogView tutorialDialogView = content.GetComponent<TutorialDialogView>();
        // This overload also passes the image choice to the view and resolves both the name and
        // the message keys.
        tutorialDialogView.SetData(name, image, localizationSystem.TutorialText(name), localizationSystem.TutorialText(message), nextButtonCallback);
    }

    public void ShowPlayerWin(List<Resource> rewards, UnityAction callback)
    {
        var localizationSystem = LocaleManager.Instance;

        ShowPlayerWin(localizationSystem.Text(Txt.STR_BAT_TEXT_2),
            localizationSystem.Text(Txt.STR_BAT_TEXT_3),
            rewards,
            callback);
    }

    public void ShowPlayerFinalWin(List<Resource> rewards, UnityAction callback)
    {
        var localizationSystem = LocaleManager.Instance;

        ShowPlayerWin(localizationSystem.TutorialText(Tutorial_Txt.FINAL_WINDOW_HEADER),
            localizationSystem.TutorialText(Tutorial_Txt.FINAL_WINDOW_MESSAGE),
            rewards,
            callback);
    }

    private void ShowPlayerWin(string header, string message, List<Resource> rewards, UnityAction callback)
    {
        var modalPanel = ModalPanel.Instance();
        var localizationSystem = LocaleManager.Instance;

        GameObject content = Instantiate(AngoriaAssetsStore.GetBattleRewardViewPrefab());
        BattleRewardView rewardView = content.GetComponent<BattleRewardView>();

        BorderlessPanel panel = content.GetComponent<BorderlessPanel>();

        rewardView.SetData(header, rewards, true);
        // Battle rewards are credited when the dialog opens, independent of how it is closed.
        ResourceManager.Instance.AddRes(rewards);

        panel.SetCloseHandler(modalPanel, localizationSystem.Text(Txt.STR_TRA_WIN_BTN), callback);
        modalPanel.BorderlessWindow();
        modalPanel.Show(content);
        AudioSystem.Instance.OnWin();

        // Clearing the close area after Show means tapping outside does not run anything
        // registered before. The panel's close button with the callback stays the way out.
        modalPanel.CloseArea.onClick.RemoveAllListeners();
    }
    
    public void ShowAchievementCongrats(AchievementData achData, Sprite sprite)
    {
        var localizationSystem = LocaleManager.Instance;
        
        string achievementName = localizationSystem.Text(achData.nameId);
        // The level posted to Facebook is the achievement's accepted level at the moment the
        // dialog is built.
        int level =  AchievementsController.Instance.GetAchievementState(achData.id).acceptedLevel;
        GameObject content = Instantiate(AngoriaAssetsStore.GetAchievementCongratsPanel());
        
        Image image = content.transform.FindChild("Glow/AchievmentIcon").GetComponent<Image>();
        Text achName = content.transform.FindChild("Glow/AchievementName").GetComponent<Text>();
        
        image.sprite = sprite;
        achName.text = achievementName;
        BorderlessPanel panel = content.GetComponent<BorderlessPanel>();
        var modalPanel = ModalPanel.Instance();
        modalPanel.BorderlessWindow();
        modalPanel.NoCloseHandler = true;
        GameObject facebookButton = null;
        if (PersistenceManager.Instance.GetIsFBLoggedInBefore())
        {
            facebookButton = AngoriaAssetsStore.GetFacebookButtonPrefab();
            facebookButton.transform.Find("Text").GetComponent<Text>().text = GetFacebookButtonText();
        }
        else
        {
            facebookButton = AngoriaAssetsStore.GetFacebookLoginWithRewardButton();
        }

        // Tapping outside the panel posts the medal with the share flag false.
        modalPanel.CloseArea.onClick.AddListener(() =>
        {
            SocialManager.Instance.FBPostMedalReceived(achievementName, level, sprite.name, false);
        });

        panel.header.text = localizationSystem.Text(Txt.STR_ACHS_CONGRATS_HEADER);
        // The logged-in action posts the medal and closes. When not logged in, it is replaced
        // below by a login step that swaps in a share button on success.
        UnityAction callback = () => {
            SocialManager.Instance.FBPostMedalReceived(achievementName, level, sprite.name, true);
            modalPanel.Close(false);
        };

        if (!SocialManager.Instance.FBIsLoggedIn())
        {
            callback = () =>
            {
                SocialManager.Instance.FBLogin((result) =>
                {
                    if (result == FBLoginResult.SUCCESS)
                    {
                        GameObject fbPrefab = Resources.Load("Prefabs/UI/Facebook/FacebookButton") as GameObject;
                        modalPanel.ChangeButtonInContainer(modalPanel.ModalPanelElements.YesButtonContainer, fbPrefab, () =>
                        {
                            SocialManager.Instance.FBPostMedalReceived(achievementName, level, sprite.name, true);
                            modalPanel.Close(false);
                        }, GetFacebookButtonText());
                        FBFirstLoginStickerView.HideInScene();
                    }
                    else
                    {
                        modalPanel.Close(false);
                    }
                });
            };
        }

        panel.SetCloseHandler(modalPanel, facebookButton, GetFacebookButtonText(), callback);


        modalPanel.Show(content);
    }
    
    public void ShowQuestDialog(DistrictPointDialogInfo info, UnityAction endCallback)
    {
        GameObject content = Instantiate(AngoriaAssetsStore.GetQuestDialogPanel());
        // The quest dialog, like the tutorial dialog, sits directly on the current canvas outside
        // the modal. endCallback is handed to the view.
        content.transform.SetParent(CurrentCanvas.transform, false);
        QuestDialogView questDialog = content.GetComponent<QuestDialogView>();
        questDialog.SetData(info, endCallback);
    }

    private string GetFacebookButtonText()
    {
        // The label depends on the current login state: share when logged in, login otherwise.
        return SocialManager.Instance.FBIsLoggedIn()
            ? LocaleManager.Instance.Text(Txt.STR_FB_SHARE)
            : LocaleManager.Instance.Text(Txt.STR_FB_LOGIN);
    }

    private T LoadUIComponent<T>(string fullPath) where T : MonoBehaviour
    {
        var component = AngoriaAssetsStore.LoadUIComponent<T>(fullPath);
        // The loaded component's object is moved under the current canvas while keeping its local
        // layout, because worldPositionStays is false.
        component.gameObject.transform.SetParent(CurrentCanvas.transform, false);
        return component;
    }

    private GameObject LoadAndAddPrefab(string fullPath, bool active = false)
    {
        var loadedComponent = AngoriaAssetsStore.Load(fullPath);
        GameObject component = Instantiate(loadedComponent);
        component.transform.SetParent(CurrentCanvas.transform, false);
        // Instances start inactive unless asked otherwise, which OpenPanel relies on to tell new
        // panels from ones already shown.
        component.SetActive(active);
        return component;
    }

    public void TogglePanel(GameObject panel)
    {
        // A null panel is ignored. An active panel is closed and an inactive one is opened.
        if (panel == null)
        {
            return;
        }

        if (panel.activeSelf)
        {
            ClosePanel(panel.transform);
        }
        else
        {
            OpenPanel(panel.transform);
        }
    }

    public bool CloseCurrentPanel()
    {
        // The result is true only if the stack had an entry and its top was still alive. If the
        // top has been destroyed, false is returned and the stack is left unchanged.
        bool result = panelStack.Count > 0;
        if (result)
        {
            GameObject currentPanel = panelStack.Peek();
            if (currentPanel == null)
            {
                return false;
            }
            ClosePanel(currentPanel);
        }

        return result;
    }

    private void OpenPanel(GameObject gameObject)
    {
        OpenPanel(gameObject.transform);
    }

    private void OpenPanel(Component component)
    {
        if (component == null)
        {
            return;
        }

        // An already active object is treated as open and skipped, so it is neither re-parented
        // nor pushed a second time.
        if (component.gameObject.activeSelf)
        {
            return;
        }

        // Sibling order is set up before the panel is moved into the background's content wrapper.
        SetupOrder(component.gameObject);

        var contentWrapper = GeneralPanelsBG.transform.FindChild("PanelBackground/ContentWrapper");
        
        // The content wrapper is cleared before the new panel is placed in it.
        contentWrapper.ClearViewList();
        component.transform.SetParent(contentWrapper, false);

        // The shared background is activated before the panel. The panel is pushed only after it
        // is visible.
        GeneralPanelsBG.SetActive(true);
        if (!component.gameObject.activeSelf)
        {
            component.gameObject.SetActive(true);
        }        
        panelStack.Push(component.gameObject);
    }


    private void ClosePanel(GameObject gameObject)
    {
        ClosePanel(gameObject.transform);
    }

    private void ClosePanel(Component component)
    {
        if (component == null)
        {
            return;
        }

        if (panelStack.Count > 0)
        {
            // The top entry is popped on every call, even when the component being closed is not
            // the one on top.
            panelStack.Pop();
        }

        GameObject nextPanel = (panelStack.Count > 0) ? panelStack.Peek() : null;

        // The canvas is reset to the overlay canvas when the closed panel was not directly on it
        // and nothing remains on the stack, or the next panel sits directly on the overlay canvas.
        if (component.transform.parent != overlayCanvas.transform)
        {
            if (nextPanel == null || nextPanel.transform.parent == overlayCanvas.transform)
            {
                currentCanvas = overlayCanvas;
            }
        }

        SetupOrder(nextPanel);
        // The background stays visible only while another panel remains on the stack.
        GeneralPanelsBG.SetActive(nextPanel != null);


		// The panel is destroyed right away rather than at the end of the frame. Unused assets are
		// then unloaded and a garbage collection is forced to free the memory it used.
		DestroyImmediate(component.gameObject);
        Resources.UnloadUnusedAssets();
        GC.Collect();

    }

    private void SetupOrder(GameObject component)
    {
        if (component == null)
        {
            return;
        }

        // The order of these calls decides the drawing order among siblings: the background goes
        // last first, then the panel after it, then the resource bar after both. The resource bar
        // therefore ends up drawn on top. A null panel skips all three.
        GeneralPanelsBG.transform.SetAsLastSibling();
        component.transform.SetAsLastSibling();
        resPanel.transform.SetAsLastSibling();
    }

    private void Quit()
    {
        Application.Quit();
    }

    private GameObject GetFacebookButton()
    {
        GameObject facebookButton = null;
        // The same choice as in the training and achievement dialogs: a share or login button for
        // returning Facebook users, and the reward login button otherwise.
        if (PersistenceManager.Instance.GetIsFBLoggedInBefore())
        {
            facebookButton = AngoriaAssetsStore.Instance.GetFacebookButtonPrefab();
            facebookButton.transform.Find("Text").GetComponent<Text>().text = GetFacebookButtonText();
        }
        else
        {
            facebookButton = AngoriaAssetsStore.Instance.GetFacebookLoginWithRewardButton();
        }

        return facebookButton;
    }

    public Text AddError(string text, RectTransform container)
    {
        GameObject tmpText = Instantiate(AngoriaAssetsStore.Instance.GetErrorText());
        tmpText.GetComponent<Text>().text = text;
        // The error text is added as a child of the given container, and its Text component is
        // returned so the caller can remove or change it later.
        tmpText.transform.SetParent(container, false);

        return tmpText.GetComponent<Text>();
    }

    public bool CheckOrAddStringBoundaries(int min, int max, string value, Txt message, RectTransform container)
    {
        // Returns true when the value fits the limits. Otherwise the localized error is added to
        // the container and false is returned.
        string error = CheckStringBoundaries(min, max, value, message);

        if (string.IsNullOrEmpty(error))
        {
            return true;
        }

        AddError(error, container);
        return false;
    }

    public string CheckStringBoundaries(int min, int max, string value, Txt message)
    {
        // Both limits are inclusive. For example, with min 3 and max 12, "ab" (length 2) fails and
        // "abc" passes. The localized message is formatted with min as {0} and max as {1}. A null
        // value throws.
        if (value.Length < min || value.Length > max)
        {

            return string.Format(LocaleManager.Instance.Text(message), min, max);
        }

        return string.Empty;
    }

    private void OnMagicCreationFinished(ActivityType type, MagicProdEntry data)
    {
        // A finished creation closes any open speed-up offer, so the player cannot pay for
        // something already done.
        if (currentAccelerateModalPanel != null)
        {
            currentAccelerateModalPanel.Close(true);
            currentAccelerateModalPanel = null;
        }
    }

    private void OnTrainingFinished(ActivityType type, UnitData data)
    {
        if (currentAccelerateModalPanel != null)
        {
            currentAccelerateModalPanel.Close(true);
            currentAccelerateModalPanel = null;
        }

        // After closing any speed-up offer, the training result dialog is shown for the unit that
        // finished.
        ShowTrainingDone(data);
    }
    
    private void OnXSollaURLResponce(JSONNode response, string error)
    {
        // A non-null error is logged and no URL is opened.
        if (error != null)
        {
            Debug.LogError(error);
            return;
        }
        Utils.Log((string)response + "\t" + error);


        // The URL is read from the "url" field inside the "response" object and opened only when
        // that value is non-null.
        var res = response["response"];
        string url = res["url"];
        if (url != null)
        {
            Application.OpenURL(url);
        }
    }
}
