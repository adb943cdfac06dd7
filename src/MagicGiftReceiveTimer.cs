/*
 * Counts down on a label to the earliest end time among friends on a receive cooldown. When no
 * friend is waiting it tells the parent FriendGiftsEntriesBuilder that all gifts are received.
 * When the time runs out it hides itself and asks that builder to refresh its list.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MagicGiftReceiveTimer : MonoBehaviour
{
    public Text label;
    private DateTime nearestTime;

    /// <summary>
    /// Purges expired cooldowns before reading them, so the earliest time found is still in the
    /// future or just ending.
    /// </summary>
    void OnEnable()
    {
        AManager <SocialManager>.Instance.RemoveCompletedDatesForReceive();
        var giftsTimes = AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Values.ToList();
        if (giftsTimes.Count == 0)
        {
            gameObject.GetComponentInParent<FriendGiftsEntriesBuilder>().SetupAllGiftsReceived();
            return;
        }
        nearestTime = giftsTimes.Min();
        StartCoroutine("TimerTick");
    }

    void OnDisable()
    {
        // Stops by name, which matches the name-based start in OnEnable, so hiding the panel ends
        // the countdown.
        StopCoroutine("TimerTick");
    }

    IEnumerator TimerTick()
    {
        while (true)
        {
            TimeSpan ts = nearestTime - DateTime.Now;
            if (ts.TotalSeconds <= 0)
            {
                // Deactivated before the builder refresh, so this timer does not keep ticking
                // while the list is redrawn.
                gameObject.SetActive(false);
                gameObject.GetComponentInParent<FriendGiftsEntriesBuilder>().SomeFriendsBecomeAvailable();
                break;
            }

            label.text = Utils.TimeToStringClamp(ts);
            yield return new WaitForSeconds(1);
        }
    }
}
