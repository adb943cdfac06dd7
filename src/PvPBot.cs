using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The enemy bot. On its turn it picks one of the swaps the board offers: HARD the biggest match
/// for its live units, MEDIUM any match, EASY any match of at most EASE_BOT_MATCHES blocks.
/// </summary>
public class PvPBot : IPvPBot
{
	private readonly PvPBotType type;

	public PvPBot(PvPBotType type)
	{
		this.type = type;
	}

	public PvPBotDificulty Difficulty
	{
		get { return type.difficulty; }
	}

	public Dictionary<UnitType, int> GetDestoryedBlocks()
	{
		Dictionary<UnitType, int> blocks = new Dictionary<UnitType, int>();

		TurnMatch turn = ChooseTurn();
		if (turn != null)
		{
			blocks.Add(turn.type, Difficulty == PvPBotDificulty.EASY ? Mathf.Min(turn.matchBlocks, Constants.Battle.EASE_BOT_MATCHES) : turn.matchBlocks);
		}

		return blocks;
	}

	private TurnMatch ChooseTurn()
	{
		BattleController battle = AManager<BattleController>.Instance;
		BoardController board = battle.BoardController;
		List<TurnMatch> turns = board.GetComponent<MatchChecker>().FindBestTurns(board.BlockGrid).Where(t => t.matchBlocks > 0).ToList();

		if (turns.Count == 0)
			return null;

		if (Difficulty == PvPBotDificulty.HARD)
		{
			List<BattleUnit> liveUnits = battle.GetLiveUnits(false);
			return turns.OrderByDescending(t => liveUnits.Exists(u => u.Type.type == t.type)).ThenByDescending(t => t.matchBlocks).First();
		}

		return turns[Random.Range(0, turns.Count)];
	}
}
