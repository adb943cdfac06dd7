using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend's row in the gift lists, with a button that sends a gift to the friend or accepts the
/// friend's gift.
/// </summary>
public class FBUnitGiftView : FBUnitView
{
    public Button giftButton;
    public GameObject sendLabel;
    public GameObject receiveLabel;

    public string UserId
    {
        get { return data.Id; }
    }

    /// <summary>
    /// Null when the row is not about a received request.
    /// </summary>
    public string RequestId
    {
        get { return data.Request == null ? null : data.Request.Id; }
    }

    /// <summary>
    /// Replaces any earlier handler, so a rebound row reports one click once.
    /// </summary>
    public void SetGiftButton(bool isSend, Action<FBUserInfo, FBUnitGiftView> callback)
    {
        sendLabel.SetActive(isSend);
        receiveLabel.SetActive(!isSend);

        giftButton.onClick.RemoveAllListeners();
        giftButton.onClick.AddListener(() => callback(data, this));
    }
}
