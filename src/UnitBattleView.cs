/*
 * Shows a battle unit's health and redraws it whenever the unit reports damage or healing; a click
 * hands the unit to the spell panel's CastOn. SetData must run first, since Refresh and UnitType
 * read the stored unit; OnDestroy unsubscribes from the unit's events.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A unit on the battle HUD: shows its health; a click casts the chosen spell on it.
/// </summary>
[RequireComponent(typeof(Button))]
public class UnitBattleView : UIView<BattleUnit>
{
	public Text health;

	private BattleUnit unit;

	public override BattleUnit Data
	{
		get { return unit; }
	}

	public UnitType UnitType
	{
		get { return unit.Type.type; }
	}

	public override void SetData(BattleUnit data)
	{
		unit = data;
		unit.onTakeDamage += OnTakeDamage;
		unit.onHeal += OnHeal;
		GetComponent<Button>().onClick.AddListener(() => AManager<BattleUIController>.Instance.spellPanel.CastOn(unit));
		Refresh();
	}

	public override void Refresh()
	{
		// For example, Health 35 and MaxHealth 50 show "35/50".
		health.text = unit.Health + "/" + unit.MaxHealth;
	}

	private void OnTakeDamage(BattleUnit defender, BattleUnit attacker, int damage)
	{
		Refresh();
	}

	private void OnHeal(BattleUnit healed, int amount)
	{
		Refresh();
	}

	private void OnDestroy()
	{
		if (unit != null)
		{
			unit.onTakeDamage -= OnTakeDamage;
			unit.onHeal -= OnHeal;
		}
	}
}
