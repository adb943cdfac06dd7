/*
 * Runs one match-three battle between the player's team and an enemy team. Init builds the state
 * machine, bot, board controller and both unit lists, and Start then adds the rules, VFX and drop
 * components and begins the first player turn. Destroyed board blocks turn into pending damage on
 * units of the matching type. Each phase change runs the attacks or checks for the end of the
 * battle. When the battle ends, the controller unsubscribes from unit events, then hands out
 * rewards, achievements, analytics, sound and the result view according to the stored battle type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleController : AManager<BattleController>
{
	private BattleStateMachine battleStateMachine;
	private List<BattleUnit> playerUnits;
	private List<BattleUnit> enemyUnits;
	/// <summary>
	/// Created in Start as a component on this GameObject, so GemDamage and the attack routines
	/// only work after Start has run.
	/// </summary>
	private BattleRules rules;
	private BattleVFXFactory VFXFactory;
	private BattleDropFactory dropFactory;

	// statistics
	private BattleStats stats;

	/// <summary>
	/// Read from PersistenceManager in Init, and used at battle end to pick the PvE, PvP or PvC
	/// reward path.
	/// </summary>
	private BattleType type;

	/// <summary>
	/// Reading asks the state machine for its phase, and writing goes through SwitchPhase instead
	/// of storing a value here.
	/// </summary>
	public BattlePhase Phase
	{
		get { return battleStateMachine.GetPhase(); }
		set { battleStateMachine.SwitchPhase(value); }
	}

	public BattleStateMachine StateMachine
	{
		get { return battleStateMachine; }
	}

	public List<BattleUnit> PlayerUnits
	{
		get { return playerUnits; }
		protected set { playerUnits = value; }
	}

	public List<BattleUnit> EnemyUnits
	{
		get { return enemyUnits; }
		protected set { enemyUnits = value; }
	}

	public IPvPBot BOT { get; protected set; }
	public BoardController BoardController { get; protected set; }

	public float GemDamage
	{
		get { return rules.StoneDMG; }
	}

	public int Turn { get; protected set; }

	/// <summary>
	/// Returns the first player unit whose type matches, or null when none does.
	/// </summary>
	public BattleUnit GetPlayerUnitOfType(UnitType unitType)
	{
		foreach (BattleUnit pu in playerUnits)
		{
			if (pu.Type.type == unitType)
			{
				return pu;
			}
		}

		return null;
	}

	public BattleUnit GetEnemyUnitOfType(UnitType unitType)
	{
		foreach (BattleUnit pu in enemyUnits)
		{
			if (pu.Type.type == unitType)
			{
				return pu;
			}
		}

		return null;
	}

	/// <summary>
	/// Works on a copy, so callers may change the returned list without touching the team. Units at
	/// zero health or of type NONE are dropped, so the filler units from AddSouls never count as
	/// alive.
	/// </summary>
	public List<BattleUnit> GetLiveUnits(bool player)
	{
		List<BattleUnit> liveUnits = new List<BattleUnit>();
		liveUnits.AddRange(player ? playerUnits : enemyUnits);
		liveUnits.RemoveAll(u => u.Health <= 0 || u.Type.type == UnitType.NONE);
		return liveUnits;
	}

	//---------------------------------------------------------------
	private void Start()
	{
		// A bot-versus-bot scene mutes audio and, below, VFX. If PlayerBot has a difficulty other
		// than NONE, it replaces the bot created in Init.
		bool isBotBatle = Application.loadedLevelName.Equals("BotVSBotBattle");
		if (isBotBatle)
		{
			AManager<PlayerBot>.Instance.StartUp();

			AManager<AudioSystem>.Instance.DISABLE = isBotBatle;

			if (AManager<PlayerBot>.Instance.diff != PvPBotDificulty.NONE)
			{
				BOT = new PvPBot(AManager<UnitManager>.Instance.GetBotByType(AManager<PlayerBot>.Instance.diff));
			}
		}

		BoardController.SubscribeToBattleContorller();

		// The first switch to PLAYER_TURN happens before the rules and VFX components exist. The
		// PLAYER_TURN branch of OnPhaseChange only calls IsBattleEnd, which needs neither.
		battleStateMachine.SwitchPhase(BattlePhase.PLAYER_TURN);

		rules = gameObject.AddComponent<BattleRules>();
		VFXFactory = gameObject.AddComponent<BattleVFXFactory>();
		VFXFactory.DISABLE = isBotBatle;
		dropFactory = gameObject.AddComponent<BattleDropFactory>();
		dropFactory.Init();

		// Statistics 
		stats = BattleStats.Create(playerUnits);
		stats.type = "PVP";
		stats.difficulty = BOT.Difficulty.ToString();

		float enemyRespect = EnemyUnits.Sum(eu => eu.UnitData != null ? eu.UnitData.CurrentUnitLevelData.respect : 0);
		float playerRespect = PlayerUnits.Sum(pu => pu.UnitData != null ? pu.UnitData.CurrentUnitLevelData.respect : 0);
		// Percent advantage in total respect: player 120 against enemy 100 gives (1.2 - 1) * 100 =
		// 20, and a weaker team gives a negative value. Units without UnitData add 0.
		stats.power = Mathf.RoundToInt((playerRespect / enemyRespect - 1) * 100);
		
	}

	protected override void Init()
	{
		AManager<BoardGrid>.Instance.StartUp();
		// The state machine must exist before Start switches phase, and the unit lists must be
		// loaded before Start reads them for statistics.
		InitBattleStateMachine();
		InitBattleBOT();
		InitBoardController();
		InitUIManagers();
		LoadBattleUnits();

		AManager<PersistenceManager>.Instance.FightsToday++;

		// The battle type is stored here so EndBattleRoutine can branch on it after the
		// persistence data may have changed.
		type = AManager<PersistenceManager>.Instance.CurrentBattleType;

		base.Init();
	}

	private void InitBattleStateMachine()
	{
		battleStateMachine = new BattleStateMachine();
		battleStateMachine.onPhaseChange += OnPhaseChange;
	}

	private void InitBattleBOT()
	{
        BOT = AManager<GameControl>.Instance.TutorialInAction ? (IPvPBot)new TutBOT() : new PvPBot(AManager<UnitManager>.Instance.BotType);
        Utils.Log("BOT TYPE: " + BOT.Difficulty);
	}

	private void InitBoardController()
	{
        BoardController = AManager<GameControl>.Instance.TutorialInAction ? TutorialBoardController.Instance : AManager<BoardController>.Instance;
		BoardController.transform.SetParent(GameObject.FindGameObjectWithTag("BoardControllerMask").transform);
		BoardController.onBlocksDestroy += OnBlocksDestroy;
	}

	private void InitUIManagers()
	{
		AManager<BattleUIController>.Instance.EpmtyMethod();
		AManager<UIManager>.Instance.EmptyMehod();
	}

	private void LoadBattleUnits()
	{
		var enemyList = AManager<UnitManager>.Instance.EnemyUnits;
		// Real enemy data wins. Otherwise the PlayerTeam and EnemyTeam config files are tried. If
		// neither source is present, both lists stay unset and only a warning is logged.
		if (enemyList != null && enemyList.Count > 0)
		{
			enemyUnits = LoadUnitsList(AManager<UnitManager>.Instance.EnemyUnits);
			playerUnits = LoadUnitsList(AManager<UnitManager>.Instance.ActiveUnits);
		}
		else
		{
			if (TestBatlleInit()){}
			else
			{
				Utils.LogWarning("BattleController: There is no test or actual battle units info!");
			}
		}
	}

	/// <summary>
	/// Returns false, leaving both lists untouched, when either config file is missing. Otherwise
	/// it parses both files as UnitData XML and builds the teams from them.
	/// </summary>
	private bool TestBatlleInit()
	{
		var testEnemyUnits = AManager<PersistenceManager>.Instance.LoadConfigFile("EnemyTeam");
		var testPlayerUnits = AManager<PersistenceManager>.Instance.LoadConfigFile("PlayerTeam");

		// if not test battle - test battle don't exist
		if (testEnemyUnits == null || testPlayerUnits == null)
		{
			return false;
		}

		XMLLoader<UnitData> loader = new XMLLoader<UnitData>();
		var testEnemyUnitsList = loader.LoadFromString(testEnemyUnits);
		var testPlayerUnitsList = loader.LoadFromString(testPlayerUnits);

		enemyUnits = LoadUnitsList(testEnemyUnitsList);
		playerUnits = LoadUnitsList(testPlayerUnitsList);

		return true;
	}

	/// <summary>
	/// Filler units are added before subscribing, so they raise events too. The sort comes last,
	/// because AddDamageToUnitWithType indexes the list by unit type value.
	/// </summary>
	private List<BattleUnit> LoadUnitsList(List<UnitData> unitIds)
	{
		List<BattleUnit> units = CreateBattleUnitsList(unitIds);

		AddSouls(units);

		SubscribeToEvents(units);

		units.Sort();

		return units;
	}

	private List<BattleUnit> CreateBattleUnitsList(List<UnitData> unitIds)
	{
		List<BattleUnit> units = new List<BattleUnit>();

		foreach (UnitData unit in unitIds)
		{
			BattleUnit bu = new BattleUnit(unit);
			units.Add(bu);
		}

		return units;
	}

	private void AddSouls(List<BattleUnit> units)
	{
		// Only teams of fewer than five units are filled. For each type value from WARRIOR up to
		// but not including SOUL, a unit built from the bare type is added when the team has none
		// of it.
		if (units.Count < 5)
		{
			for (UnitType i = UnitType.WARRIOR; i < UnitType.SOUL; i++)
			{
				if (units.FirstOrDefault(u => u.Type.type == i) == null)
				{
					units.Add(new BattleUnit(i));
				}
			}
		}
	}

	private void SubscribeToEvents(List<BattleUnit> units)
	{
		foreach (var bu in units)
		{
			bu.onTakeDamage += OnUnitDamage;
			bu.onAttack += OnUnitAttack;
			bu.onHeal += OnUnitHeal;
			bu.onAddMana += OnAddMana;
		}
	}

	public void PlayerAtackRoutine()
	{
		Dictionary<UnitType, BattleUnit> units = GetPlayerUnitsReadyToAttack();
		rules.PlayerAtackRoutine(units);
	}

	public void EnemyAtackRoutine()
	{
		Dictionary<UnitType, BattleUnit> units = GetEnemyUnitsReadyToAttack();
		rules.BotAttackRoutine(units);
	}

	/// <summary>
	/// Only units that have built up damage are returned, at most one per type. A later unit of an
	/// already seen type is logged and skipped.
	/// </summary>
	private Dictionary<UnitType, BattleUnit> GetPlayerUnitsReadyToAttack()
	{
		Dictionary<UnitType, BattleUnit> units = new Dictionary<UnitType, BattleUnit>();

		foreach (BattleUnit u in playerUnits)
		{
			if (u.Damage > 0)
			{
				if (units.ContainsKey(u.Type.type))
				{
					Utils.LogWarning("Several unit with the same time in Battle!? That's not fair!:)");
				}
				else
				{
					units.Add(u.Type.type, u);
				}
			}
		}

		return units;
	}

	private Dictionary<UnitType, BattleUnit> GetEnemyUnitsReadyToAttack()
	{
		Dictionary<UnitType, BattleUnit> units = new Dictionary<UnitType, BattleUnit>();

		// The bot's destroyed block counts per type become pending damage on enemy units first, so
		// the scan below sees them.
		Dictionary<UnitType, int> BotDestroyedBlocks = BOT.GetDestoryedBlocks();
		
		foreach(UnitType u in BotDestroyedBlocks.Keys)
		{
			AddDamageToUnitWithType(false, (int)u, BotDestroyedBlocks[u]);
		}
		
		foreach (BattleUnit u in enemyUnits)
		{
			if (u.Damage > 0)
			{
				if (units.ContainsKey(u.Type.type))
				{
					Utils.LogWarning("Several unit with the same time in BAttle!? That's not fair!:)");
				}
				else
				{
					units.Add(u.Type.type, u);
				}
			}
		}

		return units;
	}

	public void ApplySpellOnUnit(Resource spell, BattleUnit unit)
	{
		switch (spell.type)
		{
			case ResourceType.SPELL_LIGHT:
				// Light deals a share of the target's maximum health, rounded to the nearest
				// integer, as spell damage with no attacker.
				unit.Atacked(null, Mathf.RoundToInt(unit.MaxHealth * Constants.Spells.SPELL_LIGHT_PERCENTS));
				break;
			case ResourceType.SPELL_HEAL:
				unit.Heal(Constants.Spells.SPELL_HEAL_PERCENTS);
				break;
			case ResourceType.SPELL_RESURRECTION:
				unit.Heal(Constants.Spells.SPELL_RESURRECT_PERCENTS);
				break;
		}

		// These steps run for any spell type, including one the switch above ignored. One unit of
		// that spell resource is paid each time.
		VFXFactory.OnSpellUse(unit, spell.type);
		AManager<ResourceManager>.Instance.PayRes(new Resource(spell.type, 1));

		// Statictis
		stats.OnSpellUsing(spell.type);

		AManager<AudioSystem>.Instance.OnSpellUse(spell.type, 0.9f);
	}

	/// <summary>
	/// Unknown spell types log a warning and return an empty list, so callers always get a list.
	/// </summary>
	public List<BattleUnit> CanCastSpellOnUnit(Resource spell)
	{
		switch (spell.type)
		{
			case ResourceType.SPELL_LIGHT: return CanCastLightSpell();
			case ResourceType.SPELL_HEAL: return CanBeHealed();
			case ResourceType.SPELL_RESURRECTION:return CanBeResurrected();
			default:
				Utils.LogWarning("Unknown spell!!!");
				return new List<BattleUnit>();
		}
	}

	private List<BattleUnit> CanCastLightSpell()
	{
		return enemyUnits.Where<BattleUnit>(u => u.Health > 0).ToList();
	}

	private List<BattleUnit> CanBeHealed()
	{
		return playerUnits.Where<BattleUnit>(u => (u.Health > 0 && u.Health < u.MaxHealth)).ToList();
	}

	private List<BattleUnit> CanBeResurrected()
	{
		// Dead player units qualify unless they are Soul units, so the filler units from AddSouls
		// can't be revived.
		return playerUnits.Where<BattleUnit>(u => (u.Health <= 0 && !u.Soul)).ToList();
	}

	// subscribe function
	private void OnBlocksDestroy(int blockType, int n)
	{
		AManager<AudioSystem>.Instance.OnBlockDestroy(n, 0.9f);
		// Pending damage goes to the player unit at list index blockType, so this relies on the
		// sorted list placing each unit at its type's value.
		AddDamageToUnitWithType(true, blockType, n);

		// Quest progress is only reported when a QuestManager exists and has a battle quest
		// running.
		if (AManager<QuestManager>.Exist && AManager<QuestManager>.Instance.BattleQuestIsRunning)
		{
			AManager<QuestManager>.Instance.OnBLockDestroy((UnitType)blockType, n);
		}
	}

	private void AddDamageToUnitWithType(bool player, int unitType, int n)
	{
		if (player)
		{
			// No bounds check is made here, so an index outside the list throws.
			playerUnits[unitType].AddDamage(n);
		}
		else
		{
			enemyUnits[unitType].AddDamage(n);
		}
	}

	private void OnPhaseChange(BattlePhase newPhase)
	{
		switch (newPhase)
		{
			// Both turn phases check for the end first, so a battle that is already decided ends
			// without another attack.
			case BattlePhase.PLAYER_TURN:
				if (IsBattleEnd())
				{
					Phase = BattlePhase.ENDING;
				}
				break;
			case BattlePhase.DAMAGE_TO_ENEMY:
				// The turn count and spell cooldowns advance once per player attack, not once per
				// enemy attack.
				Turn++;
				AManager<BattleUIController>.Instance.DecreaseSpellCooldown();
				PlayerAtackRoutine();
				break;
			case BattlePhase.ENEMY_TURN:
				if (IsBattleEnd())
				{
					Phase = BattlePhase.ENDING;
				}
				else
				{
					EnemyAtackRoutine();
				}
				break;
			case BattlePhase.ENDING:

				// In a bot-versus-bot run, the outcome and timing go to PlayerBot and the scene is
				// reloaded, skipping rewards and analytics.
				if (AManager<PlayerBot>.Exist)
				{
					stats.StopTimer();
					AManager<PlayerBot>.Instance.EndBattle(BOT.Difficulty, GetLiveUnits(true).Count > 0, Turn, stats.totalSeconds);

					Application.LoadLevel("BotVSBotBattle");
				}
				else
				{
					EndBattleRoutine();
				}
				break;
		}
	}

	// BattleUnit callback
	private void OnUnitDamage(BattleUnit defender, BattleUnit attacker, int spellDMG)
	{
		// Without an attacker, the damage is the spell amount. With one, it is recalculated from
		// the attacker, and only hits on player units are counted in statistics.
		int damage = spellDMG;
		
		if (attacker != null)
		{
			damage = attacker.CalculateDamageToUnit(defender, -1);
			
			// Statistics
			if (playerUnits.Contains(defender))
			{
				stats.OnUnitDamage((int)attacker.Type.type, damage);
			}
		}
		
		// VFX receives the raw spell damage argument, not the recalculated value.
		VFXFactory.OnUnitDamage(defender, attacker, spellDMG);
		
		if (defender.Health <= 0)
		{
			AManager<AudioSystem>.Instance.OnUnitDeath(1f);
		}
		else
		{
			AManager<AudioSystem>.Instance.OnUnitDamage(1f);	
		}
		
	}

	private void OnUnitAttack(BattleUnit atacker, BattleUnit defender, int spellDMG)
	{
		// Only attacks by player units are recorded in statistics, and VFX and sound play for
		// every attack.
		if (playerUnits.Contains(atacker))
		{
			stats.OnUnitAttack((int)atacker.Type.type, atacker.CalculateDamageToUnit(defender, -1));
		}

		VFXFactory.OnUnitAttack(atacker, defender);
		AManager<AudioSystem>.Instance.OnUnitCharge(1f);
	}

	private void OnUnitHeal(BattleUnit unit, int healAmount)
	{
		VFXFactory.OnUnitHeal(unit, healAmount);
	}

	private void OnAddMana(BattleUnit unit, int mana)
	{
		VFXFactory.OnAddMana(unit, mana);
		AManager<AudioSystem>.Instance.OnUnitGotMana(1f);
	}

	private bool IsBattleEnd()
	{
		// In the tutorial, only the enemy team's defeat ends the battle.
		if (AManager<GameControl>.Instance.TutorialInAction)
		{
			return (GetLiveUnits(false).Count <= 0);
		}
		return (GetLiveUnits(true).Count <= 0 || GetLiveUnits(false).Count <= 0);
	}

	private void EndBattleRoutine()
	{
		UnsubscribeFromBattleUnitEvents();
		// Clearing the enemy list means the next LoadBattleUnits takes the config-file path unless
		// new enemies are set.
		AManager<UnitManager>.Instance.EnemyUnits = null;
		var playerWin = (GetLiveUnits(true).Count > 0);
        // The tutorial stops after unsubscribing and clearing enemies, so it gets no rewards,
        // sound or profile update.
        if (AManager<GameControl>.Instance.TutorialInAction) return;

		switch (type)
		{
			case BattleType.PvE:
				PvEEndBattleRoutine(playerWin);
				break;
			case BattleType.PvP:
				PvPEndBattleRoutine(playerWin);
				break;
			case BattleType.PvC:
				PvCEndBattleRoutine(playerWin);
				break;
		}

		PlaySound(playerWin);

		UpdateUserProfile();
	}

	private void PvEEndBattleRoutine(bool playerWin)
	{
		// PvE results are handled only while a battle quest runs. A reward routine from the quest
		// manager replaces the result view, and analytics are sent in either case.
		if (AManager<QuestManager>.Instance.BattleQuestIsRunning)
		{
			if (AManager<QuestManager>.Instance.OnEndBattle(playerWin))
			{
				AManager<QuestManager>.Instance.RewardRoutine(() =>
				{
					AManager<GameControl>.Instance.LoadStoryOrDistricts();
				});
			}
			else
			{
				ShowRewardView(playerWin, new List<Resource>(), type);
			}

			SendAnalyticsInfo(type, playerWin, null);
		}
	}

	private void PvPEndBattleRoutine(bool playerWin)
	{
		if (playerWin)
		{
			// A PvP win adds back the resources returned by GetResForFight and refreshes the
			// profile before the drops are rolled.
			RestoreLife();
		}

		// Drops depend on the player's rating, the bot difficulty and the result, and entries of
		// type NONE are removed.
		var drops = dropFactory.GetDrop(AManager<ResourceManager>.Instance.Rating, BOT.Difficulty, playerWin).Where(resource => resource.type != ResourceType.NONE).ToList();

		PvPAndPvCSubroutines(playerWin, drops, type);

		UpdateAchievemts(playerWin, drops);
	}

	private void PvCEndBattleRoutine(bool playerWin)
	{
		var id = AManager<PersistenceManager>.Instance.ActiveCamp;
		// With no active camp, an error is logged and the method returns with no reward view
		// shown.
		if (id == DistrictPointID.NONE)
		{
			Debug.LogError("There is no active camp but battle type is: " + type);
			return;
		}

		var reward = new List<Resource> {AManager<StoryLineController>.Instance.GetCampInfoByID(id).GetReward()};
		// Only a win pays the camp reward. The active camp is cleared afterwards whether the
		// player won or lost.
		PvPAndPvCSubroutines(playerWin, playerWin ? reward : new List<Resource>(), type);
		AManager<PersistenceManager>.Instance.ActiveCamp = DistrictPointID.NONE;
	}

	private void PvPAndPvCSubroutines(bool playerWin, List<Resource> reward, BattleType type)
	{
		// Resources are added before the view opens, and analytics then log the same list.
		AManager<ResourceManager>.Instance.AddRes(reward);
		ShowRewardView(playerWin, reward, type);
		SendAnalyticsInfo(type, playerWin, reward);
	}

	private void UpdateAchievemts(bool playerWin, List<Resource> reward)
	{
		// Each COIN drop adds its count to the arena gold counter.
		foreach (var res in reward)
		{
			if ((res.type == ResourceType.COIN))
			{
				AManager<AchievementsController>.Instance.IncrementValue(Constants.AchievementsStatId.ARENA_GOLD_COUNTER, res.count);
			}
		}

		AManager<AchievementsController>.Instance.IncrementValue(Constants.AchievementsStatId.ARENA_FIGHT_COUNTER, 1);

		if (playerWin)
		{
			AManager<AchievementsController>.Instance.IncrementValue(Constants.AchievementsStatId.ARENA_WINS_COUNTER, 1); 
			AManager<AchievementsController>.Instance.IncrementValue(Constants.AchievementsStatId.ARENA_WINS_IN_A_ROW_COUNTER, 1);
		}
		else
		{
			// A loss resets the win streak to zero. Every fight adds one to the fight counter.
			AManager<AchievementsController>.Instance.SetValue(Constants.AchievementsStatId.ARENA_WINS_IN_A_ROW_COUNTER, 0);
		}
	}

	private void RestoreLife()
	{
		AManager<ResourceManager>.Instance.AddRes(AManager<ResourceManager>.Instance.GetResForFight());
		AManager<GameControl>.Instance.ForceUpdateUserProfile();
	}

	private void UnsubscribeFromBattleUnitEvents()
	{
		foreach (var bu in PlayerUnits)
		{
			bu.onTakeDamage -= OnUnitDamage;
			bu.onAttack -= OnUnitAttack;
			bu.onHeal -= OnUnitHeal;
			bu.onAddMana -= OnAddMana;
		}

		foreach (var bu in EnemyUnits)
		{
			bu.onTakeDamage -= OnUnitDamage;
			bu.onAttack -= OnUnitAttack;
			bu.onHeal -= OnUnitHeal;
			bu.onAddMana -= OnAddMana;
		}
	}

	// show reward gui
	private void ShowRewardView(bool playerWin, List<Resource> reward, BattleType type)
	{
		var localeManager = AManager<LocaleManager>.Instance;

		string message = null;
		switch (type)
		{
			case BattleType.PvP:
				message = playerWin ? localeManager.Text(Txt.STR_BAT_TEXT_3) : localeManager.Text(Txt.STR_BAT_TEXT_5);
				break;
			case BattleType.PvE:
				message = playerWin ? localeManager.StoryText(StoryTxt.STR_STORY_REWARD_WIN) : localeManager.StoryText(StoryTxt.STR_STORY_REWARD_LOOSE);
				break;
			case BattleType.PvC:
				message = playerWin ? localeManager.StoryText(StoryTxt.STR_PVC_WIN_MESSAGE) : localeManager.StoryText(StoryTxt.STR_PVC_LOSE_MESSAGE);
				break;
			default:
				message = playerWin ? localeManager.Text(Txt.STR_BAT_TEXT_3) : localeManager.Text(Txt.STR_BAT_TEXT_5);
				break;
		}

		var go = Instantiate(AManager<AngoriaAssetsStore>.Instance.GetBattleRewardViewPrefab());

		var view = go.GetComponent<BattleRewardView>();

		var modalPanel = ModalPanel.Instance();

		// With no reward, the message is also passed as the fourth argument. With a reward, that
		// argument is null.
		if (reward.Count == 0)
		{
			view.SetData(message, reward, playerWin, message);
		}
		else
		{
			view.SetData(message, reward, playerWin, null);
		}

		modalPanel.BorderlessWindow();

		var brp = go.GetComponent<BorderlessPanel>();
		switch (type)
		{
			case BattleType.PvP:
				brp.SetHandlers(modalPanel,
					localeManager.Text(Txt.STR_SEARCH_BTN_2), () =>
					{
						AManager<UIManager>.Instance.OpenPvpPanel(new Resource(ResourceType.LIFE, 1), null);
						AManager<UIManager>.Instance.TryShowVideoLife();
					},
					localeManager.Text(Txt.STR_WIN_UNDCONS_BTN_1), () => {AManager<GameControl>.Instance.LoadStoryLineScene(!playerWin ? 2 : 0);});
				break;
			case BattleType.PvE:
				brp.SetCloseHandler(modalPanel, playerWin ? localeManager.StoryText(StoryTxt.STR_STORY_REWARD_WIN_BUTTON) : localeManager.StoryText(StoryTxt.STR_STORY_REWARD_LOOSE_BUTTON), () => AManager<GameControl>.Instance.LoadStoryOrDistricts());
				break;
			case BattleType.PvC:
				brp.SetCloseHandler(modalPanel, localeManager.Text(Txt.STR_WIN_UNDCONS_BTN_1), () => AManager<GameControl>.Instance.LoadStoryOrDistricts());
				break;
		}

		modalPanel.Show(go);

		// The old listeners are removed first, so tapping outside only closes the panel and
		// returns to the story or districts.
		modalPanel.CloseArea.onClick.RemoveAllListeners();
		modalPanel.CloseArea.onClick.AddListener(() =>
		{
			modalPanel.Close(true);
			AManager<GameControl>.Instance.LoadStoryOrDistricts();
		});
    }

	private void SendAnalyticsInfo(BattleType type, bool playerWin, List<Resource> reward)
	{
		// The statistics are finished here before logging. PvC battles log nothing.
		stats.turns = Turn;
		stats.StopTimer();
		stats.result = playerWin ? "WIN" : "LOSE";

		switch (type)
		{
			case BattleType.PvP:
				AManager<AnalyticsManager>.Instance.LogDropEvent(true, reward);
				AManager<AnalyticsManager>.Instance.LogBattleDuration(stats.totalSeconds, playerWin);
				AManager<AnalyticsManager>.Instance.LogBattleEvent(type, stats);
				break;
			case BattleType.PvC:
				break;
			case BattleType.PvE:
				AManager<AnalyticsManager>.Instance.LogBattleEvent(type, stats);
				break;
		}
	}

	private void PlaySound(bool win)
	{
		if (win)
		{
			AManager<AudioSystem>.Instance.OnBattleWin(0.9f);
		}
		else
		{
			AManager<AudioSystem>.Instance.OnBattleLose(0.9f);
		}
	}

	private void UpdateUserProfile()
	{
		// The rating update is sent with null and the profile is refreshed, whatever the result.
		AManager<ServerManager>.Instance.UpdateRating(null);
		AManager<GameControl>.Instance.ForceUpdateUserProfile();
    }

	public void BlockDestroyVFX(Vector3 position, int type)
	{
		VFXFactory.OnBlockDestroy(position, type);
	}
}
