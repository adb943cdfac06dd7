using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end-of-battle panel: win or lose banner, header, rewards and an optional message.
/// </summary>
public class BattleRewardView : RewardsView
{
	public Text message;
	public Sprite winBanner;
	public Sprite loseBanner;

	public void SetData(string headerText, List<Resource> rewards, bool playerWin, string messageText = null)
	{
		SetData(headerText, rewards);
		BannerSprite = playerWin ? winBanner : loseBanner;
		message.text = messageText;
	}
}
