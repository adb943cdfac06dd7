/*
 * Measures how much health player units keep after a battle. UpdateProgress writes health
 * percentages into the pairs, and AreMet compares each pair with its threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Requirements class for save unit quest type
/// </summary>
public class SaveUnitQReq : AQuestRequirements<BattleQuestInfo> {

	public override bool AreMet() {
		foreach(TypeIntPair tip in requirementsInfo.info) {
			if(!CheckForUnit(tip)) {
				return false;
			}
		}

		return true;
	}

	public void UpdateProgress(List<BattleUnit>	playerUnits) {
		foreach(BattleUnit pu in playerUnits) {
			// Units with Soul set are skipped and leave the counters unchanged.
			if(pu.Soul) {
				continue;
			}

			// Health as a rounded percentage, e.g. 37 of 120 is 30.8, so 31.
			int currHp = Mathf.RoundToInt(pu.Health / (float)pu.MaxHealth * 100.0f);

				foreach(TypeIntPair tip in requirementsInfo.info) {
					switch(tip.type) {
						case UnitType.ALL:
							// ALL keeps the lowest percentage, but a counter at zero stays zero.
							if(tip.count != 0 && tip.count > currHp) {
								tip.count = currHp;
							}
							break;
						case UnitType.ANY:
							// ANY keeps the highest percentage.
							if(tip.count < currHp) {
								tip.count = currHp;
							}
							break;
						default:
							if(tip.type == pu.Type.type) {
								// Typed pairs take the value of the last matching unit.
								tip.count = currHp;
							}
							break;
					}
				}
		}
	}

	private bool CheckForUnit(TypeIntPair inTip) {
		return inTip.count >= inTip.maxCount;
	}
}
