using System.Collections.Generic;
/// <summary>
/// Info class for the has unit quest type.
/// </summary>
public class HasUnitQuestInfo : BattleQuestInfo {

	public List<UnitIDRangPair> rankInfo;

	/// <summary>
	/// Clears every pair; HasUnitQuestReq.UpdateProgress rebuilds them.
	/// </summary>
	public override void ResetProgress ()
	{
		foreach(UnitIDRangPair pair in rankInfo) {
			pair.done = false;
		}
	}
}
