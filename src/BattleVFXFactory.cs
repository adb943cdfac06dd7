/*
 * Turns battle events into short-lived effects. Each handler picks a prefab and a position, either
 * a unit's HUD view or a given point. Spawn instantiates the prefab, writes the text into the
 * first Text found in its children, and destroys it after lifetime seconds. DISABLE turns all
 * spawning off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns the battle effects (prefabs in Prefabs/Battle/VFX/) over the blocks and the unit views;
/// an effect with a Text shows its number.
/// </summary>
public class BattleVFXFactory : MonoBehaviour
{
	public bool DISABLE;
	public float lifetime = 1f;

	/// <summary>
	/// Filled on first use of each name, so later spawns of that effect reuse the loaded prefab.
	/// </summary>
	private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public void OnSpellUse(BattleUnit target, ResourceType spell)
	{
		Spawn(Constants.PrefabNames.VFX.SPELL_VFX_PREFAB, target, null);
	}

	public void OnUnitDamage(BattleUnit defender, BattleUnit attacker, int spellDmg)
	{
		Spawn(Constants.PrefabNames.VFX.INDICATION_VFX_PREFAB, defender, "-" + spellDmg);

		// When raised after the health change, as BattleUnit's onTakeDamage is, a killing hit also
		// spawns the soul effect.
		if (defender.Health <= 0)
		{
			Spawn(Constants.PrefabNames.VFX.SOUL_VFX_PREFAB, defender, null);
		}
	}

	public void OnUnitAttack(BattleUnit attacker, BattleUnit defender)
	{
		Spawn(Constants.PrefabNames.VFX.BLOW_VFX_PREFAB, defender, null);
	}

	public void OnUnitHeal(BattleUnit unit, int amount)
	{
		Spawn(Constants.PrefabNames.VFX.INDICATION_VFX_PREFAB, unit, "+" + amount);
	}

	public void OnAddMana(BattleUnit unit, int mana)
	{
		Spawn(Constants.PrefabNames.VFX.MANACOUNTER_VFX_PREFAB, unit, "+" + mana);
	}

	public void OnBlockDestroy(Vector3 position, int type)
	{
		Spawn(Constants.PrefabNames.VFX.BLOW_VFX_PREFAB, position, null);
	}

	private void Spawn(string prefabName, BattleUnit unit, string text)
	{
		// Checked before the view lookup, whose First throws for a unit with no view.
		if (DISABLE)
			return;

		Spawn(prefabName, AManager<BattleUIController>.Instance.GetUnitView(unit).transform.position, text);
	}

	private void Spawn(string prefabName, Vector3 position, string text)
	{
		if (DISABLE)
			return;

		if (!prefabs.ContainsKey(prefabName))
		{
			prefabs.Add(prefabName, AManager<AngoriaAssetsStore>.Instance.Load(Constants.Paths.BATTLE_VFX_PREFABS_PATH + prefabName));
		}

		GameObject vfx = Instantiate(prefabs[prefabName], position, Quaternion.identity) as GameObject;
		Text label = vfx.GetComponentInChildren<Text>();
		if (label != null)
		{
			label.text = text;
		}

		Destroy(vfx, lifetime);
	}
}
