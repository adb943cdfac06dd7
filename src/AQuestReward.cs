/*
 * Generic holder for a quest's reward value: GetReward returns the stored value as is, and
 * XmlInclude lets XML serialization handle ResQuestReward.
 */
using System.Xml.Serialization;

/// <summary>
/// Reward for a quest
/// </summary>
[XmlInclude(typeof(ResQuestReward))]
public abstract class AQuestReward<T> {
	public T rewardInfo;

	public AQuestReward() {}
	public AQuestReward(T rew) {
		rewardInfo = rew;
	}

	public virtual T GetReward() {
		return rewardInfo;
	}

	public override string ToString ()
	{
		return string.Format("[AQuestReward]: " + rewardInfo.ToString());
	}
}
