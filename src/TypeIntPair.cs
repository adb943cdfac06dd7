/// <summary>
/// Class for pairs type int, usually used for quest purposes. Has a count and
/// max count variables.
/// </summary>
public class TypeIntPair {
	public UnitType type;
	/// <summary>
	/// count is progress toward maxCount; what it measures depends on the requirement.
	/// </summary>
	public int count;
	public int maxCount;
	public string justInCase;
}
