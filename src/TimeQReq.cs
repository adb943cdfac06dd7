/// <summary>
/// Requirements class for the time quest type.
/// </summary>
public class TimeQReq : AQuestRequirements<TimeQuestInfo> {

	/// <summary>
	/// Also requires times to be 0.
	/// </summary>
	public override bool AreMet ()
	{
		return requirementsInfo.elapsedTime >= requirementsInfo.requiredTime
				&& requirementsInfo.times == 0;
	}
}
