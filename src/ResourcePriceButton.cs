/*
 * Shows a shop entry's price as resource views and, when bought, pays the price, unpacks the
 * entry's spheres, logs analytics and shows the rewards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ResourcePriceButton : UIView<ShopEntryData> {
	public GameObject resourcePrefab;

	private ShopEntryData data;

	public override void SetData(ShopEntryData data) {
		if (resourcePrefab != null) {
			this.gameObject.transform.CreateViewList<ResourceView, Resource>(resourcePrefab, data.price);
		}
		
		this.data = data;	
	}

	public void Buy() {
	    if (GameControl.Instance.TutorialInAction) {
	        return;
	    }

		if (data.price == null) {
			Utils.LogWarning("No price!");
			return;
		}

		// On a failed payment the lack-of-diamonds dialog is given only the first price entry.
		if (!ResourceManager.Instance.PayRes(data.price)) {
			UIManager.Instance.ShowLackOfDiamonds(data.price[0], null);
			return;
		}

		Utils.Log("I'm going to unpack " + data.count + " spheres");
		UnpackResources();
		// Sound tier: 0 with no price, 1 when the first price is 1000 or less, 2 above; 500 gives
		// 1, 1500 gives 2.
		AudioSystem.Instance.OnShopEntryOpen((data.price.Count == 0)? 0 : (data.price[0].count <= 1000 ? 1 : 2), 0.9f);

	}

	private void UnpackResources() {
		List<Resource> resources = ResourceManager.Instance.UnpackSpheres(data.count);
		AnalyticsManager.Instance.LogShopEntryPurchase(data.id);
		AnalyticsManager.Instance.LogDropEvent(false, resources);
		GameControl.Instance.ForceUpdateUserProfile();
		
		UIManager.Instance.ShowShopRewards(resources, () => { }, data.count > 1);
	}
}
