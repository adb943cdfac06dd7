using Assets.Scripts.UI.General;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    static T Find<T>(TestGame game) where T : UnityEngine.Object
    {
        Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<T>() != null, 10), "no " + typeof(T).Name + " shown");
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>A press on the control's button, then a frame.</summary>
    static void Press(Component control)
    {
        control.GetComponent<Button>().OnSubmit(null);
        EngineHost.Step();
    }

    [Fact]
    public void ANewPlayerStartsWithTheScriptedBattleAndWinsItWithTheLightSpell()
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

        // two lines of the warrior, then a hint at the light spell, cast on the bandit
        Press(dialog.nextButton);
        Press(Find<TutorialDialogView>(game).nextButton);
        Assert.Equal(AManager<LocaleManager>.Instance.TutorialText(Tutorial_Txt.STEP_01_HINT_01), Find<HintRayCastBlocker>(game).hintText.text);
        BattleUIController ui = AManager<BattleUIController>.Instance;
        Press(ui.spellPanel.spellButtons.Find(b => b.Spell.type == ResourceType.SPELL_LIGHT));
        Press(ui.GetUnitView(bandit));
        Assert.Equal((BattlePhase.ENDING, 0), (battle.Phase, resources.LightSpell));

        BattleRewardView win = Find<BattleRewardView>(game);
        Assert.Equal(1, resources.GetRes(ResourceType.CONTRACT_ARCHER).count);
        Assert.Equal(coins + 50, resources.GetRes(ResourceType.COIN).count);
        Press(win.GetComponent<BorderlessPanel>().closeButton);
        Press(Find<TutorialDialogView>(game).nextButton);
        Find<UserWelcomeView>(game);
        Assert.False(AManager<PersistenceManager>.Instance.TutorialIsDone);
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
        view.nameInput.text = " Arthur ";
        Press(view.okayButton);
        Assert.True(entered);

        // the server's copy of the profile, which the next start loads, gets the name
        string data64 = null;
        bool asking = false;
        Assert.True(game.Run(() =>
        {
            if (!string.IsNullOrEmpty(data64) && UserData.GetUserDataFromBase64(data64).userName == "Arthur")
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
