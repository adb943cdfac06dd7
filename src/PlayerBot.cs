using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the player's side in the bot-versus-bot test scene: each player turn it makes the biggest
/// match on the board, and it keeps a tally of the battles across the scene reloads.
/// </summary>
public class PlayerBot : AManager<PlayerBot>
{
	public PvPBotDificulty diff = PvPBotDificulty.NONE; // enemy bot difficulty, NONE keeps the usual one

	private int battles;
	private int wins;

	public override void StartUp()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void PlayerBotTurn()
	{
		BattleController battle = AManager<BattleController>.Instance;
		// run by the board, so the move is dropped with the battle scene
		battle.BoardController.StartCoroutine(TurnRoutine(battle, battle.BoardController));
	}

	private IEnumerator TurnRoutine(BattleController battle, BoardController board)
	{
		yield return null;

		while (board.BlockGrid == null)
			yield return null;

		if (battle.Phase != BattlePhase.PLAYER_TURN)
			yield break;

		TurnMatch best = board.GetComponent<MatchChecker>().FindBestTurns(board.BlockGrid).OrderByDescending(t => t.matchBlocks).First();
		if (best.matchBlocks == 0)
			battle.Phase = BattlePhase.NO_MOVES;
		else
			board.SwapBlocks(best.turn.first, best.turn.second);
	}

	public void EndBattle(PvPBotDificulty difficulty, bool playerWon, int turns, int totalSeconds)
	{
		battles++;
		if (playerWon)
			wins++;

		Debug.Log(string.Format("Bot battle against {0}: {1} in {2} turns, {3} s. Player bot won {4} of {5}.",
			difficulty, playerWon ? "WIN" : "LOSE", turns, totalSeconds, wins, battles));
	}
}
