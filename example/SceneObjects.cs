// The scenes' own objects (engine content that is not written): what the game's code finds in them by tag, name or
// type, and the scene scripts that no code creates, each button's click calling its script's handler as the editor wires it.
using System;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SceneObjects : MonoBehaviour
{
    static GameObject salesView;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Created first (see Host), it builds the new scene's objects before the game's handlers look for them.</summary>
    private void OnLevelWasLoaded(int level)
    {
        Create(Application.loadedLevelName);
    }

    public static void Create(string scene)
    {
        GameObject camera = Host.Build("Main Camera", null, typeof(Camera), typeof(CameraHint));
        camera.GetComponent<CameraHint>().hintMaterial = Resources.Load<Material>("Materials/HintMaterial");
        if (scene == Constants.SceneName.STORY_LINE || scene == Constants.SceneName.METIS_D)
            camera.AddComponent<StoryLineCamera>();
        if (scene == Constants.SceneName.VILLAGE || scene == Constants.SceneName.STORY_LINE)
            Host.Build("HintCanvas", null, typeof(Canvas));
        Host.Build("SecondOverlayCanvas", null, typeof(Canvas)).tag = "SecondOverlayCanvas";
        GameObject canvas = Asleep("OverlayCanvas");
        if (scene == Constants.SceneName.LOAD)
            Host.Child(canvas, "Loader", typeof(Slider)).tag = "Loader";
        else if (scene == Constants.SceneName.VILLAGE)
            Village(canvas);
        else if (scene == Constants.SceneName.BATTLE)
        {
            Host.Child(Host.Child(canvas, "BoardFrame"), "BoardControllerMask").tag = "BoardControllerMask";
            Wire<OpenBattleInfo>(canvas, "BattleHelpButton", help => help.Open);
        }
        else if (scene == Constants.SceneName.STORY_LINE)
            StoryLine(canvas);
        else if (scene == Constants.SceneName.METIS_D)
            District(canvas);
        canvas.SetActive(true);
        // Its Awake puts the board under the mask, awake by now.
        if (scene == Constants.SceneName.BATTLE)
            Host.Build("BattleController", null, typeof(BattleController));
    }

    static void Village(GameObject canvas)
    {
        Wire<OpenPublicHousePanel>(canvas, "HireButton", open => open.Open);
        Badge(Wire<OpenShopPanel>(canvas, "ShopButton", open => open.Open), "FreeShopEntry");
        Wire<OpenTrainingPanel>(canvas, "BaracksButton", open => open.Open);
        Badge(Wire<OpenCreateMagicPanel>(canvas, "MagicButton", open => open.Open), "CreateMagicCount");
        Wire<OpenAchievementsPanel>(canvas, "AchievementsButton", open => open.Open).badgeCount.gameObject.tag = "NewAchievementsCount";
        Badge(Wire<OpenAttackReportPanel>(canvas, "AttackReportsButton", open => open.Open), "DefenceCount");
        Wire<OpenRatingPanel>(canvas, "RatingButton", open => open.Open);
        Wire<OpenSettings>(canvas, "SettingsButton", open => open.Open);
        Wire<OpenGoldBank>(canvas, "GoldBankButton", open => open.OnClick);
        Wire<OpenGemBank>(canvas, "GemBankButton", open => open.OnClick);
        Wire<OpenFoodBank>(canvas, "FoodBankButton", open => open.OnClick);
        Wire<ContinueStoryLineBtn>(canvas, "SearchEnemyButton", map => map.OnClick);
        Wire<StartFromTheBeginning>(canvas, "StartFromTheBeginningButton", restart => restart.OnClick);
        Wire<GooglePlusButton>(canvas, "GooglePlusButton", google => google.OnClick);

        AdvisorVillageController advisor = Host.Child(canvas, "Advisor").AddComponent<AdvisorVillageController>();
        advisor.adviceButton = Wire<OpenAdvisorPanel>(advisor.gameObject, "AdviceButton", open => open.Open).GetComponent<Button>();
        advisor.adviceText = Host.Child(advisor.gameObject, "AdviceText", typeof(Text)).GetComponent<Text>();
        if (!salesView)
        {
            salesView = Host.Prefab<SalesView>().gameObject;
            salesView.GetComponent<SalesView>().salesStickersSprites = Host.Art("village_sticker_coins_bonus", "village_sticker_combo_diamonds");
        }
        SalesController sales = Host.Child(canvas, "Sales").AddComponent<SalesController>();
        (sales.container, sales.viewPrefab) = (sales.transform, salesView);

        LifeContainer lives = Host.Child(canvas, "LifeContainer", typeof(LifeContainer)).GetComponent<LifeContainer>();
        foreach (Image extra in lives.numLifeImages.Skip(3))
            DestroyImmediate(extra.gameObject);
        lives.numLifeImages = lives.numLifeImages.Take(3).ToArray();
        UnityEventTools.AddPersistentListener(lives.lifeInfoButton.onClick, lives.OnLifeInfoClick);
        Host.Child(canvas, "PlayerInfo", typeof(PlayerInfo));
        // The first-login sticker wakes first: hiding itself, it looks for the like sticker while that is still active.
        Host.Child(canvas, "FBFirstLoginSticker", typeof(FBFirstLoginStickerView));
        Host.Child(canvas, "FBLikeSticker", typeof(FBLikeStickerView));

        // The debug row, hidden unless the game control's debug mode is on.
        GameObject debug = Host.Child(canvas, "Debug", typeof(DebugElement));
        Wire<SetNotifiButton>(debug, "SetNotifiButton", set => set.Set);
        Wire<CancelNotifiButton>(debug, "CancelNotifiButton", cancel => cancel.Cancel);
        Wire<TestAdsButton>(debug, "TestAdsButton", ads => ads.TestAdsButtonClick);
        Wire<BattleTestButton>(debug, "BattleTestButton", battle => battle.Battle);
    }

    static void StoryLine(GameObject canvas)
    {
        GameObject world = Asleep("WorldCanvas");
        world.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        DistrictButton metis = Wire<DistrictButton>(world, "METIS_D", district => district.OnClick);
        metis.districtID = DistrictID.METIS;
        Host.Child(metis.gameObject, "QuestPoints", typeof(QuestPointsIndicator));
        GameObject arena = Wire<OpenPvpPanel>(world, "Arena", open => open.Open).gameObject;
        Host.Child(Host.Child(arena, "FingerWrapper"), "FingerPointer", typeof(Animator)).SetActive(false);
        world.SetActive(true);
        Wire<LoadVillageScene>(canvas, "VillageButton", load => load.LoadVillage);
    }

    /// <summary>The map with its points' container and a cloud cover for each of the district's territories.</summary>
    static void District(GameObject canvas)
    {
        GameObject world = Asleep("WorldCanvas");
        world.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        DistrictMapView map = Host.Child(world, "DistrictMap").AddComponent<DistrictMapView>();
        map.gameObject.tag = "DistrictMap";
        map.pointContainer = Host.Child(map.gameObject, "Points").transform;
        map.territoryClouds = Enumerable.Range(0, AManager<StoryLineController>.Instance.districts[DistrictID.METIS].territories.Count)
            .Select(territory => Clouds(map.gameObject, territory)).ToArray();
        world.SetActive(true);
        Wire<LoadVillageScene>(canvas, "VillageButton", load => load.LoadVillage);
        Wire<LoadStoryLineScene>(canvas, "StoryLineButton", load => load.LoadStoryLine);
        Wire<CloseStoryLineUIBtn>(canvas, "CloseStoryLineUIButton", close => close.OnClick);
    }

    /// <summary>
    /// A territory's cover, sized so that CloudContainer's spacing of its clouds (a seventh of a side) stays above its
    /// random step of up to 100, and its cloud a drifting sprite.
    /// </summary>
    static CloudContainer Clouds(GameObject map, int territory)
    {
        CloudContainer clouds = Host.Child(map, "Territory" + territory, typeof(CloudContainer)).GetComponent<CloudContainer>();
        ((RectTransform)clouds.transform).sizeDelta = new Vector2(1400f, 1400f);
        clouds.cloud.AddComponent<SpriteRenderer>();
        clouds.cloud.AddComponent<WorldCloud>();
        return clouds;
    }

    /// <summary>A canvas with the tag of its name, inactive so that what is put in it wakes once all is in place, as a loaded scene's objects do.</summary>
    static GameObject Asleep(string name)
    {
        GameObject canvas = Host.Build(name, null, typeof(Canvas));
        canvas.tag = name;
        canvas.SetActive(false);
        return canvas;
    }

    /// <summary>A button carrying the script T, its click calling the script's handler as the editor wires it.</summary>
    static T Wire<T>(GameObject parent, string name, Func<T, UnityAction> handler) where T : Component
    {
        T script = Host.Child(parent, name, typeof(Button), typeof(T)).GetComponent<T>();
        Host.Click(script, handler(script));
        return script;
    }

    static void Badge(Component button, string tag)
    {
        Host.Child(button.gameObject, "Badge", typeof(BadgeCount)).tag = tag;
    }
}
