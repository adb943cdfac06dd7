/*
 * Fills a reward popup with resources, a star bar and a banner. Zero stars selects the
 * new-territory banner; any other count selects the simple reward banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardView : RewardsView
{
	public Image stars;
	public Sprite simpleRewardBanner;
	public Sprite newTerritoryBanner;

	public virtual void SetData(int starCount, string headerText, System.Collections.Generic.List<Resource> data) 
	{
		// The base SetData runs first. The header and reward list are then set again here,
		// clearing any existing views before the new ones are created.
		this.SetData(headerText, data, resourceViewPrefab);

		header.text = headerText;
		rewardsPanel.ClearViewList();
		rewardsPanel.CreateViewList<ResourceView, Resource>(resourceViewPrefab, data);
		// Each star is a third of the bar, so three stars fill 0.99.
		stars.fillAmount = starCount * 0.33f;

		if (starCount == 0)
		{
			bannerImage.sprite = newTerritoryBanner;
		}
		else
		{
			bannerImage.sprite = simpleRewardBanner;
		}
	}
}
