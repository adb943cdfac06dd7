/*
 * Checks the match-three battle against a booted TestGame: match finding on hand-laid boards,
 * damage and healing arithmetic of units, whole battles won and lost by a scripted player, spells
 * cast through the UI buttons, the battle help panel and the bot's choices. Lay rewrites the block
 * types of the live board in place, so a test knows every line and move on it exactly. Each battle
 * test boots and hires before StartBattle, which sets the enemies, loads the battle scene and runs
 * the game until the player may move. Move and PlayToTheEnd then drive turns by swapping the best
 * block pair and wait after each for control to come back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    /// <summary>Types the 7x7 board as (x + 2y) % 5, no line and no move, with the given cells changed.</summary>
    static Block[,] Lay(Block[,] grid, params (int x, int y, int type)[] changes)
    {
        // Neighbours differ by 1 along a row and by 2 along a column, mod 5, so no two adjacent
        // cells share a type; e.g. (0,0)=0, (1,0)=1, (0,1)=2.
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 7; y++)
                grid[x, y].Type = (x + 2 * y) % 5;
        foreach (var c in changes)
            grid[c.x, c.y].Type = c.type;
        return grid;
    }

    // moves: (5,1)<->(6,1) makes a column of four of type 2, (6,0)<->(6,1) three of type 2, (4,3)<->(5,3) three of type 1
    static readonly (int, int, int)[] ThreeMoves = { (6, 0, 2), (4, 2, 1), (6, 2, 2) };

    [Fact]
    public void MatchCheckerFindsLinesPossibleMovesAndTheBestTurnOfEachType()
    {
        using var game = new TestGame();
        game.Boot();
        Hire("WARRIOR");
        BoardController board = StartBattle(game, new UnitData { id = "ENEMY_BANDIT_WEAK", level = 1 }).BoardController;
        MatchChecker checker = board.GetComponent<MatchChecker>();
        // Every call rewrites the same live grid and returns it, so each board below replaces the
        // one before; dead, cross and oneMove are all that one array.
        Block[,] Board(params (int x, int y, int type)[] changes) => Lay(board.BlockGrid, changes);

        Block[,] dead = Board();
        Assert.Empty(checker.FindMatch(dead, new GridPosition(0, 0)));
        Assert.False(checker.CheckMatchPosibilities(dead));

        // a row of three crossing a column of four at (3, 3): six blocks, the crossing one once
        Block[,] cross = Board((2, 3, 0), (3, 3, 0), (3, 2, 0), (3, 4, 0));
        List<Block> line = checker.FindMatch(cross, new GridPosition(3, 3));
        // Count and distinct count both 6 show that the crossing block (3, 3) is not listed twice.
        Assert.Equal((6, 6), (line.Count, line.Distinct().Count()));
        // From (3, 1), whose own type (3 + 2) % 5 is already 0, only the column (3,1)..(3,4)
        // counts: its row neighbours are of types 4 and 1.
        Assert.Equal(4, checker.FindMatch(cross, new GridPosition(3, 1)).Count);

        // one move: (0, 2) <-> (1, 2) completes column 0
        Block[,] oneMove = Board((0, 1, 0));
        Assert.True(checker.CheckMatchPosibilities(oneMove));
        // Sorted by x, so the check does not rely on the order in which Hint lists the two cells.
        Assert.Equal(new[] { new GridPosition(0, 2), new GridPosition(1, 2) }, checker.Hint.OrderBy(p => p.x));

        Block[,] grid = Board(ThreeMoves);
        // Array.Clone copies references only, so before holds the same Block objects as grid.
        Block[,] before = (Block[,])grid.Clone();
        TurnMatch[] turns = checker.FindBestTurns(grid);
        // One entry for each of the five block types that Lay's mod 5 can give.
        Assert.Equal(5, turns.Length);
        // Type 2 has two moves, and the four-block one wins over the three from (6,0)<->(6,1).
        Assert.Equal((new GridPositionPair(5, 1, 6, 1), 4), (turns[2].turn, turns[2].matchBlocks));
        Assert.Equal((new GridPositionPair(4, 3, 5, 3), 3, UnitType.MAGE), (turns[1].turn, turns[1].matchBlocks, turns[1].type));
        // Type 0 has no move, so its entry carries BadPair and no blocks.
        Assert.Equal((GridPositionPair.BadPair, 0), (turns[0].turn, turns[0].matchBlocks));

        // the trial swaps leave the board as it was
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 7; y++)
                Assert.True(before[x, y] == grid[x, y] && grid[x, y].Position == new GridPosition(x, y));
    }

    static BattleUnit Unit(string id)
    {
        // A fresh unit at level 1 and rank 1, outside any battle.
        return new BattleUnit(new UnitData { id = id, level = 1, rank = 1 });
    }

    [Fact]
    public void DamageFollowsPreferenceWeaknessAndArmorAndADeadUnitComesBackOnlyByResurrection()
    {
        using var game = new TestGame();
        game.Boot();
        BattleUnit warrior = Unit("WARRIOR"), archer = Unit("ARCHER"), wizard = Unit("WIZARD"), bandit = Unit("ENEMY_BANDIT_WEAK");

        // the warrior prefers shooters (x1.3) and is weak against mages (x0.7); armor takes 10% a point
        Assert.Equal(117, warrior.CalculateDamageToUnit(archer, 100));
        Assert.Equal(63, warrior.CalculateDamageToUnit(wizard, 100));
        Assert.Equal(80, warrior.CalculateDamageToUnit(Unit("WARRIOR"), 100));
        Assert.Equal(100, warrior.CalculateDamageToUnit(bandit, 100));

        // a charge: the attack rolled once (8..12), then 5 a block beyond three, 10% more for each such block
        warrior.AddDamage(5);
        Assert.InRange(warrior.Damage, 20, 24);
        int rolled = warrior.Damage - 12;
        // Three more blocks add nothing: none is beyond three and the attack is not rolled again.
        warrior.AddDamage(3);
        Assert.Equal(rolled + 12, warrior.Damage);

        // E.g. a roll of 10 gives 22, 22 × 1.3 × 0.9 = 25.74, rounded to 26, leaving the archer
        // 74; the charge is then spent.
        warrior.Attack(archer);
        Assert.Equal(100 - Mathf.RoundToInt((rolled + 12) * 1.3f * 0.9f), archer.Health);
        Assert.Equal(0, warrior.Damage);

        archer.AddDamage(3);
        // Health stops at 0, the stored charge is dropped, and a dead unit gathers no new charge.
        archer.Atacked(null, 1000);
        Assert.Equal((0, 0), (archer.Health, archer.Damage));
        archer.AddDamage(3);
        Assert.Equal(0, archer.Damage);

        archer.Heal(Constants.Spells.SPELL_RESURRECT_PERCENTS);
        // 30 of the archer's full 100.
        Assert.Equal(30, archer.Health);
        archer.Heal(1f);
        // Heal(1f) brings it to the full 100 and no higher.
        Assert.Equal(100, archer.Health);

        BattleUnit soul = new BattleUnit(UnitType.ASSASIN);
        soul.Heal(Constants.Spells.SPELL_RESURRECT_PERCENTS);
        // A unit built from a UnitType alone stays at 0 after the same heal, unlike the archer
        // killed above.
        Assert.Equal(0, soul.Health);
    }

    static void Hire(string id)
    {
        AManager<UnitManager>.Instance.HireUnit(UnitData.CreateNewUnitData(AManager<UnitManager>.Instance.GetUnitTypeDataById(id)));
    }

    /// <summary>Sets the teams and loads the battle scene, as the game starts a battle; returns at the player's first turn.</summary>
    static BattleController StartBattle(TestGame game, params UnitData[] enemies)
    {
        AManager<UnitManager>.Instance.EnemyUnits = enemies.ToList();
        AManager<GameControl>.Instance.LoadBattleScene();
        EngineHost.Step(); // the scene changes: the last battle's controller goes, the new one comes
        // Step alone does not bring the battle up; Run keeps the game going, within a limit of 10,
        // until a controller exists and is ready.
        Assert.True(game.Run(() => BattleController.Exist && Ready(BattleController.Instance), 10), "the battle did not start");
        return BattleController.Instance;
    }

    internal static bool Ready(BattleController battle)
    {
        // && binds tighter than ||, so this reads ENDING or (PLAYER_TURN and the board accepts
        // moves).
        return battle.Phase == BattlePhase.ENDING || battle.Phase == BattlePhase.PLAYER_TURN && battle.BoardController.CanMove;
    }

    /// <summary>The player's move: the biggest match for a live unit of theirs.</summary>
    internal static void Move(BattleController battle)
    {
        List<BattleUnit> live = battle.GetLiveUnits(true);
        // Types with a live player unit come first, then bigger matches; e.g. on the ThreeMoves
        // board with only a live mage, the three-block type-1 move beats the four-block type-2
        // one; First throws if no type has a move.
        TurnMatch turn = battle.BoardController.GetComponent<MatchChecker>().FindBestTurns(battle.BoardController.BlockGrid).Where(t => t.matchBlocks > 0)
            .OrderByDescending(t => live.Exists(u => u.Type.type == t.type)).ThenByDescending(t => t.matchBlocks).First();
        battle.BoardController.SwapBlocks(turn.turn.first, turn.turn.second);
    }

    /// <summary>Each turn the player moves, until the battle ends.</summary>
    static void PlayToTheEnd(TestGame game, BattleController battle)
    {
        while (battle.Phase != BattlePhase.ENDING)
        {
            Move(battle);
            // Each turn gets a limit of 60 to come back to the player or end the battle.
            Assert.True(game.Run(() => Ready(battle), 60), "the turn did not come back to the player");
        }
    }

    [Fact]
    public void ABattleIsWonAndALaterOneLost()
    {
        using var game = new TestGame();
        game.Boot();
        var log = new List<string>();
        // Entries begin with the log type, which the last assert reads.
        Application.LogCallback onLog = (message, stack, type) => log.Add(type + " " + message);
        Application.logMessageReceived += onLog;
        ResourceManager resources = AManager<ResourceManager>.Instance;
        Hire("WARRIOR");
        Hire("WIZARD");
        Hire("ARCHER");
        int coins = resources.GetRes(ResourceType.COIN).count;

        BattleController battle = StartBattle(game, new UnitData { id = "ENEMY_BANDIT_WEAK", level = 1 });
        // This first battle of the test counts as the day's one fight.
        Assert.Equal(1, AManager<PersistenceManager>.Instance.FightsToday);
        Assert.Equal(60, battle.EnemyUnits[0].Health);

        // the first move drags the archer's gem at (5, 1) east: a column of four archer gems
        BoardController board = battle.BoardController;
        Lay(board.BlockGrid, ThreeMoves);
        // The delta points mostly along positive x, which the block reads as a drag east, swapping
        // (5,1) with (6,1).
        var drag = new PointerEventData(null) { delta = new Vector2(12, 3) };
        board.BlockGrid[5, 1].OnDrag(drag);
        board.BlockGrid[5, 1].OnEndDrag(drag);
        // Leaving PLAYER_TURN shows that the drag was taken as a move.
        Assert.True(game.Run(() => battle.Phase != BattlePhase.PLAYER_TURN, 5), "the drag made no move");
        Assert.True(game.Run(() => Ready(battle), 60));
        Assert.Equal(1, battle.Turn);
        Assert.True(battle.EnemyUnits[0].Health < 60, "the matched gems did not hurt the enemy");

        PlayToTheEnd(game, battle);
        Assert.Empty(battle.GetLiveUnits(false));
        BattleRewardView view = UnityEngine.Object.FindObjectOfType<BattleRewardView>();
        Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_BAT_TEXT_3), view.header.text);
        // The rating after a win falls between 1 and 3.
        Assert.InRange(resources.Rating, 1, 3);
        Assert.True(resources.GetRes(ResourceType.COIN).count > coins);
        Assert.Contains(log, l => l.Contains("fight_pvp {result=WIN"));

        // the same team, worn down to a last point of health each, against a strong one
        int rating = resources.Rating;
        battle = StartBattle(game, new UnitData { id = "WARRIOR", level = 6, rank = 3 }, new UnitData { id = "WIZARD", level = 6, rank = 3 }, new UnitData { id = "ARCHER", level = 6, rank = 3 });
        foreach (BattleUnit unit in battle.GetLiveUnits(true))
            unit.Atacked(null, unit.Health - 1);
        PlayToTheEnd(game, battle);
        Assert.Empty(battle.GetLiveUnits(true));
        // Losing leaves the rating as it was after the win.
        Assert.Equal(rating, resources.Rating);
        Assert.Contains(log, l => l.Contains("fight_pvp {result=LOSE"));
        // The same delegate must be passed to remove the handler; it goes before the final check
        // so no later message lands in log.
        Application.logMessageReceived -= onLog;
        // No entry whose type reads Exception was logged in either battle.
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
    }

    static void Cast(ResourceType spell, BattleUnit target)
    {
        BattleUIController ui = AManager<BattleUIController>.Instance;
        // Submitting the spell's button picks the spell and submitting the target's unit view aims
        // it; the stub Button acts only when active and interactable.
        ui.spellPanel.spellButtons.Find(b => b.Spell.type == spell).GetComponent<Button>().OnSubmit(null);
        ui.GetUnitView(target).GetComponent<Button>().OnSubmit(null);
    }

    [Fact]
    public void SpellsArePaidFromTheResourcesAndHitHealOrRaiseTheirTarget()
    {
        using var game = new TestGame();
        game.Boot();
        ResourceManager resources = AManager<ResourceManager>.Instance;
        Hire("WARRIOR");
        Hire("WIZARD");
        // Two of each spell are added to whatever the player already holds, so light is read after
        // the adding.
        resources.AddRes(new List<Resource> { new Resource(ResourceType.SPELL_LIGHT, 2), new Resource(ResourceType.SPELL_HEAL, 2), new Resource(ResourceType.SPELL_RESURRECTION, 2) });
        int light = resources.LightSpell;
        BattleController battle = StartBattle(game, new UnitData { id = "ENEMY_BANDIT_WEAK", level = 1 });
        BattleUnit bandit = battle.GetEnemyUnitOfType(UnitType.WARRIOR), warrior = battle.GetPlayerUnitOfType(UnitType.WARRIOR), wizard = battle.GetPlayerUnitOfType(UnitType.MAGE);
        warrior.Atacked(null, 50);
        wizard.Atacked(null, 90);

        Cast(ResourceType.SPELL_HEAL, wizard);
        // The wizard's 90 damage left it dead, so the heal neither raises it nor costs a spell.
        Assert.Equal((0, 2), (wizard.Health, resources.HealSpell));

        Cast(ResourceType.SPELL_LIGHT, bandit);
        Cast(ResourceType.SPELL_HEAL, warrior);
        Cast(ResourceType.SPELL_RESURRECTION, wizard);
        Assert.Equal(60 - 15, bandit.Health);
        Assert.Equal(80 + 26, warrior.Health);
        // 27 is 30% of 90, the wizard's full health, which the 90 damage took to 0.
        Assert.Equal(27, wizard.Health);
        // Each cast that took effect cost one spell of its kind.
        Assert.Equal((light - 1, 1, 1), (resources.LightSpell, resources.HealSpell, resources.ResurrectSpell));

        // cooling down: a second light this turn does nothing
        Cast(ResourceType.SPELL_LIGHT, bandit);
        Assert.Equal((45, light - 1), (bandit.Health, resources.LightSpell));
    }

    [Fact]
    public void BattleHelpShowsEachTipOfItsText()
    {
        using var game = new TestGame();
        game.Boot();
        Hire("WARRIOR");
        StartBattle(game, new UnitData { id = "ENEMY_BANDIT_WEAK", level = 1 });

        UnityEngine.Object.FindObjectOfType<OpenBattleInfo>().Open();
        // One frame lets the opened panel build its tips.
        EngineHost.Step();

        BattleHelpTextView[] tips = UnityEngine.Object.FindObjectOfType<BattleHelpBuilder>().container.GetComponentsInChildren<BattleHelpTextView>();
        // One tip for each part of the text split at {enter}.
        Assert.Equal(AManager<LocaleManager>.Instance.Text(Txt.STR_WIN_BATHELP_TAGTEXT_1).Split("{enter}"), tips.Select(t => t.textInfo.text));
        Assert.Equal(4, tips.Length);
        Assert.True(tips[0].GetComponentInChildren<Image>().enabled);
        Assert.False(tips[3].GetComponentInChildren<Image>().enabled);
    }

    [Fact]
    public void TheBotsLevelGrowsWithTheDaysFightsAndDecidesItsMove()
    {
        using var game = new TestGame();
        game.Boot();
        UnitManager units = AManager<UnitManager>.Instance;
        AManager<PersistenceManager>.Instance.FightsToday = 0;
        // BotType is read 50 times, so the check covers many answers rather than one; with no
        // fights today none is HARD.
        Assert.DoesNotContain(PvPBotDificulty.HARD, Enumerable.Range(0, 50).Select(i => units.BotType.difficulty));
        AManager<PersistenceManager>.Instance.FightsToday = 20;
        Assert.Contains(PvPBotDificulty.HARD, Enumerable.Range(0, 50).Select(i => units.BotType.difficulty));

        Hire("WARRIOR");
        // The bandit counts as a WARRIOR and the witch as a MAGE, as the lookups below use them.
        BattleController battle = StartBattle(game, new UnitData { id = "ENEMY_BANDIT_WEAK", level = 1 }, new UnitData { id = "ENEMY_WITCH_WEAK", level = 1 });
        Lay(battle.BoardController.BlockGrid, ThreeMoves);
        PvPBot hard = new PvPBot(units.GetBotByType(PvPBotDificulty.HARD));
        PvPBot medium = new PvPBot(units.GetBotByType(PvPBotDificulty.MEDIUM));
        PvPBot easy = new PvPBot(units.GetBotByType(PvPBotDificulty.EASY));

        // hard: the best match for a live unit of its own (the witch's), else the biggest
        Assert.Equal(new Dictionary<UnitType, int> { { UnitType.MAGE, 3 } }, hard.GetDestoryedBlocks());
        battle.GetEnemyUnitOfType(UnitType.MAGE).Atacked(null, 100);
        // With the witch dead, the biggest match, type 2's four, is taken.
        Assert.Equal(new Dictionary<UnitType, int> { { UnitType.SHOOTER, 4 } }, hard.GetDestoryedBlocks());

        // medium takes any whole match, easy at most EASE_BOT_MATCHES blocks of it
        Assert.Contains(new KeyValuePair<UnitType, int>(UnitType.SHOOTER, 4), Enumerable.Range(0, 30).SelectMany(i => medium.GetDestoryedBlocks()));
        Assert.All(Enumerable.Range(0, 30).SelectMany(i => easy.GetDestoryedBlocks()), hit => Assert.Equal(Constants.Battle.EASE_BOT_MATCHES, hit.Value));
    }
}
