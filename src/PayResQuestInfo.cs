/*
 * Pay-res quest settings: resources whose count builds toward maxCount, plus a flag for starting
 * through a battle. Progress text joins the entries with commas, e.g. "2 / 5, 0 / 3".
 */
using System.Collections.Generic;

/// <summary>
/// Info class for the pay res quest type.
/// </summary>
public class PayResQuestInfo : BattleQuestInfo {
	public List<Resource> ress;
	public bool inBattle;

	public override void ResetProgress() { 
		foreach(Resource resource in ress) {
			resource.count = 0;
		}
	}

	public override string GetCurrentProgress () {
		string cp = string.Empty;

		foreach(Resource res in ress) {
			if(cp.Length > 0) {
				cp += ", ";
			}
			cp += res.count.ToString() + " / " + res.maxCount.ToString();
		}

		return cp;
	}
}
