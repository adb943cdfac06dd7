using System.Collections;
using UnityEngine;

/// <summary>
/// Open achievements panel.
/// </summary>
public class OpenAchievementsPanel : OpenPanel 
{

	// The badge count.
	public BadgeCount badgeCount;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		// The badge is set one frame after Awake, so other objects have run their own Awake first.
		StartCoroutine(SetBadge());
	}
	
	IEnumerator SetBadge()
	{
		yield return null;
		// The badge is optional.
		if(badgeCount)
		{
			badgeCount.SetNumber(AManager<AchievementsController>.Instance.numAchievementsGot);
		}
	}

	/// <summary>
	/// Open this instance.
	/// </summary>
	public override void Open()
	{
		AManager<UIManager>.Instance.OpenAchievementsPanel();
	}
}
