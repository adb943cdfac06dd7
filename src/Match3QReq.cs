/// <summary>
/// Requirements for Match 3 quest
/// </summary>
public class Match3QReq : AQuestRequirements<BattleQuestInfo> {
	/// <summary>
	/// Met only when every pair's count reaches maxCount times requirementsInfo.times; an empty
	/// list counts as met.
	/// </summary>
	public override bool AreMet() {
		foreach(TypeIntPair tip in requirementsInfo.info) {
			if(!CheckTypeIntPairValue(tip)) {
				return false;
			}
		}

		return true;
	}

	public override void ResetProgress() {
		foreach(TypeIntPair pBlock in requirementsInfo.info) {
			pBlock.count = 0;
		}
	}

	/// <summary>
	/// An event with at least maxCount blocks of the pair's type (any type for ANY pairs) adds
	/// maxCount, not count. For example, with maxCount 3 and times 2, two events of 4 blocks give 6
	/// and meet the pair.
	/// </summary>
	public void UpdateProgress(UnitType type, int count) {
		foreach(TypeIntPair pairInfo in requirementsInfo.info) {
			switch(pairInfo.type) {
				case UnitType.ANY:
					if(pairInfo.maxCount <= count) {
						pairInfo.count += pairInfo.maxCount;
					}
					break;
				default:
					if(pairInfo.type == type
						&& pairInfo.maxCount <= count) {
						pairInfo.count += pairInfo.maxCount;
					}
					break;
			}
		}
	}

	private bool CheckTypeIntPairValue(TypeIntPair inTip) {
		// A null pair fails the check.
		if(inTip == null) { return false; }

		if(inTip.count < inTip.maxCount * requirementsInfo.times) { 
			return false; 
		}

		return true;
	}
}
