/*
 * Splits a user's active team into two rows, the first three units above and the next two below,
 * each rebuilt from its own prefab.
 */
using UnityEngine;
using System.Linq;

public class PlayerTeamView : UIView<AnyUser> {
	public Transform upContainer;
	public Transform downContainer;

	public GameObject upUnitPrefab;
	public GameObject downUnitPrefab;

	public override void SetData (AnyUser data) {
		FillView(data.activeTeam, 0, 3, upUnitPrefab, upContainer);
		FillView(data.activeTeam, 3, 2, downUnitPrefab, downContainer);
	}

	private void FillView(System.Collections.Generic.List<UnitData> activeTeam, int start, int count, GameObject prefab, Transform container) {
		// Skip and Take cope with short teams: with four units the lower row gets one.
		var data = activeTeam.Skip(start).Take(count).ToList();
		container.ClearViewList();
		container.CreateViewList<UnitShortView, UnitData>(prefab, data);
	}
}
