using System;
using UnityEngine;

/// <summary>
/// A unit in battle. Destroyed blocks of its type charge it with damage (Damage: its attack, rolled
/// once a turn, plus DEFAULT_BLOCK_DAMAGE a block beyond three in one destruction, MATCH_COEF more
/// for each such block); its attack spends the charge. A soul stands in, dead, for a type missing
/// from the team.
/// </summary>
public class BattleUnit : IComparable<BattleUnit>
{
	public delegate void DamageHandler(BattleUnit unit, BattleUnit other, int damage);
	public delegate void AmountHandler(BattleUnit unit, int amount);

	public event DamageHandler onTakeDamage; // (defender, attacker or null for a spell, damage)
	public event DamageHandler onAttack; // (attacker, defender, damage)
	public event AmountHandler onHeal;
	public event AmountHandler onAddMana;

	private readonly float minDamage;
	private readonly float maxDamage;
	private readonly float armor;

	public UnitTypeData Type { get; private set; }
	public UnitData UnitData { get; private set; }
	public bool Soul { get; private set; }
	public int Health { get; private set; }
	public int MaxHealth { get; private set; }
	public int Damage { get; private set; }

	public BattleUnit(UnitData data)
	{
		UnitData = data;
		Type = data.Type;
		UnitLevelData level = data.CurrentUnitLevelData;
		minDamage = level.minDamage;
		maxDamage = level.maxDamage;
		armor = level.armor;
		MaxHealth = Health = Mathf.RoundToInt(level.health);
	}

	public BattleUnit(UnitType type)
	{
		Type = new UnitTypeData { type = type, prefered = UnitType.NONE, weakness = UnitType.NONE };
		Soul = true;
	}

	public void AddDamage(int blocks)
	{
		if (Health <= 0)
			return;

		if (Damage == 0)
			Damage = Mathf.RoundToInt(UnityEngine.Random.Range(minDamage, maxDamage));

		Damage += Mathf.RoundToInt(Mathf.Max(0, blocks - 3) * Constants.Blocks.DEFAULT_BLOCK_DAMAGE * (1 + Constants.Blocks.MATCH_COEF * Mathf.Max(0, blocks - 3)));

		if (onAddMana != null)
			onAddMana(this, blocks);
	}

	/// <summary>
	/// What a charge (below 0: this unit's own) does to target: times PREF_/WEAK_MODIFICATOR against
	/// this unit's prefered/weak type, less the target's armor (ARMOR_REDUCE_COEF a point, at most
	/// MAX_ARMOR_ABSORB).
	/// </summary>
	public int CalculateDamageToUnit(BattleUnit target, int charge)
	{
		float damage = charge < 0 ? Damage : charge;

		if (target.Type.type == Type.prefered)
			damage *= Constants.Units.PREF_MODIFICATOR;
		else if (target.Type.type == Type.weakness)
			damage *= Constants.Units.WEAK_MODIFICATOR;

		damage *= 1 - Mathf.Min(target.armor * Constants.Units.ARMOR_REDUCE_COEF, Constants.Units.MAX_ARMOR_ABSORB);

		return Mathf.RoundToInt(damage);
	}

	/// <summary>
	/// Spends the charge on target.
	/// </summary>
	public void Attack(BattleUnit target)
	{
		int damage = CalculateDamageToUnit(target, -1);

		if (onAttack != null)
			onAttack(this, target, damage);

		target.Atacked(this, damage);
		Damage = 0;
	}

	public void Atacked(BattleUnit attacker, int damage)
	{
		if (Health <= 0)
			return;

		Health = Mathf.Max(0, Health - damage);
		if (Health == 0)
			Damage = 0;

		if (onTakeDamage != null)
			onTakeDamage(this, attacker, damage);
	}

	/// <summary>
	/// Restores part of the max health; a dead unit (not a soul) comes back with that part.
	/// </summary>
	public void Heal(float part)
	{
		if (Soul)
			return;

		int amount = Mathf.Min(Mathf.RoundToInt(MaxHealth * part), MaxHealth - Health);
		Health += amount;

		if (onHeal != null)
			onHeal(this, amount);
	}

	public int CompareTo(BattleUnit other)
	{
		return Type.type.CompareTo(other.Type.type);
	}
}
