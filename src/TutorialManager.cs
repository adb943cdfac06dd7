/*
 * Runs a scripted tutorial across the battle, village and story-line scenes, one step method at a
 * time. ToNextStep stores the next step in currentStep. It then either runs the step at once, or,
 * when a scene load is under way, leaves it for OnLevelWasLoaded to run one frame after the new
 * scene arrives. Each step shows character dialogs and a spotlight hint (a hint panel plus
 * CameraHint). It then hooks a one-shot button listener, a spell-click handler or a battle-phase
 * handler, and that handler calls ToNextStep with the following step. Per-step flags live in
 * stepsObjectsDictionary, which is wiped on every real scene load. A null step marks the tutorial
 * as done in PersistenceManager.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class TutorialManager : AManager<TutorialManager>
{
    private LocaleManager localeManager;

    private LocaleManager LocaleManager
    {
        // Resolved once on first read and cached in the field.
        get { return localeManager ?? (localeManager = AManager<LocaleManager>.Instance); }
    }

    /// <summary>
    /// Every hint panel made by CreateHintInfo is pushed here, and HideHints pops and destroys all
    /// of them.
    /// </summary>
    private readonly Stack<GameObject> hints = new Stack<GameObject>();
    private CameraHint cameraHint;

    public CameraHint CameraHint
    {
        get
        {
            // Unity's overloaded == treats a destroyed component as null, so after a scene change
            // the cached reference fails this test and a fresh CameraHint is searched for.
            if (cameraHint == null)
            {
                cameraHint = FindObjectOfType<CameraHint>();
            }

            return cameraHint;
        }
    }

    /// <summary>
    /// Coarse tutorial phase, set at the start of each phase's first step; it keys
    /// stepsObjectsDictionary and picks the AttackerTeam roster.
    /// </summary>
    private string currentStepName;
    /// <summary>
    /// The step to run next; null means the tutorial is finished (see TutorialIsDone).
    /// </summary>
    private UnityAction currentStep;

    /// <summary>
    /// Only created in debug mode; SetMessageDebugStep writes the current step's method name into
    /// it.
    /// </summary>
    private GameObject debugStepPanel;

    public bool LastBattle { get; set; }

    private GameObject CurrentCanvas
    {
        get
        {
            // The village and story-line scenes carry their own object named HintCanvas for hints;
            // every other scene uses the UIManager's current canvas.
            if (Application.loadedLevelName.Equals(GameControl.Scenes.VILLAGE_SCENE) ||
                Application.loadedLevelName.Equals(GameControl.Scenes.STORY_LINE_SCENE))
            {
                return GameObject.Find("HintCanvas");
            }

            return AManager<UIManager>.Instance.CurrentCanvas;
        }
    }

    public List<UnitData> AttackerTeam
    {
        get
        {
            // A new list is built on every read: two level-1 units from Step03 during STEP_03,
            // otherwise three level-1 units from Step07.
            List<UnitData> units;

            if (currentStepName == Steps.STEP_03)
            {
                units = new List<UnitData>
                    {
                        new UnitData
                            {
                                id = Steps.Step03.FIRST_ENEMY_ID,
                                level = 1
                            },
                        new UnitData
                            {
                                id = Steps.Step03.SECOND_ENEMY_ID,
                                level = 1
                            }
                    };
            }
            else
            {
                units = new List<UnitData>
                    {
                        new UnitData
                            {
                                id = Steps.Step07.FIRST_ENEMY_ID,
                                level = 1
                            },
                        new UnitData
                            {
                                id = Steps.Step07.SECOND_ENEMY_ID,
                                level = 1
                            },
                        new UnitData
                            {
                                id = Steps.Step07.THIRD_ENEMY_ID,
                                level = 1
                            }
                    };
            }

            return units;
        }
    }

    public FightActivityEntry Attacker
    {
        get
        {
            // Assembles a JSON text by hand for FightActivityEntry.Create; only team64 and
            // date_time vary, the other fields are fixed.
            XMLLoader<UnitData> xmlLoader = new XMLLoader<UnitData>();

            StringBuilder str = new StringBuilder("{\"id\":0, \"id_us_def\":0, \"id_us_at\":0, \"result\":0, \"rating\":2,");
            str.Append(" \"replay\":\"\", \"nick\":\"Enemy\", \"at_rating\":5, \"team64\":\"");
            // team64 carries the AttackerTeam roster serialized by XMLLoader into a base64 string,
            // so the roster depends on currentStepName at the moment of the read.
            str.Append(xmlLoader.SaveToBase64String(AttackerTeam));
            str.Append("\", ");
            // DateTime.Now is appended through its default ToString, so the text follows the
            // current culture's date format.
            str.Append("\"date_time\":\"").Append(DateTime.Now).Append("\" }");

            FightActivityEntry fighter = FightActivityEntry.Create(str.ToString());

            return fighter;
        }
    }

    protected override void Init()
    {
        DDOnLoad.Add(gameObject);
        base.Init();
    }

    /// <summary>
    /// Constant phase names plus, per phase, the enemy ids used to build rosters and the unit types
    /// used to find those enemies in battle.
    /// </summary>
    private static class Steps
    {
        public const string STEP_01 = "STEP_01";

        public static class Step01
        {
            internal const string FIRST_ENEMY_ID = "ENEMY_BANDIT_WEAK";
            internal const UnitType FIRST_ENEMY_TYPE = UnitType.WARRIOR;
        }

        public const string STEP_02 = "STEP_02";
        public const string STEP_03 = "STEP_03";

        public static class Step03
        {
            internal const string SEARCH_ENEMY_BUTTON = "SearchEnemyButton";
            internal const string FIRST_ENEMY_ID = "ENEMY_BANDIT_WEAK";
            internal const UnitType FIRST_ENEMY_TYPE = UnitType.WARRIOR;
            internal const string SECOND_ENEMY_ID = "ENEMY_WITCH_WEAK";
            internal const UnitType SECOND_ENEMY_TYPE = UnitType.MAGE;
        }

        public const string STEP_04 = "STEP_04";
        public const string STEP_05 = "STEP_05";
        public const string STEP_06 = "STEP_06";
        public const string STEP_07 = "STEP_07";

        public static class Step07
        {
            internal const string FIRST_ENEMY_ID = "WARRIOR";
            internal const UnitType FIRST_ENEMY_TYPE = UnitType.WARRIOR;
            internal const string SECOND_ENEMY_ID = "WIZARD";
            internal const UnitType SECOND_ENEMY_TYPE = UnitType.MAGE;
            internal const string THIRD_ENEMY_ID = "ARCHER";
            internal const UnitType THIRD_ENEMY_TYPE = UnitType.ARCHER;
        }

        public const string STEP_08 = "STEP_08";
    }

    public override void StartUp()
    {
        // Hints are hidden as soon as any level starts loading, so panels never outlive the scene
        // they point at.
        AManager<GameControl>.Instance.onLevelStartLaoding += OnLevelStartLoading;

        AManager<LocaleManager>.Instance.InitTutorialLocalFiles();

        // The first step is only stored here; OnLevelWasLoaded runs it after the next real scene
        // load.
        currentStep = Step01_00;
        currentStepName = Steps.STEP_01;
    }

    void OnDestroy()
    {
        // The Exist check keeps teardown from asking GameControl.Instance for a manager that may
        // already be gone.
        if (AManager<GameControl>.Exist)
        {
            AManager<GameControl>.Instance.onLevelStartLaoding -= OnLevelStartLoading;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // The loader scene is a pass-through, so the pending step waits for the real destination
        // scene.
        if (Application.loadedLevelName.Equals(GameControl.Scenes.SCENE_LOADER_SCENE))
            return;

        // Per-step flags are dropped on every real load, which also re-arms once-per-scene guards
        // such as the one in ToStep05_04.
        stepsObjectsDictionary.Clear();

        // Also reached after the final step: a null currentStep sets the persisted done flag here
        // and nothing is run.
        if (TutorialIsDone())
        {
            return;
        }

        // The clear blocker swallows taps for one frame while ProcessNextStep waits that same
        // frame before running the stored step against the new scene's objects.
        StartCoroutine(BlockCanvasBeforeNextStep());
        StartCoroutine(ProcessNextStep(currentStep));

        if (AManager<GameControl>.Instance.DebugMode)
        {
            CreateDebugStep();
            SetMessageDebugStep();
        }
    }

    /// <summary>
    /// Outer key is a step name such as STEP_05, inner key a flag name; values are boxed and read
    /// back with GetObject.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, object>> stepsObjectsDictionary = new Dictionary<string, Dictionary<string, object>>();


    /// <summary>
    /// Runs from OnLevelWasLoaded, not ToNextStep. It seeds a single weak enemy, starts the battle
    /// load and stores Step01_01 with sceneChanged so it runs once the battle scene is up.
    /// </summary>
    public void Step01_00()
    {
        List<UnitData> enemies = new List<UnitData>();
        UnitData enemy = new UnitData
            {
                id = Steps.Step01.FIRST_ENEMY_ID,
                level = 1
            };
        enemies.Add(enemy);

        AManager<UnitManager>.Instance.EnemyUnits = enemies;

        AManager<PersistenceManager>.Instance.LastStoryPlace = DistrictID.NONE;

        ToBattle();
        ToNextStep(Step01_01, true);
    }

    private void Step01_01()
    {
        BattleUnit enemyUnit = AManager<BattleController>.Instance.GetEnemyUnitOfType(Steps.Step01.FIRST_ENEMY_TYPE);
        // Pre-damages the lone enemy by 75% of its maximum, rounded; a MaxHealth of 200 gives 150.
        enemyUnit.Atacked(null, Mathf.RoundToInt(enemyUnit.MaxHealth * 0.75f));

        ShowWarriorDialog(Tutorial_Txt.STEP_01_MESSAGE_01, () =>
            {
                ToNextStep(Step01_02);
            });
    }

    private void Step01_02()
    {
        ShowWarriorDialog(Tutorial_Txt.STEP_01_MESSAGE_02, () =>
            {
                ToNextStep(Step01_03);
            });
    }

    private void Step01_03()
    {
        ShowHint(Tutorial_Txt.STEP_01_HINT_01, LightButton.GetComponent<RectTransform>());
        // Only a click on the Light spell advances, and only the first one.
        SpellPanel.SpellClick onLightClick = null;
        // The delegate is declared as null first so the lambda can refer to itself and unsubscribe
        // on the first Light click.
        onLightClick = spell =>
            {
                if (spell.type != ResourceType.SPELL_LIGHT)
                {
                    return;
                }

                SpellPanel.onSpellClick -= onLightClick;
                HideHints();

                ToNextStep(Step01_04);
            };
        SpellPanel.onSpellClick += onLightClick;
    }

    private void Step01_04()
    {
        // Finds the view of the first enemy by its unit type and spotlights it with both a
        // rectangular blocker and a rectangular spotlight.
        RectTransform firstEnemyTransform = AManager<BattleUIController>.Instance.enemyUnits.UnitViews.Find(unitView => unitView.UnitType == Steps.Step01.FIRST_ENEMY_TYPE).GetComponent<RectTransform>();
        ShowHint(Tutorial_Txt.STEP_01_HINT_02, firstEnemyTransform, true, true);

        AManager<BattleController>.Instance.StateMachine.onPhaseChange += phase =>
            {
                // Every phase change before ENDING is ignored; on ENDING the win screen lists
                // these prizes and its close callback moves on.
                if (phase != BattlePhase.ENDING)
                {
                    return;
                }

                HideHints();

                List<Resource> prizes = new List<Resource>
                    {
                        new Resource(ResourceType.CONTRACT_ARCHER, 1),
                        new Resource(ResourceType.COIN, 50)
                    };

                AManager<UIManager>.Instance.ShowPlayerWin(prizes, () =>
                    {
                        ToNextStep(Step01_05);
                    });
            };
    }

    private void Step01_05()
    {
        // The name-entry screen opens only after the dialog is dismissed, and the next step
        // follows only after a name is entered.
        ShowWarriorDialog(Tutorial_Txt.STEP_01_MESSAGE_03, () =>
            {
                AManager<UIManager>.Instance.ShowEnterName(() =>
                    {
                        ToNextStep(Step01_06);
                    });
            });
    }

    private void Step01_06()
    {
        // The text is looked up now, after the name entry, and passed through the string overload
        // rather than as a Tutorial_Txt key.
        string actorName = AManager<LocaleManager>.Instance.TutorialText(Tutorial_Txt.STEP_01_MESSAGE_04);

        ShowWarriorDialog(actorName, () =>
            {
                // The village load starts first, then Step02_00 is stored with sceneChanged, so it
                // runs once the village scene has loaded.
                ToVillage();
                ToNextStep(Step02_00, true);
            });
    }

    private void Step02_00()
    {
        currentStepName = Steps.STEP_02;

        // Chain: dialog, then a hint on HireButton; a click on it hides the hint and goes to
        // Step02_01.
        ShowWarriorDialog(Tutorial_Txt.STEP_02_MESSAGE_01, () => ToHirePanel(() =>
            {
                HideHints();
                ToNextStep(Step02_01);
            }));
    }

    private void Step02_01()
    {
        // Two dialogs in a row, then the hire button inside PublicHousePanel; its click clears
        // hints and starts the shop phase.
        ShowWarriorDialog(Tutorial_Txt.STEP_02_MESSAGE_02, () => ShowWarriorDialog(Tutorial_Txt.STEP_02_MESSAGE_03, () => ShowHireStep(() =>
           {
               HideHints();
               ToNextStep(Step03_00);
           })));
    }
    private void Step03_00()
    {
        currentStepName = Steps.STEP_03;

        // The player is pointed at the back button of PublicHousePanel; leaving it leads to the
        // shop hint in Step03_01.
        ShowWarriorDialog(Tutorial_Txt.STEP_03_MESSAGE_01, () => ShowBackToVillageHint("PublicHousePanel", () =>
            {
                ToNextStep(Step03_01);
            }));
    }

    private void Step03_01()
    {
        // Waits for a click on ShopButton, then two mage dialogs before the buy step.
        ToShopPanel(() => ShowMageDialog(Tutorial_Txt.STEP_03_MESSAGE_02, () => ShowMageDialog(Tutorial_Txt.STEP_03_MESSAGE_03, () =>
            {
                ToNextStep(Step03_02);
            })));
    }

    private void Step03_02()
    {
        // Views[0] is the first shop entry; the child path is fixed, so a renamed child in the
        // shop prefab breaks this lookup.
        ShopEntriesBuilder shopEntriesBuilder = FindAnyPanel("ShopPanelExt").GetComponent<ShopEntriesBuilder>();
        ShopEntryView firstShopEntry = shopEntriesBuilder.Views[0];
        Button firstBuyButton = firstShopEntry.transform.FindChild("NameContainer/PriceContainer/BuyButton").GetComponent<Button>();

        // Every listener on the buy button is stripped and OnBuyEntry is put back first, so the
        // tutorial wrapper added next runs after it on the same click.
        firstBuyButton.onClick.RemoveAllListeners();
        firstBuyButton.onClick.AddListener(firstShopEntry.OnBuyEntry);

        AddListenerToButtonWithCleanup(firstBuyButton, () =>
            {
                AManager<ResourceManager>.Instance.PayRes(firstShopEntry.Data.price);
                // Sound level: 0 when the entry has no price, 1 when the first price's count is at
                // most 1000, otherwise 2; a 500-coin price gives 1, a 1500-coin price gives 2.
                AManager<AudioSystem>.Instance.OnShopEntryOpen(firstShopEntry.Data.price.Count == 0 ? 0 : firstShopEntry.Data.price[0].count <= 1000 ? 1 : 2, 0.9f);

                List<Resource> prizies = new List<Resource>
                    {
                        new Resource(ResourceType.PIRIT, 5),
                        new Resource(ResourceType.PIRIT, 5),
                        new Resource(ResourceType.DIAMOND, 3),
                        new Resource(ResourceType.SPELL_LIGHT, 1)
                    };
                // The rewards are fixed whatever the entry would normally give, and they are added
                // before the rewards screen shows them.
                AManager<ResourceManager>.Instance.AddRes(prizies);

                HideHints();
                AManager<UIManager>.Instance.ShowShopRewards(prizies, () =>
                    {
                        ToNextStep(Step03_03);
                    }, false);
            });
        ShowHint(Tutorial_Txt.STEP_03_HINT_03, firstBuyButton.GetComponent<RectTransform>(), true);
    }

    private void Step03_03()
    {
        ShowMageDialog(Tutorial_Txt.STEP_03_MESSAGE_04, () =>
            {
                ShopEntriesBuilder shopEntriesBuilder = FindAnyPanel("ShopPanelExt").GetComponent<ShopEntriesBuilder>();
                ShopEntryView lastShopEntry = shopEntriesBuilder.Views.Last();

                // Same rewiring as the buy step but on the last entry's OpenButton; this handler
                // charges nothing and only plays the sound and grants its own fixed rewards.
                Button lastOpenButton = lastShopEntry.transform.FindChild("NameContainer/PriceContainer/OpenButton").GetComponent<Button>();

                lastOpenButton.onClick.RemoveAllListeners();
                lastOpenButton.onClick.AddListener(lastShopEntry.OnBuyEntry);

                AddListenerToButtonWithCleanup(lastOpenButton, () =>
                    {
                        AManager<AudioSystem>.Instance.OnShopEntryOpen(lastShopEntry.Data.price.Count == 0 ? 0 : lastShopEntry.Data.price[0].count <= 1000 ? 1 : 2, 0.9f);

                        List<Resource> prizies = new List<Resource>
                            {
                                new Resource(ResourceType.SPELL_RESURRECTION, 1),
                                new Resource(ResourceType.SPELL_HEAL, 1),
                                new Resource(ResourceType.COIN, 500)
                            };
                        AManager<ResourceManager>.Instance.AddRes(prizies);

                        HideHints();
                        AManager<UIManager>.Instance.ShowShopRewards(prizies, () =>
                            {
                                ToNextStep(Step03_04);
                            }, false);
                    });
                ShowHint(Tutorial_Txt.STEP_03_HINT_04, lastOpenButton.GetComponent<RectTransform>(), true);
            });
    }

    private void Step03_04()
    {
        ShowMageDialog(Tutorial_Txt.STEP_03_MESSAGE_05, () =>
            {
                // Closes the shop panel before the training phase; the next step then starts right
                // away, without a scene load.
                AManager<UIManager>.Instance.CloseCurrentPanel();
                ToNextStep(Step04_01);
            });
    }

    private void Step04_01()
    {
        // Drops flags left by earlier steps before the training phase stores its own.
        ClearEnviropment();

        currentStepName = Steps.STEP_04;

        // After the barracks button is clicked, ToStep04_02 runs as a coroutine so the panel has a
        // frame to appear.
        ShowWarriorDialog(Tutorial_Txt.STEP_04_MESSAGE_01, () => ToTrainingPanel(() => StartCoroutine(ToStep04_02())));
    }

    private IEnumerator ToStep04_02()
    {
        // One frame lets TrainingPanel be created by the barracks click before it is searched for.
        yield return null;

        TrainingController trainingController = FindAnyPanel("TrainingPanel").GetComponent<TrainingController>();
        // Selects the unit at index 0 so the training buttons shown next belong to a known unit.
        trainingController.ChooseUnit(0);

        ToNextStep(Step04_02);
    }

    private void Step04_02()
    {
        ShowTrainingStep(() =>
            {
                HideHints();
                ToNextStep(Step04_03);
            });
    }

    private void Step04_03()
    {
        Transform trainingPanel = FindAnyPanel("TrainingPanel").transform;

        RectTransform trainingButton = trainingPanel.FindChild("Content/UnitPanel/Wrapper/MainUnitPanel/RightWrapper/Wrapper/AccelerateButton").GetComponent<RectTransform>();

        // The button is stored under STEP_04 so OnFinishTraining_Step_04 can later remove the same
        // listener from it.
        AddObject(Steps.STEP_04, "accelerateButton", trainingButton.GetComponent<Button>());

        // A click on accelerate opens a confirmation modal; this listener moves the spotlight onto
        // that modal's button.
        trainingButton.GetComponent<Button>().onClick.AddListener(ToggleAccelerateHintStep04);

        // The end of training, not a click, is what ends this step.
        AManager<ActivityManager>.Instance.onTrainingActivityFinish += OnFinishTraining_Step_04;

        ShowHintWithDelay(Tutorial_Txt.STEP_04_HINT_03, trainingButton.GetComponent<RectTransform>(), true);
        CameraHint.SetScale(1.2f);
    }

    private void ToggleAccelerateHintStep04()
    {
        HideHints();
        StartCoroutine(ShowHintTrainingAccelerate04());
    }

    private IEnumerator ShowHintTrainingAccelerate04()
    {
        // One frame for the modal opened by the accelerate click to exist; the hint shows with
        // empty text and only spotlights the confirm button.
        yield return null;

        Button accelerateButton = AccelerateButton;

        ShowHint(string.Empty, accelerateButton.GetComponent<RectTransform>(), true);
        CameraHint.SetScale(1.2f);
    }

    private void OnFinishTraining_Step_04(ActivityType type, UnitData data)
    {
        // Unsubscribes first, so only the first finished training advances the tutorial.
        AManager<ActivityManager>.Instance.onTrainingActivityFinish -= OnFinishTraining_Step_04;

        HideHints();
        GetObject<Button>(Steps.STEP_04, "accelerateButton").onClick.RemoveListener(ToggleAccelerateHintStep04);

        ShowWarriorDialog(Tutorial_Txt.STEP_04_MESSAGE_03, () => ShowBackToVillageHint("TrainingPanel", () => ToNextStep(Step05_00)));
    }

    public void Step05_00()
    {
        ClearEnviropment();

        currentStepName = Steps.STEP_05;

        // Stored with sceneChanged, so Step05_01 runs only from the next OnLevelWasLoaded.
        ToAnyPanel("SearchEnemyButton", Tutorial_Txt.STEP_05_HINT_01, () => ToNextStep(Step05_01, true));
    }

    private void Step05_01()
    {
        StartCoroutine(ToStep05_02());
    }

    private IEnumerator ToStep05_02()
    {
        // A clear blocker covers the screen while the coroutine waits on the camera and the map;
        // it is destroyed at the end.
        GameObject block = CreateBlock();

        StoryLineCamera storyLineCamera = FindObjectOfType<StoryLineCamera>();

        yield return null;

        // Polls one frame at a time until the story-line camera exists; the search can go on
        // without limit.
        while (storyLineCamera == null)
        {
            storyLineCamera = FindObjectOfType<StoryLineCamera>();
            yield return null;
        }

        GameObject terriroty = GameObject.Find("METIS_D");
        while (terriroty == null)
        {
            terriroty = GameObject.Find("METIS_D");
            yield return null;
        }

        // The camera is locked before the scripted move and the hint waits until the move has
        // finished, so the spotlight matches where the target rests.
        storyLineCamera.Lock();
        storyLineCamera.MoveToPosition(terriroty.transform.position);

        while (storyLineCamera.Moving)
        {
            yield return null;
        }

        ShowHint(Tutorial_Txt.STEP_05_HINT_02, terriroty.GetComponent<RectTransform>(), true);

        yield return null;

        // Stored with sceneChanged and hideHints false, so the hint just shown stays up while
        // Step05_03 waits for the next scene load.
        ToNextStep(Step05_03, true, false);

        UnityEngine.Object.Destroy(block);
    }

    private void Step05_03()
    {
        StartCoroutine(ToStep05_04());
    }

    private IEnumerator ToStep05_04()
    {
        // Guard flag: a second run in the same scene returns at once; the flag is wiped on each
        // scene load, re-arming the guard for the next scene.
        if (HasObject(currentStepName, "ToStep05_04"))
        {
            yield break;
        }

        AddObject(currentStepName, "ToStep05_04", true);

        GameObject block = CreateBlock();

        HideHints();

        StoryLineCamera storyLineCamera = FindObjectOfType<StoryLineCamera>();

        yield return null;

        while (storyLineCamera == null)
        {
            storyLineCamera = FindObjectOfType<StoryLineCamera>();
            yield return null;
        }

        storyLineCamera.Lock();

        while (storyLineCamera.Moving)
        {
            yield return null;
        }

        DistrictMapView districtMapView = FindObjectOfType<DistrictMapView>();

        while (districtMapView == null)
        {
            districtMapView = FindObjectOfType<DistrictMapView>();
            yield return null;
        }

        // The district point view is looked up by its id, the camera glides to it, and only after
        // it stops does the hint appear.
        DistrictPointMapView view = districtMapView.GetDistrictPointMapView(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR);
        Utils.Log("Yay!");
        Utils.Log(view.ToString());

        storyLineCamera.Lock();
        yield return null;
        storyLineCamera.MoveToPosition(view.transform.position);

        while (storyLineCamera.Moving)
        {
            yield return null;
        }

        yield return null;

        ShowHint(Tutorial_Txt.STEP_05_HINT_03, view.GetComponent<RectTransform>());

        Button button = view.GetComponent<Button>();

        // A click on the district point loads the battle and stores Step05_05 for after that load.
        AddListenerToButtonWithCleanup(button, () =>
            {
                ToBattle();
                ToNextStep(Step05_05, true);
            });

        // Enemies for the coming battle: the bandit at level 1 and the witch at level 3, reusing
        // the Step03 ids.
        List<UnitData> enemyUnits = new List<UnitData>();

        UnitData enemyUnit = new UnitData
            {
                id = Steps.Step03.FIRST_ENEMY_ID,
                level = 1
            };
        enemyUnits.Add(enemyUnit);

        enemyUnit = new UnitData
            {
                id = Steps.Step03.SECOND_ENEMY_ID,
                level = 3
            };
        enemyUnits.Add(enemyUnit);

        AManager<UnitManager>.Instance.EnemyUnits = enemyUnits;

        UnityEngine.Object.Destroy(block);
    }

    private void Step05_05()
    {
        ShowWarriorDialog(Tutorial_Txt.STEP_05_MESSAGE_01, () => ShowInteractionUnitsDialog(Tutorial_Txt.STEP_05_MESSAGE_02, () =>
            {
                TutorialBoardController boardController = (TutorialBoardController)(AManager<BattleController>.Instance.BoardController);
                TutBOT bot = (TutBOT)AManager<BattleController>.Instance.BOT;

                // Nine copies of drop type 2 are queued and the drop types are limited to 2, so
                // the next drops on the board are all type 2.
                int[] permutation = new int[9];

                for (int i = 0; i < permutation.Length; i++)
                {
                    permutation[i] = 2;
                }

                boardController.SetDropTypesBlocks(new[] { 2 });
                boardController.tutotialDropBlocks = new Queue<int>(permutation);
                // The tutorial bot is given a scripted hit: unit type WARRIOR paired with 7, built
                // by BotHit.
                bot.SetBotHits(BotHit(UnitType.WARRIOR, 7));

                // Points at a row of 4 gems starting at board cell (2, 2).
                ShowGemsHorizontalHint(Tutorial_Txt.STEP_05_HINT_05, new Vector2(2, 2), 4);

                AManager<BattleController>.Instance.StateMachine.onPhaseChange += ToStep05_06;
            }));
    }

    private void ToStep05_06(BattlePhase phase)
    {
        if (phase == BattlePhase.BLOCK_ROUTINES)
        {
            HideHints();
        }

        // The first call, whatever its phase, only sets the flag to false. A later ENEMY_TURN sets
        // it true, and the next PLAYER_TURN advances. Trace: first call, then ENEMY_TURN, then
        // PLAYER_TURN leads to Step05_06.
        if (!HasObject(currentStepName, "WasEnemyTurn"))
        {
            AddObject(currentStepName, "WasEnemyTurn", false);
        }
        else
        {
            if (phase == BattlePhase.ENEMY_TURN)
            {
                AddObject(currentStepName, "WasEnemyTurn", true);
            }
        }

        if (phase == BattlePhase.PLAYER_TURN && GetObject<bool>(currentStepName, "WasEnemyTurn"))
        {
            // ToNextStep runs Step05_06 at once, inside this phase event, and that step
            // unsubscribes this handler.
            ToNextStep(Step05_06);
        }
    }

    private void Step05_06()
    {
        AManager<BattleController>.Instance.StateMachine.onPhaseChange -= ToStep05_06;

        ShowInteractionUnitsDialog(Tutorial_Txt.STEP_05_MESSAGE_03, () =>
            {
                // Points at a column of 4 gems starting at board cell (0, 4).
                ShowGemsVerticalHint(Tutorial_Txt.STEP_05_HINT_05, new Vector2(0, 4), 4);

                TutBOT bot = (TutBOT)AManager<BattleController>.Instance.BOT;

                bot.SetBotHits(BotHit(UnitType.MAGE, 1));
                // Resets the flag so ToStep05_07 waits for a fresh enemy turn; the first-call
                // setup ToStep05_06 needed is therefore not repeated there.
                AddObject(currentStepName, "WasEnemyTurn", false);

                AManager<BattleController>.Instance.StateMachine.onPhaseChange += ToStep05_07;
            });
    }

    private void ToStep05_07(BattlePhase phase)
    {
        if (phase == BattlePhase.BLOCK_ROUTINES)
        {
            HideHints();
        }

        if (phase == BattlePhase.ENEMY_TURN)
        {
            AddObject(currentStepName, "WasEnemyTurn", true);
        }

        if (phase == BattlePhase.PLAYER_TURN && GetObject<bool>(currentStepName, "WasEnemyTurn"))
        {
            ToNextStep(Step05_07);
        }
    }

    private void Step05_07()
    {
        BattleUnit enemyUnit = AManager<BattleController>.Instance.GetEnemyUnitOfType(UnitType.MAGE);
        AManager<BattleController>.Instance.StateMachine.onPhaseChange -= ToStep05_07;

        // Caps the mage at half its maximum health; Health 80 of 100 takes RoundToInt(80 - 50) =
        // 30 damage, and a mage already at or below half is untouched.
        if (enemyUnit.Health > enemyUnit.MaxHealth * 0.5f)
        {
            enemyUnit.Atacked(null, Mathf.RoundToInt(enemyUnit.Health - enemyUnit.MaxHealth * 0.5f));
        }

        TutBOT bot = (TutBOT)AManager<BattleController>.Instance.BOT;
        // Scripted bot hits end here, before the Light spell part.
        bot.ClearBotHits();

        ShowWarriorDialog(Tutorial_Txt.STEP_05_MESSAGE_04, () =>
            {
                ShowHint(Tutorial_Txt.STEP_01_HINT_01, LightButton.GetComponent<RectTransform>());
                SpellPanel.onSpellClick += ToStep05_08;
            });
    }

    private void ToStep05_08(Resource spell)
    {
        // Other spell clicks are ignored; Step05_08 removes this handler once Light is used.
        if (spell.type != ResourceType.SPELL_LIGHT)
        {
            return;
        }

        HideHints();

        ToNextStep(Step05_08);
    }

    private void Step05_08()
    {
        SpellPanel.onSpellClick -= ToStep05_08;

        // Spotlights the mage-type enemy as the Light target.
        RectTransform secondEnemyTransform = AManager<BattleUIController>.Instance.enemyUnits.UnitViews.Find(unitView => unitView.UnitType == Steps.Step03.SECOND_ENEMY_TYPE).GetComponent<RectTransform>();
        ShowHint(Tutorial_Txt.STEP_01_HINT_02, secondEnemyTransform);

        AManager<BattleController>.Instance.StateMachine.onPhaseChange += ToStep05_09;
    }

    private void ToStep05_09(BattlePhase phase)
    {
        // The first PLAYER_TURN after the Light cast ends the step.
        if (phase == BattlePhase.PLAYER_TURN)
        {
            HideHints();
            ToNextStep(Step05_09);
        }
    }

    private void Step05_09()
    {
        AManager<BattleController>.Instance.StateMachine.onPhaseChange -= ToStep05_09;

        ShowWarriorDialog(Tutorial_Txt.STEP_05_MESSAGE_05, () =>
            {
                TutorialBoardController boardController = (TutorialBoardController)(AManager<BattleController>.Instance.BoardController);

                GameObject board = GameObject.Find("BoardFrame");
                ShowHintForBigObject(Tutorial_Txt.STEP_05_HINT_06, board.GetComponent<RectTransform>());
                // Three more type-2 drops are queued for the free-play hint over the whole board.
                boardController.tutotialDropBlocks = new Queue<int>(new[] { 2, 2, 2 });

                AManager<BattleController>.Instance.StateMachine.onPhaseChange += ToStep05_10;
            });
    }

    private void ToStep05_10(BattlePhase phase)
    {
        // The first BLOCK_ROUTINES phase, the board resolving a move, ends the step.
        if (phase == BattlePhase.BLOCK_ROUTINES)
        {
            HideHints();
            ToNextStep(Step05_10);
        }
    }

    private void Step05_10()
    {
        AManager<BattleController>.Instance.StateMachine.onPhaseChange -= ToStep05_10;

        // Waits for ENDING, shows the win prizes, then loads the village and stores Step08_00 for
        // after that load.
        AManager<BattleController>.Instance.StateMachine.onPhaseChange += phase =>
            {
                if (phase != BattlePhase.ENDING)
                {
                    return;
                }

                List<Resource> prizes = new List<Resource>
                    {
                        new Resource(ResourceType.CONTRACT_WARRIOR, 1),
                        new Resource(ResourceType.COIN, 50)
                    };

                AManager<UIManager>.Instance.ShowPlayerWin(prizes, () =>
                    {
                        ToVillage();
                        ToNextStep(Step08_00, true);
                    });
            };
    }

    private void Step08_00()
    {
        // The phase name is set to STEP_06 although the method is numbered 08.
        currentStepName = Steps.STEP_06;

        ShowWarriorDialog(Tutorial_Txt.STEP_08_MESSAGE_01, () => ShowWarriorDialog(Tutorial_Txt.STEP_08_MESSAGE_02, () =>
            {
                ToNextStep(Step08_01);
            }));
    }

    private void Step08_01()
    {
        // Waits for a click on AdviceButton, then a dialog, then the final win screen.
        ToAnyPanel("AdviceButton", Tutorial_Txt.STEP_08_HINT_01, () =>
            ShowWarriorDialog(Tutorial_Txt.STEP_08_MESSAGE_03, () =>
                {
                    List<Resource> prizes = new List<Resource>
                        {
                            new Resource(ResourceType.DIAMOND, 5),
                            new Resource(ResourceType.SPELL_RESURRECTION, 3),
                            new Resource(ResourceType.SPELL_LIGHT, 3),
                            new Resource(ResourceType.SPELL_HEAL, 3)
                        };

                    AManager<UIManager>.Instance.ShowPlayerFinalWin(prizes, () =>
                        {
                            // A null step makes TutorialIsDone persist the done flag and return,
                            // so nothing further runs.
                            ToNextStep(null);
                            // The rate prompt shows only on Android and only when the store rating
                            // hasn't been recorded as done.
                            if (!AManager<PersistenceManager>.Instance.GetIsAppRatedInStore() && Application.platform == RuntimePlatform.Android)
                            {
                                AManager<UIManager>.Instance.ShowRateApp();
                            }
                        });
                }));
    }

    private void WaitAndToNextStep(UnityAction nextStep, bool sceneChanged = false)
    {
        // Defers ToNextStep by one frame through the coroutine below.
        StartCoroutine(ToNextStepCoroutine(nextStep, sceneChanged));
    }

    private IEnumerator ToNextStepCoroutine(UnityAction nextStep, bool sceneChanged = false)
    {
        yield return null;

        ToNextStep(nextStep, sceneChanged);
    }

    private void ToNextStep(UnityAction nextStep, bool sceneChanged = false, bool hideHints = true)
    {
        // The step is stored first, so a later OnLevelWasLoaded picks it up even when it isn't run
        // here.
        currentStep = nextStep;

        // With sceneChanged the step waits for OnLevelWasLoaded; hideHints is only read on this
        // branch.
        if (sceneChanged)
        {
            if (hideHints)
            {
                HideHints();
            }
        }
        else
        {
            // A null next step ends the tutorial here, before any debug text or analytics.
            if (TutorialIsDone())
            {
                return;
            }

            if (AManager<GameControl>.Instance.DebugMode)
            {
                SetMessageDebugStep();
            }

            // Input is blocked for one frame and the step runs at once, in the same frame; the
            // analytics event then takes its name from currentStep's method.
            StartCoroutine(BlockCanvasBeforeNextStep());
            currentStep();

            AManager<AnalyticsManager>.Instance.LogTutorialEvent(currentStep.Method.Name);
        }
    }

    private IEnumerator ProcessNextStep(UnityAction action)
    {
        // Used by OnLevelWasLoaded: one frame passes before the step runs, and this path logs no
        // analytics event.
        yield return null;

        action();
    }

    private IEnumerator BlockCanvasBeforeNextStep()
    {
        // The full-screen clear image soaks up taps for exactly one frame, then is destroyed.
        GameObject block = CreateBlock();
        yield return null;
        UnityEngine.Object.Destroy(block);
    }

    private GameObject CreateBlock()
    {
        // The image is transparent but still receives raycasts, and zero-to-one anchors stretch it
        // over the whole canvas; the caller must destroy it.
        GameObject block = new GameObject("Block");
        RectTransform blockTransform = block.AddComponent<RectTransform>();
        Image image = block.AddComponent<Image>();
        image.color = Color.clear;
        // Parented to the UIManager's current canvas directly, not to the CurrentCanvas property
        // used for hints.
        blockTransform.SetParent(AManager<UIManager>.Instance.CurrentCanvas.transform, false);
        blockTransform.anchoredPosition = Vector2.zero;
        blockTransform.anchorMin = Vector2.zero;
        blockTransform.anchorMax = Vector2.one;

        return block;
    }

    /// <summary>
    /// Not a pure query: whenever currentStep is null it also writes the persisted done flag.
    /// </summary>
    private bool TutorialIsDone()
    {
        if (currentStep != null)
        {
            return false;
        }

        AManager<PersistenceManager>.Instance.TutorialIsDone = true;

        return true;
    }

    private void ToBattle()
    {
        AManager<GameControl>.Instance.LoadBattleScene();
    }

    private void ToVillage()
    {
        AManager<GameControl>.Instance.LoadVillageScene(0);
    }

    private void ShowDialog(Tutorial_Txt name, Tutorial_Txt message, UnityAction nextButtonCallback)
    {
        AManager<UIManager>.Instance.ShowTutorialDialog(name, message, nextButtonCallback);
    }
    private void ShowDialog(Tutorial_Txt name, string message, UnityAction nextButtonCallback)
    {
        AManager<UIManager>.Instance.ShowTutorialDialog(name, message, nextButtonCallback);
    }

    private void ShowDialog(Tutorial_Txt name, Tutorial_Txt message, TutorialDialogView.Images image, UnityAction nextButtonCallback)
    {
        AManager<UIManager>.Instance.ShowTutorialDialog(name, message, image, nextButtonCallback);
    }

    private void ShowWarriorDialog(Tutorial_Txt message, UnityAction nextButtonCallback)
    {
        // Both warrior overloads use WARRIOR_NAME as the speaker; one takes a text key, the other
        // a ready string.
        ShowDialog(Tutorial_Txt.WARRIOR_NAME, message, nextButtonCallback);
    }
    private void ShowWarriorDialog(string message, UnityAction nextButtonCallback)
    {
        ShowDialog(Tutorial_Txt.WARRIOR_NAME, message, nextButtonCallback);
    }

    private void ShowMageDialog(Tutorial_Txt message, UnityAction nextButtonCallback)
    {
        ShowDialog(Tutorial_Txt.MAGE_NAME, message, nextButtonCallback);
    }

    private void ShowInteractionUnitsDialog(Tutorial_Txt message, UnityAction nextButtonCallback)
    {
        // Same warrior speaker but with the INTERACTION picture in the dialog.
        ShowDialog(Tutorial_Txt.WARRIOR_NAME, message, TutorialDialogView.Images.INTERACTION, nextButtonCallback);
    }

    private void ShowHintWithDelay(Tutorial_Txt hint, RectTransform objTransform, bool rectangleCollider = false, bool rectangleShape = false)
    {
        StartCoroutine(ShowHintWithDelayCor(hint, objTransform, rectangleCollider, rectangleShape));
    }

    private IEnumerator ShowHintWithDelayCor(Tutorial_Txt hint, RectTransform objTransform, bool rectangleCollider = false, bool rectangleShape = false)
    {
        // Waits one frame so the target's layout is settled before its screen rectangle is
        // measured.
        yield return null;

        ShowHint(hint, objTransform, rectangleCollider, rectangleShape);
    }

    private HintRayCastBlocker ShowHint(Tutorial_Txt hint, RectTransform objTransform, bool rectangleCollider = false, bool rectangleShape = false)
    {
        return ShowHint(AManager<LocaleManager>.Instance.TutorialText(hint), objTransform, rectangleCollider, rectangleShape);
    }

    private HintRayCastBlocker ShowHint(string hint, RectTransform objTransform, bool rectangleCollider = false, bool rectangleShape = false)
    {
        // Creates the hint panel and measures the target in screen space; the panel is pushed so
        // HideHints removes it later.
        HintInfo hintInfo = CreateHintInfo(objTransform);

        Vector3 screenPosition = hintInfo.ScreenPosition;
        // z carries a radius, half the larger side; a 120 by 80 target gives 60.
        screenPosition.z = Mathf.Max(hintInfo.Width, hintInfo.Height) / 2;

        // Rect.position holds the target's centre point, not its corner.
        Rect rect = new Rect { position = new Vector2(screenPosition.x, screenPosition.y), size = new Vector2(hintInfo.Width, hintInfo.Height) };

        // rectangleCollider picks a rectangular blocker area over a circle; rectangleShape does
        // the same for the spotlight.
        if (rectangleCollider)
        {
            hintInfo.HintRayCastBlocker.SetData(objTransform, rect, hint);
        }
        else
        {
            hintInfo.HintRayCastBlocker.SetData(objTransform, screenPosition, hint);
        }

        if (rectangleShape)
        {
            cameraHint.SetRect(rect);
        }
        else
        {
            cameraHint.SetPositionAndRadius(screenPosition);
        }

        return hintInfo.HintRayCastBlocker;
    }

    private void ShowHintForBigObject(Tutorial_Txt hint, RectTransform objTransform)
    {
        HintInfo hintInfo = CreateHintInfo(objTransform);

        Vector3 screenPosition = hintInfo.ScreenPosition;

        Rect rect = new Rect { position = new Vector2(screenPosition.x, screenPosition.y), size = new Vector2(hintInfo.Width, hintInfo.Height) };

        // For large targets like the board: no radius is computed and the spotlight is always the
        // target's rectangle.
        hintInfo.HintRayCastBlocker.SetDataForBigObject(objTransform, rect, AManager<LocaleManager>.Instance.TutorialText(hint));

        cameraHint.SetRect(rect);
    }

    private void ShowGemsHorizontalHint(Tutorial_Txt hint, Vector2 gemPosition, int count, bool toLeft = false)
    {
        RectTransform gemTransform = GetGemTransform(gemPosition);
        HintInfo hintInfo = CreateHintInfo(gemTransform);

        Vector3 screenPosition = hintInfo.ScreenPosition;
        screenPosition.z = Mathf.Max(hintInfo.Width, hintInfo.Height) / 2;

        Rect rect = new Rect { position = new Vector2(screenPosition.x, screenPosition.y), size = new Vector2(hintInfo.Width, hintInfo.Height) };

        hintInfo.HintRayCastBlocker.SetDataHorizontal(gemTransform, rect, AManager<LocaleManager>.Instance.TutorialText(hint));

        // The spotlight widens to count gems and its centre moves right by (count - 1)
        // half-widths; with 50-pixel gems and count 4 it is 200 wide and shifted 75 to the right.
        cameraHint.SetRect(new Rect { position = new Vector2(screenPosition.x + (count - 1) * rect.width / 2, screenPosition.y), size = new Vector2(count * rect.width, rect.height) });
    }

    private void ShowGemsVerticalHint(Tutorial_Txt hint, Vector2 gemPosition, int count, bool toUp = false)
    {
        RectTransform gemTransform = GetGemTransform(gemPosition);
        HintInfo hintInfo = CreateHintInfo(gemTransform);

        Vector3 screenPosition = hintInfo.ScreenPosition;
        screenPosition.z = Mathf.Max(hintInfo.Width, hintInfo.Height) / 2;

        Rect rect = new Rect { position = new Vector2(screenPosition.x, screenPosition.y), size = new Vector2(hintInfo.Width, hintInfo.Height) };

        hintInfo.HintRayCastBlocker.SetDataVertical(gemTransform, rect, AManager<LocaleManager>.Instance.TutorialText(hint));

        // Screen y grows upward, so the column runs downward: with 50-pixel gems and count 4 the
        // spotlight is 200 tall and its centre drops by 75.
        cameraHint.SetRect(new Rect { position = new Vector2(screenPosition.x, screenPosition.y - (count - 1) * rect.height / 2), size = new Vector2(rect.width, count * rect.height) });
    }

    private RectTransform GetGemTransform(Vector2 gemPosition)
    {
        TutorialBoardController boardController = (TutorialBoardController)(AManager<BattleController>.Instance.BoardController);
        // Board cells are indexed [x, y] from the truncated vector components.
        Block block = boardController.Blocks[(int)gemPosition.x, (int)gemPosition.y];

        return block.GetComponent<RectTransform>();
    }

    private void HideHints()
    {
        // Without a CameraHint in the scene nothing is hidden and panels stay in the stack until a
        // later call.
        if (CameraHint == null)
        {
            return;
        }

        CameraHint.enabled = false;

        if (hints.Count > 0)
        {
            while (hints.Count > 0)
            {
                GameObject go = hints.Pop();

                // Panels destroyed along with their scene still sit in the stack as null; they are
                // popped and skipped.
                if (go == null)
                {
                    continue;
                }

                UnityEngine.Object.Destroy(go);
            }
        }
    }

    /// <summary>
    /// Screen size of a hint target; corners come in GetWorldCorners order (bottom-left, top-left,
    /// top-right, bottom-right), so width is top-right minus top-left and height is top-left minus
    /// bottom-left.
    /// </summary>
    private sealed class HintInfo
    {
        public HintInfo(Vector3[] screenCorners, Vector3 screenPosition, HintRayCastBlocker hintRayCastBlocker)
        {
            Width = screenCorners[2].x - screenCorners[1].x;
            Height = screenCorners[1].y - screenCorners[0].y;

            ScreenPosition = screenPosition;

            HintRayCastBlocker = hintRayCastBlocker;
        }

        public Vector3 ScreenPosition { get; private set; }
        public HintRayCastBlocker HintRayCastBlocker { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
    }

    private HintInfo CreateHintInfo(RectTransform objTransform)
    {
        // Turns the spotlight on before a panel is added; every hint variant goes through this
        // method.
        CameraHint.enabled = true;

        GameObject panel = Instantiate(AManager<AngoriaAssetsStore>.Instance.GetHintPanel());
        RectTransform panelRectTransform = panel.GetComponent<RectTransform>();
        panelRectTransform.transform.SetParent(CurrentCanvas.transform, false);

        Canvas canvas = objTransform.GetComponentInParent<Canvas>();
        // A screen-space overlay canvas lays its objects out in screen pixels already. Any other
        // is projected through its world camera, or the main camera when it has none.
        Camera camera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera ?? Camera.main;

        // With no camera the canvas is an overlay, and world positions are already screen pixels.
        Vector3 screenPosition = camera == null ? objTransform.position : camera.WorldToScreenPoint(objTransform.position);

        Vector3[] screenCorners = new Vector3[4];

        objTransform.GetWorldCorners(screenCorners);

        for (int i = 0; i < screenCorners.Length; i++)
        {
            screenCorners[i] = camera == null ? screenCorners[i] : camera.WorldToScreenPoint(screenCorners[i]);
        }

        float height = screenCorners[1].y - screenCorners[0].y;

        // For a top-pivoted target the position is its top edge, so half the height moves it to
        // the centre; 100 high at y 500 gives 450.
        if (Mathf.Approximately(objTransform.pivot.y, 1))
        {
            screenPosition.y -= height / 2;
        }

        hints.Push(panel);

        return new HintInfo(screenCorners, screenPosition, panel.GetComponent<HintRayCastBlocker>());
    }

    private void ToHirePanel(UnityAction callback)
    {
        ToAnyPanel("HireButton", Tutorial_Txt.STEP_02_HINT_01, callback);
    }

    private void ToTrainingPanel(UnityAction callback)
    {
        ToAnyPanel("BaracksButton", Tutorial_Txt.STEP_04_HINT_01, callback);
    }

    private void ToShopPanel(UnityAction callback)
    {
        ToAnyPanel("ShopButton", Tutorial_Txt.STEP_03_HINT_02, callback);
    }

    private void ToAnyPanel(string buttonName, Tutorial_Txt hint, UnityAction callback)
    {
        StartCoroutine(ToAnyPanelCoroutine(buttonName, hint, callback));
    }

    /// <summary>
    /// GameObject.Find only sees active objects, so this polls frame by frame until the named
    /// button is active; it yields once more after finding it.
    /// </summary>
    private IEnumerator ToAnyPanelCoroutine(string buttonName, Tutorial_Txt hint, UnityAction callback)
    {
        GameObject buttonGameObject = null;

        while (buttonGameObject == null)
        {
            buttonGameObject = GameObject.Find(buttonName);
            yield return null;
        }

        Button button = buttonGameObject.GetComponent<Button>();

        // The click wrapper removes itself, hides the hint and then runs the step's callback.
        AddListenerToButtonWithCleanup(button, () =>
            {
                HideHints();
                callback();
            });

        ShowHint(hint, buttonGameObject.GetComponent<RectTransform>());
    }

    private void ShowBackToVillageHint(string panelName, UnityAction callback)
    {
        Transform panel = FindAnyPanel(panelName).transform;

        Button backBtn = panel.FindChild("BackBtn").GetComponent<Button>();

        AddListenerToButtonWithCleanup(backBtn, () =>
            {
                HideHints();
                callback();
            });

        // Every back-button hint uses the same STEP_03_HINT_01 text whatever the panel.
        ShowHint(Tutorial_Txt.STEP_03_HINT_01, backBtn.GetComponent<RectTransform>());
    }

    private GameObject FindAnyPanel(string name)
    {
        // Prefers an instantiated copy named with "(Clone)", falling back to the plain name; null
        // when neither is active.
        GameObject panel = GameObject.Find(name + "(Clone)") ?? GameObject.Find(name);

        return panel;
    }

    private void ShowHireStep(UnityAction callback)
    {
        StartCoroutine(ShowHireStepCoroutine(callback));
    }

    private IEnumerator ShowHireStepCoroutine(UnityAction callback)
    {
        yield return null;

        GameObject publicHouseObj = null;

        // Polls each frame until the hire panel, opened by the earlier click, becomes active.
        while (publicHouseObj == null)
        {
            publicHouseObj = FindAnyPanel("PublicHousePanel");
            yield return null;
        }

        Transform publicHousePanel = publicHouseObj.transform;

        Button hireButton = publicHousePanel.FindChild("Content/UnitPanel/RightWrapper/HireButton").GetComponent<Button>();

        AddListenerToButtonWithCleanup(hireButton, callback);

        ShowHint(Tutorial_Txt.STEP_02_HINT_02, hireButton.GetComponent<RectTransform>(), true);
        CameraHint.SetScale(1.2f);
    }

    private void ShowTrainingStep(UnityAction callback)
    {
        Transform trainingPanel = FindAnyPanel("TrainingPanel").transform;
        Button trainingButton = trainingPanel.FindChild("Content/UnitPanel/Wrapper/MainUnitPanel/RightWrapper/Wrapper/ResourceTimeTrainingPanel/TimeTrainingButton").GetComponent<Button>();

        AddListenerToButtonWithCleanup(trainingButton, callback);

        ShowHint(Tutorial_Txt.STEP_04_HINT_02, trainingButton.GetComponent<RectTransform>(), true);
        CameraHint.SetScale(1.2f);
    }

    /// <summary>
    /// Adds the entry or overwrites it, creating the step's inner dictionary on first use.
    /// </summary>
    private void AddObject(string step, string name, object obj)
    {
        if (!stepsObjectsDictionary.ContainsKey(step))
        {
            stepsObjectsDictionary.Add(step, new Dictionary<string, object>());
        }

        Dictionary<string, object> stepDictionary = stepsObjectsDictionary[step];

        if (!stepDictionary.ContainsKey(name))
        {
            stepDictionary.Add(name, obj);
        }
        else
        {
            stepDictionary[name] = obj;
        }
    }

    private bool HasObject(string step, string name)
    {
        return stepsObjectsDictionary.ContainsKey(step) && stepsObjectsDictionary[step].ContainsKey(name);
    }

    /// <summary>
    /// Throws if the step or name was never added or the stored value isn't a T; callers check
    /// HasObject or have added it beforehand.
    /// </summary>
    private T GetObject<T>(string step, string name)
    {
        return (T)stepsObjectsDictionary[step][name];
    }

    private void ClearEnviropment()
    {
        // Wipes the flags of every step, not only the current one.
        stepsObjectsDictionary.Clear();
    }

    private SpellPanel SpellPanel
    {
        get
        {
            return AManager<BattleUIController>.Instance.spellPanel;
        }
    }

    private SpellButtonView LightButton
    {
        get
        {
            // List.Find returns null when no button of that spell type is present.
            return SpellPanel.spellButtons.Find(spellButton => spellButton.Spell.type == ResourceType.SPELL_LIGHT);
        }
    }

    private SpellButtonView ResurrectionButton
    {
        get
        {
            return SpellPanel.spellButtons.Find(spellButton => spellButton.Spell.type == ResourceType.SPELL_RESURRECTION);
        }
    }

    private SpellButtonView HealthButton
    {
        get
        {
            return SpellPanel.spellButtons.Find(spellButton => spellButton.Spell.type == ResourceType.SPELL_HEAL);
        }
    }

    private Button AttackButton
    {
        get
        {
            Transform panel = FindAnyPanel("GeneralEnemySearcher").transform;

            Button btn = panel.FindChild("EnemySearcher/Content/EnemyContainer/InnerContainer/Wrapper/Buttons/AttackButton").GetComponent<Button>();

            return btn;
        }
    }

    private Button AccelerateButton
    {
        get
        {
            Transform panel = FindAnyPanel("GeneralModalPanel").transform;
            // The confirm button is looked up by a fixed path inside the modal, including its
            // "(Clone)" suffix.
            Button btn = panel.FindChild("ModalCover/ContentGroup/Background/ButtonPanel/YesButtonContainer/SpendingResourceButton(Clone)").GetComponent<Button>();

            return btn;
        }
    }

    /// <summary>
    /// Only the most recent wrapped listener is tracked; a new registration replaces the tracked
    /// pair.
    /// </summary>
    private Button currentButton;
    private UnityAction currentCallback;

    private void AddListenerToButtonWithCleanup(Button button, UnityAction callback)
    {
        UnityAction localCallback = () =>
            {
                // The wrapper detaches itself before running the callback, so one click advances
                // only once and the callback can register a fresh wrapper.
                CleanupListener();
                callback();
            };

        button.onClick.AddListener(localCallback);

        currentButton = button;
        currentCallback = localCallback;
    }

    private void CleanupListener()
    {
        if (currentButton == null)
        {
            return;
        }

        currentButton.onClick.RemoveListener(currentCallback);

        currentButton = null;
        currentCallback = null;
    }

    private void CreateDebugStep()
    {
        debugStepPanel = Instantiate(AManager<AngoriaAssetsStore>.Instance.GetStepDebugPanel());
        debugStepPanel.transform.SetParent(CurrentCanvas.transform, false);
    }

    private void SetMessageDebugStep()
    {
        // потрібно для дебагу. 
        // показує поточний крок, щоб не шукати його самому коли щось пішло не так.
        if (debugStepPanel != null)
        {
            // The first child of the debug panel holds the Text component that shows the name.
            debugStepPanel.transform.GetChild(0).GetComponent<Text>().text = currentStep.Method.Name;
        }
    }

    private KeyValuePair<UnitType, int> BotHit(UnitType unitType, int count)
    {
        // The pair goes to TutBOT.SetBotHits as a unit type and a count.
        return new KeyValuePair<UnitType, int>(unitType, count);
    }

    private void OnLevelStartLoading(string sceneName)
    {
        // Fires when loading begins, before OnLevelWasLoaded, so the old scene's hints are gone by
        // the time the stored step runs.
        HideHints();
    }
}
