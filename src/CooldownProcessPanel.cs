/*
 * Shows a shop entry's cooldown as a slider and a remaining-time label, refreshed once a second by
 * a coroutine until the activity reports full completion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CooldownProcessPanel : MonoBehaviour {
	public Text timeString;
	public Slider progress;
	
	public void SetData(ShopEntryData data) {
		// Stops any earlier loop so two coroutines never write the same label.
		StopAllCoroutines();
		StartCoroutine(UpdateTimeCoroutine(data));
	}
	
	private IEnumerator UpdateTimeCoroutine(ShopEntryData data) {
		if (progress != null) {
			progress.value = 0;
		}
		
		timeString.text = string.Empty;

		yield return null;
		ActivityData shopActivityData = ActivityManager.Instance.GetActivityDataForShopEntry(data);

		if (progress != null) {
			progress.value = shopActivityData.PercentageComplete;
		}

		timeString.text = Utils.TimeToStringClamp(shopActivityData.RemainingTime);
		// Exits once PercentageComplete reaches 1, leaving the last label in place; the slider is
		// optional throughout.
		while (shopActivityData != null && shopActivityData.PercentageComplete < 1) {
			if (progress != null) {
				progress.value = shopActivityData.PercentageComplete;
			}
			
			timeString.text = Utils.TimeToStringClamp(shopActivityData.RemainingTime);
			yield return new WaitForSeconds(1);
		}
	}
}
