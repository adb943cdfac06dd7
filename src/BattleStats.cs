/*
 * Builds one battle's analytics record: Create fixes the start time and sizes the per-type arrays,
 * the spell and damage handlers add to counters during the fight, and StopTimer sets the duration.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics record of one battle. The arrays are indexed by unit type, one entry a block type.
/// </summary>
public class BattleStats
{
	public string type;
	public string difficulty;
	public int power;
	public int turns;
	public string result;
	public int totalSeconds;
	public int lighting;
	public int ressurection;
	public int heal;
	public int[] respect;
	public int[] dmg;
	public int[] dmg_got;

	private float startTime;

	public static BattleStats Create(List<BattleUnit> playerUnits)
	{
		BattleStats stats = new BattleStats();
		stats.startTime = Time.realtimeSinceStartup;
		// The arrays hold BoardGrid.Types entries, so every unit type index used here or in the
		// handlers must be below that count.
		int types = AManager<BoardGrid>.Instance.Types;
		stats.respect = new int[types];
		stats.dmg = new int[types];
		stats.dmg_got = new int[types];

		foreach (BattleUnit unit in playerUnits)
		{
			// Units without UnitData keep a respect of 0.
			if (unit.UnitData != null)
			{
				stats.respect[(int)unit.Type.type] = unit.UnitData.CurrentUnitLevelData.respect;
			}
		}

		return stats;
	}

	public void StopTimer()
	{
		// This uses unscaled real time, so a duration of 12.6 s is stored as 13.
		totalSeconds = Mathf.RoundToInt(Time.realtimeSinceStartup - startTime);
	}

	public void OnSpellUsing(ResourceType spell)
	{
		switch (spell)
		{
			case ResourceType.SPELL_LIGHT:
				lighting++;
				break;
			case ResourceType.SPELL_HEAL:
				heal++;
				break;
			case ResourceType.SPELL_RESURRECTION:
				ressurection++;
				break;
		}
	}

	public void OnUnitDamage(int unitType, int damage)
	{
		dmg_got[unitType] += damage;
	}

	public void OnUnitAttack(int unitType, int damage)
	{
		dmg[unitType] += damage;
	}
}
