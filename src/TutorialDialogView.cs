using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A tutorial character's line. The portrait follows the speaker (the mage or the warrior) unless
/// an image is given; the next button removes the dialog and runs the callback.
/// </summary>
public class TutorialDialogView : MonoBehaviour
{
    public enum Images
    {
        INTERACTION = 0,
    }

    public Image avatar;
    public Text nameText;
    public Text messageText;
    public Button nextButton;

    public Sprite warriorSprite;
    public Sprite mageSprite;
    /// <summary>
    /// Indexed by Images.
    /// </summary>
    public Sprite[] images;

    public void SetData(Tutorial_Txt name, string nameText, string message, UnityAction next)
    {
        SetData(name == Tutorial_Txt.MAGE_NAME ? mageSprite : warriorSprite, nameText, message, next);
    }

    public void SetData(Tutorial_Txt name, Images image, string nameText, string message, UnityAction next)
    {
        SetData(images[(int)image], nameText, message, next);
    }

    private void SetData(Sprite portrait, string name, string message, UnityAction next)
    {
        avatar.sprite = portrait;
        nameText.text = name;
        messageText.text = message;

        nextButton.onClick.RemoveAllListeners();
        nextButton.onClick.AddListener(() =>
        {
            nextButton.onClick.RemoveAllListeners();
            Destroy(gameObject);
            if (next != null)
            {
                next();
            }
        });
    }
}
