using Assets.Scripts.UI.General;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    static T Find<T>(TestGame game) where T : UnityEngine.Object
    {
        Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<T>() != null, 60), "no " + typeof(T).Name + " shown");
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>A press on the control's button, then a frame.</summary>
    static void Press(Component control)
    {
        control.GetComponent<Button>().OnSubmit(null);
        EngineHost.Step();
    }

    /// <summary>The dialog's next button, pressed once the dialog is shown.</summary>
    static void Next(TestGame game)
    {
        Press(Find<TutorialDialogView>(game).nextButton);
    }

    /// <summary>A press on the named object once the tutorial's hint is on it.</summary>
    static void Tap(TestGame game, string name)
    {
        Assert.True(game.Run(() => GameObject.Find(name) != null && UnityEngine.Object.FindObjectOfType<HintRayCastBlocker>() != null, 10), "no hint on " + name);
        Press(GameObject.Find(name).transform);
    }

    static void Hinted(TestGame game, Tutorial_Txt hint)
    {
        string text = AManager<LocaleManager>.Instance.TutorialText(hint);
        Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<HintRayCastBlocker>()?.hintText.text == text, 10), "no hint " + hint);
    }

    /// <summary>The player's move once it is their turn, unless the battle has ended.</summary>
    static void Move(TestGame game, BattleController battle)
    {
        Assert.True(game.Run(() => BattleTests.Ready(battle), 60), "not the player's turn");
        if (battle.Phase != BattlePhase.ENDING)
            BattleTests.Move(battle);
        EngineHost.Step();
    }

    /// <summary>The hinted drag of the gem at (x, y) once it is the player's turn.</summary>
    static void Drag(TestGame game, BattleController battle, int x, int y, Vector2 delta)
    {
        Assert.True(game.Run(() => BattleTests.Ready(battle), 60), "not the player's turn");
        var drag = new PointerEventData(null) { delta = delta };
        battle.BoardController.BlockGrid[x, y].OnDrag(drag);
        battle.BoardController.BlockGrid[x, y].OnEndDrag(drag);
        Assert.True(game.Run(() => battle.Phase != BattlePhase.PLAYER_TURN, 5), "the drag made no move");
    }

    [Fact]
    public void ANewPlayerPlaysTheTutorialThroughToItsEnd()
    {
        using var game = new TestGame();
        game.Boot(false);
        ResourceManager resources = AManager<ResourceManager>.Instance;
        int coins = resources.GetRes(ResourceType.COIN).count;

        TutorialDialogView dialog = Find<TutorialDialogView>(game);
        Assert.Equal(Constants.SceneName.BATTLE, Application.loadedLevelName);
        BattleController battle = BattleController.Instance;
        Assert.IsType<TutBOT>(battle.BOT);
        Assert.IsType<TutorialBoardController>(battle.BoardController);
        Assert.Equal("4114331", string.Concat(Enumerable.Range(0, 7).Select(x => battle.BoardController.BlockGrid[x, 0].Type)));
        BattleUnit bandit = battle.GetEnemyUnitOfType(UnitType.WARRIOR);
        Assert.Equal("ENEMY_BANDIT_WEAK", bandit.UnitData.id);
        Assert.Equal(15, bandit.Health);

        // step 1: two lines of the warrior, then a hint at the light spell, cast on the bandit
        Press(dialog.nextButton);
        Next(game);
        HintRayCastBlocker hint = Find<HintRayCastBlocker>(game);
        Assert.Equal(AManager<LocaleManager>.Instance.TutorialText(Tutorial_Txt.STEP_01_HINT_01), hint.hintText.text);
        BattleUIController ui = AManager<BattleUIController>.Instance;
        SpellButtonView light = ui.spellPanel.spellButtons.Find(b => b.Spell.type == ResourceType.SPELL_LIGHT);
        // the hint sits under the spell, whose overlay canvas lays it out in screen pixels
        Assert.Equal(light.transform.position.x, hint.hintPanel.position.x);
        // a second tap on the spell before its target, and the battle's win is still shown once
        Press(light);
        Press(light);
        Press(ui.GetUnitView(bandit));
        Assert.Equal((BattlePhase.ENDING, 0), (battle.Phase, resources.LightSpell));

        BattleRewardView win = Find<BattleRewardView>(game);
        Assert.Equal(1, resources.GetRes(ResourceType.CONTRACT_ARCHER).count);
        Assert.Equal(coins + 50, resources.GetRes(ResourceType.COIN).count);
        Press(win.GetComponent<BorderlessPanel>().closeButton);
        Next(game);
        UserWelcomeView welcome = Find<UserWelcomeView>(game);
        welcome.nameInput.text = "Arthur";
        Press(welcome.okayButton);
        Next(game);
        Assert.True(game.Run(() => Application.loadedLevelName == Constants.SceneName.VILLAGE), "not in the village");

        // step 2: the tavern, where the archer's contract hires the archer
        Next(game);
        Tap(game, "HireButton");
        Next(game);
        Next(game);
        Tap(game, "RightWrapper/HireButton");
        Assert.Contains(AManager<UnitManager>.Instance.PlayerUnits, unit => unit.Type.type == UnitType.SHOOTER);

        // step 3: back to the village and into the shop, where the first chest is bought and the last one opened
        Next(game);
        Tap(game, "BackBtn");
        Tap(game, "ShopButton");
        Next(game);
        Next(game);
        Tap(game, "BuyButton");
        Press(EconomyUi.Dialog.YesButtonContainer.GetComponentInChildren<Button>());
        Next(game);
        Press(UnityEngine.Object.FindObjectOfType<ShopEntriesBuilder>().Views.Last().openButton);
        Press(EconomyUi.Dialog.YesButtonContainer.GetComponentInChildren<Button>());
        Next(game);

        // step 4: the barracks, where a training is started and sped up
        Next(game);
        Tap(game, "BaracksButton");
        Tap(game, "TimeTrainingButton");
        Tap(game, "AccelerateButton");
        Tap(game, "SpendingResourceButton(Clone)");
        Next(game);
        Tap(game, "BackBtn");

        // step 5: the map, the district's warrior camp and its battle
        Tap(game, "SearchEnemyButton");
        Tap(game, "METIS_D");
        Hinted(game, Tutorial_Txt.STEP_05_HINT_03);
        Press(UnityEngine.Object.FindObjectOfType<DistrictMapView>().GetDistrictPointMapView(DistrictPointID.METIS_DISTRICT_CAMP_WARRIOR));
        Next(game);
        Next(game);
        battle = BattleController.Instance;
        // the hinted row at (2, 2), its gem at (5, 2) dragged west; the hinted column at (0, 4), its top gem dragged south
        Drag(game, battle, 5, 2, new Vector2(-12, 3));
        Next(game);
        Drag(game, battle, 0, 4, new Vector2(3, -12));
        Next(game);
        // the weakened witch, alive above a quarter of her health, takes the light spell
        Hinted(game, Tutorial_Txt.STEP_01_HINT_01);
        BattleUnit witch = battle.GetEnemyUnitOfType(UnitType.MAGE);
        Assert.True(witch.Health > witch.MaxHealth / 4, "the witch has " + witch.Health);
        ui = AManager<BattleUIController>.Instance;
        Press(ui.spellPanel.spellButtons.Find(b => b.Spell.type == ResourceType.SPELL_LIGHT));
        Hinted(game, Tutorial_Txt.STEP_01_HINT_02);
        Press(ui.GetUnitView(witch));
        Next(game);
        Hinted(game, Tutorial_Txt.STEP_05_HINT_06);
        while (battle.Phase != BattlePhase.ENDING)
            Move(game, battle);
        Press(Find<BattleRewardView>(game).GetComponent<BorderlessPanel>().closeButton);

        // the advisor, and the last rewards
        Next(game);
        Next(game);
        Tap(game, "AdviceButton");
        Next(game);
        Press(Find<BattleRewardView>(game).GetComponent<BorderlessPanel>().closeButton);
        Assert.True(AManager<PersistenceManager>.Instance.TutorialIsDone);
        // the profile that the end of the tutorial saves: the name, and the archer trained in the team
        string me = "{\"uid\":" + AManager<PersistenceManager>.Instance.UserId + "}";
        Assert.True(game.Run(() => World.Api(game, "get_u", me)["nick"].Value == "Arthur"
            && UserData.GetActiveTeamFromBase64(World.Api(game, "get_u", me)["team64"]).Exists(unit => unit.id == "ARCHER" && unit.level == 2)), "the profile was not saved");
    }

    [Fact]
    public void ANameWithinTheLimitsIsTakenAndSavedWithTheProfile()
    {
        using var game = new TestGame();
        game.Boot();
        bool entered = false;

        AManager<UIManager>.Instance.ShowEnterName(() => entered = true);
        UserWelcomeView view = Find<UserWelcomeView>(game);
        // 3 to 10 letters, spaces around them left out
        foreach (string name in new[] { "", "  Al  ", "Maximiliano" })
        {
            view.nameInput.text = name;
            Press(view.okayButton);
            Assert.False(entered, name);
        }
        view.nameInput.text = " Art \"Bo\" ";
        Press(view.okayButton);
        Assert.True(entered);

        // the server's copy of the profile, which the next start loads, gets the name
        string data64 = null;
        bool asking = false;
        Assert.True(game.Run(() =>
        {
            if (!string.IsNullOrEmpty(data64) && UserData.GetUserDataFromBase64(data64).userName == "Art \"Bo\"")
                return true;
            if (!asking)
            {
                asking = true;
                AManager<ServerManager>.Instance.FindUserProfile((node, error) => { data64 = node["response"]["data64"]; asking = false; });
            }
            return false;
        }, 10), "the name was not saved");
    }
}
