using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One team on the battle HUD, a UnitBattleView a unit.
/// </summary>
public class BattleUnitsPanel : UIView<List<BattleUnit>>
{
	public List<UnitBattleView> UnitViews { get; private set; }

	public override void SetData(List<BattleUnit> units)
	{
		transform.CreateViewList<UnitBattleView, BattleUnit>(AManager<AngoriaAssetsStore>.Instance.Load(Constants.Paths.UI_BATTLE_PREF_PATH + Constants.PrefabNames.UI.UNIT_BATTLE_VIEW), units);
		UnitViews = GetComponentsInChildren<UnitBattleView>().ToList();
	}
}
