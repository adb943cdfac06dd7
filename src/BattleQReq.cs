/// <summary>
/// Requirements for Battle Quest
/// </summary>
public class BattleQReq : AQuestRequirements<BattleQuestInfo> {
	/// <summary>
	/// Set from outside; AreMet only reports this flag.
	/// </summary>
	public bool hasWonBattle;

	public override bool AreMet() {
		return hasWonBattle;
	}
}
