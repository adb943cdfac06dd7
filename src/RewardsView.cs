/*
 * Shows a header and rebuilds a panel of ResourceView items for a list of rewards. It uses the
 * default resource prefab unless another is passed, and a banner sprite is applied only when a
 * banner image is assigned.
 */
using System.Collections.Generic;
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;

public class RewardsView : MonoBehaviour
{
	public Text header;
	public Transform rewardsPanel;
	public GameObject resourceViewPrefab;
	public Image bannerImage;
	
	public Sprite BannerSprite 
	{ 
		set
		{
			if (bannerImage == null)
				return;
			bannerImage.sprite = value;

		}
	}
	
	public void SetData(string headerText, List<Resource> data)
	{
        SetData(headerText, data, resourceViewPrefab);
	}

    public void SetData(string headerText, List<Resource> data, GameObject prefab)
    {
        header.text = headerText;
        rewardsPanel.ClearViewList();
        rewardsPanel.CreateViewList<ResourceView, Resource>(prefab, data);
    }
}
