using System.Collections.Generic;
/// <summary>
/// A quest reward type - a simple list of resources.
/// </summary>
public class ResQuestReward : AQuestReward<List<Resource>> {
	/// <summary>
	/// Parameterless constructor required by XmlSerializer.
	/// </summary>
	public ResQuestReward() {}
	public ResQuestReward(List<Resource> rew) : base(rew) {}
}
