using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The light, heal and resurrect spells. A click on a spell the player holds (and that is not
/// cooling down) chooses it during the player's turn; a click on a unit it may target then casts it.
/// </summary>
public class SpellPanel : MonoBehaviour
{
	public delegate void SpellClick(Resource spell);
	public event SpellClick onSpellClick;

	public List<SpellButtonView> spellButtons = new List<SpellButtonView>();

	private SpellButtonView selected;

	private void Start()
	{
		GameObject prefab = AManager<AngoriaAssetsStore>.Instance.Load(Constants.Paths.UI_BATTLE_PREF_PATH + Constants.PrefabNames.UI.SPELL_BTN);

		foreach (ResourceType spell in AManager<ResourceManager>.Instance.SpellTypes)
		{
			SpellButtonView button = Instantiate(prefab).GetComponent<SpellButtonView>();
			button.transform.SetParent(transform, false);
			button.SetData(spell, this);
			spellButtons.Add(button);
		}
	}

	public void OnSpellButtonClick(SpellButtonView button)
	{
		if (AManager<BattleController>.Instance.Phase != BattlePhase.PLAYER_TURN || !button.CanCast)
			return;

		selected = button;

		if (onSpellClick != null)
			onSpellClick(button.Spell);
	}

	/// <summary>
	/// Casts the chosen spell on unit if it may target it, then enters the player's turn again so
	/// the end of the battle is checked.
	/// </summary>
	public void CastOn(BattleUnit unit)
	{
		BattleController battle = AManager<BattleController>.Instance;
		if (selected == null || battle.Phase != BattlePhase.PLAYER_TURN || !battle.CanCastSpellOnUnit(selected.Spell).Contains(unit))
			return;

		battle.ApplySpellOnUnit(selected.Spell, unit);
		selected.StartCooldown();
		selected = null;
		spellButtons.ForEach(button => button.Refresh());

		battle.Phase = BattlePhase.PLAYER_TURN;
	}

	public void DecreaseCooldown()
	{
		spellButtons.ForEach(button => button.DecreaseCooldown());
	}
}
