/*
 * Builds the battle HUD: Init loads both team panels and the spell panel by prefab name and
 * parents each under the current canvas before the base init runs. Start then fills the team
 * panels with BattleController's units, so that controller must exist by then. GetUnitView
 * searches the player views first, then the enemy views, and First throws when no view holds the
 * unit.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle HUD on the overlay canvas: both teams and the spell panel, from the prefabs in
/// Prefabs/UI/Battle/.
/// </summary>
public class BattleUIController : AManager<BattleUIController>
{
	public BattleUnitsPanel playerUnits;
	public BattleUnitsPanel enemyUnits;
	public SpellPanel spellPanel;

	protected override void Init()
	{
		playerUnits = LoadPanel<BattleUnitsPanel>(Constants.PrefabNames.UI.PLAYER_UNIT_PANEL);
		enemyUnits = LoadPanel<BattleUnitsPanel>(Constants.PrefabNames.UI.ENEMY_UNIT_PANEL);
		spellPanel = LoadPanel<SpellPanel>(Constants.PrefabNames.UI.SPELL_PANEL);

		base.Init();
	}

	private void Start()
	{
		playerUnits.SetData(AManager<BattleController>.Instance.PlayerUnits);
		enemyUnits.SetData(AManager<BattleController>.Instance.EnemyUnits);
	}

	public void EpmtyMethod()
	{
	}

	public void DecreaseSpellCooldown()
	{
		spellPanel.DecreaseCooldown();
	}

	public UnitBattleView GetUnitView(BattleUnit unit)
	{
		return playerUnits.UnitViews.Concat(enemyUnits.UnitViews).First(view => view.Data == unit);
	}

	private T LoadPanel<T>(string prefabName) where T : Component
	{
		T panel = AManager<AngoriaAssetsStore>.Instance.LoadUIComponent<T>(Constants.Paths.UI_BATTLE_PREF_PATH + prefabName);
		// Passing false keeps the prefab's local layout instead of its world placement when it
		// joins the canvas.
		panel.transform.SetParent(AManager<UIManager>.Instance.CurrentCanvas.transform, false);
		return panel;
	}
}
