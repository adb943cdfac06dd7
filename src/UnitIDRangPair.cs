/// <summary>
/// A pair to the has unit quest type. A simple one.
/// </summary>
public class UnitIDRangPair {
	/// <summary>
	/// "ANY", in any case, matches every unit; otherwise the unit's id must match.
	/// </summary>
	public string uid;
	public int level;
	public bool done;
}
