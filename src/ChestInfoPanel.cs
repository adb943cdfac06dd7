using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;


/// <summary>
/// Chest info panel.
/// </summary>
public class ChestInfoPanel : MonoBehaviour
{
	public Text timerText;
	
	ActivityData activityData;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// Fetched once at Start; the timer reads its remaining time from it.
		activityData = AManager<ActivityManager>.Instance.GetAutoActivityDataByType(ActivityType.RES_LIFE_GENERATION);
		StartCoroutine(TimerCoroutine());
	}
	
	/// <summary>
	/// Timers the coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator TimerCoroutine()
	{
		// Refreshes every half second and closes the current modal panel once 1 second or less
		// remains.
		while(activityData.RemainingTime.TotalSeconds > 1)
		{
			timerText.text = Utils.TimeToString(activityData.RemainingTime, false);
			yield return new WaitForSeconds(0.5f);
		}
		ModalPanel.CurrentModalPanel.Close(true);
	}
	
	/// <summary>
	/// Raises the accept event.
	/// </summary>
	public void OnAccept()
	{
        // The reward of 10 PIRIT is granted only from the video callback and shown on the shop
        // rewards screen.
        AManager<AdsController>.Instance.ShowRewardedVideo(() =>
        {
            AManager<UIManager>.Instance.ShowShopRewards(new List<Resource>()
            {
                new Resource(ResourceType.PIRIT, 10)
            },
         () => { }, false);
        }, null);
	}
}
