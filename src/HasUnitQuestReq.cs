using System;

/// <summary>
/// Requirements class for the has unit quest type.
/// </summary>
public class HasUnitQuestReq : AQuestRequirements<HasUnitQuestInfo> {

	/// <summary>
	/// Pairs only ever become done here, when a unit's level is at least the pair's level. One unit
	/// can meet an ANY pair and a pair of its own id.
	/// </summary>
	public void UpdateProgress() {
		if(AManager<UnitManager>.Exist) {
			foreach(UnitData battler in AManager<UnitManager>.Instance.PlayerUnits) {
				foreach(UnitIDRangPair pair in requirementsInfo.rankInfo) {
					if(pair.uid.Equals("ANY", StringComparison.OrdinalIgnoreCase)) {
						if(pair.level <= battler.Level) {
							pair.done = true;
						}
					} else if(pair.uid.Equals(battler.id) && pair.level <= battler.Level) {
						pair.done = true;
					}
				}
			}
		}
	}

	public void ReseteProgress() {
		requirementsInfo.ResetProgress();
	}

	/// <summary>
	/// An empty rankInfo counts as met.
	/// </summary>
	public override bool AreMet() {
		foreach(UnitIDRangPair pair in requirementsInfo.rankInfo) {
			if(!pair.done) { 
				return false;
			}
		}

		return true;
	}
}
