/*
 * Sticker that starts a Facebook login and stays shown until a login has succeeded once. Hiding it
 * reveals the like sticker under the same root when that sticker's IsShow allows it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class FBFirstLoginStickerView : MonoBehaviour
{
    public Button button;
    void Awake()
    {
        if (AManager<PersistenceManager>.Instance.GetIsFBLoggedInBefore())
        {
            Hide();
        }
        else
        {
            button.onClick.AddListener(() => AManager<SocialManager>.Instance.FBLogin(result =>
            {
                // Only a SUCCESS result hides the sticker; other results leave it on screen.
                if (result == FBLoginResult.SUCCESS)
                {
                    Hide();
                }
            }));
        }
    }

    /// <summary>
    /// Hides the scene's sticker; a scene without one is left as it is.
    /// </summary>
    public static void HideInScene()
    {
        FBFirstLoginStickerView sticker = FindObjectOfType<FBFirstLoginStickerView>();
        if (sticker != null)
        {
            sticker.Hide();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // The search includes inactive objects, since the like sticker may have hidden itself in
        // its own Awake.
        var fbLikeStickerView = transform.root.GetComponentInChildren<FBLikeStickerView>(true);
        if (fbLikeStickerView.IsShow())
        {
            fbLikeStickerView.Show();
        }
    }

}
