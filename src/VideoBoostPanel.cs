using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;


/// <summary>
/// Video boost panel.
/// </summary>
public class VideoBoostPanel : MonoBehaviour
{
	public Text timerText;
	
	ActivityData activityData;

	/// <summary>
	/// Init the specified activityData.
	/// </summary>
	/// <param name="activityData">Activity data.</param>
	public void Init(ActivityData activityData)
	{
		// Must be called before Start runs, since the timer coroutine reads activityData.
		this.activityData = activityData;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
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
        AManager<AdsController>.Instance.ShowRewardedVideo(()=>
        {
            // The activity is completed only from the rewarded video callback.
            activityData.CompleteNow();
        }, null);
    }
}
