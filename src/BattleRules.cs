using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the attacks of one side's charged units, one after another, and then hands the turn over:
/// the player's attack leads to ENEMY_TURN, the bot's attack back to PLAYER_TURN.
/// </summary>
public class BattleRules : MonoBehaviour
{
	public float attackDelay = 0.5f;

	public float StoneDMG
	{
		get { return Constants.Blocks.DEFAULT_BLOCK_DAMAGE; }
	}

	public void PlayerAtackRoutine(Dictionary<UnitType, BattleUnit> attackers)
	{
		StartCoroutine(AttackRoutine(attackers, false, BattlePhase.ENEMY_TURN));
	}

	public void BotAttackRoutine(Dictionary<UnitType, BattleUnit> attackers)
	{
		StartCoroutine(AttackRoutine(attackers, true, BattlePhase.PLAYER_TURN));
	}

	private IEnumerator AttackRoutine(Dictionary<UnitType, BattleUnit> attackers, bool playerDefends, BattlePhase nextPhase)
	{
		BattleController battle = AManager<BattleController>.Instance;

		foreach (BattleUnit attacker in attackers.Values)
		{
			yield return new WaitForSeconds(attackDelay);

			List<BattleUnit> targets = battle.GetLiveUnits(playerDefends);
			if (targets.Count == 0 || attacker.Health <= 0)
				continue;

			attacker.Attack(ChooseTarget(attacker, targets));
		}

		yield return new WaitForSeconds(attackDelay);

		battle.Phase = nextPhase;
	}

	/// <summary>
	/// The live unit of the attacker's prefered type, else the weakest live unit.
	/// </summary>
	private BattleUnit ChooseTarget(BattleUnit attacker, List<BattleUnit> targets)
	{
		BattleUnit target = targets.Find(u => u.Type.type == attacker.Type.prefered);
		if (target != null)
			return target;

		targets.Sort((a, b) => a.Health.CompareTo(b.Health));
		return targets[0];
	}
}
