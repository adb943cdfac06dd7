using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FBLikeStickerView : MonoBehaviour
{
    public Button button;

    void Awake()
    {
        if (!IsShow())
        {
            Hide();
        }
        else
        {
            // Show may have added the listener before this Awake; the sticker keeps one.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => AManager<SocialManager>.Instance.AskFBLike(() => { Hide(); }));
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shown only after a past Facebook sign-in, and only while the like reward has not been given.
    /// </summary>
    public bool IsShow()
    {
        if (!AManager<PersistenceManager>.Instance.GetIsFBLoggedInBefore() || AManager<PersistenceManager>.Instance.GetIsGaveDiamondsForFBLike())
        {
            return false;
        }
        return true;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The listener replaces the one that Awake or an earlier call added, so a click asks once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => AManager<SocialManager>.Instance.AskFBLike(() => { Hide(); }));
    }
}
