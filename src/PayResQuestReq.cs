/// <summary>
/// Requirements for the pay res quest type.
/// </summary>
public class PayResQuestReq : AQuestRequirements<PayResQuestInfo> {
	/// <summary>
	/// Met once every resource's count reaches its maxCount; an empty list counts as met.
	/// </summary>
	public override bool AreMet ()
	{
		return CheckResReq();
	}

	/// <summary>
	/// Zeroes the same counters as PayResQuestInfo.ResetProgress, but does so directly rather than
	/// calling it.
	/// </summary>
	public override void ResetProgress ()
	{
		foreach(Resource resource in requirementsInfo.ress) {
			resource.count = 0;
		}
	}

	private bool CheckResReq() {
		foreach(Resource resource in requirementsInfo.ress) {
			if(resource.count < resource.maxCount) {
				return false;
			}
		}

		return true;
	}
}
