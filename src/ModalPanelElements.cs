using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts of the modal panel prefab that ModalPanel sets up for each dialog.
/// </summary>
public class ModalPanelElements : MonoBehaviour
{
    public Transform header;
    public Transform headerPanel;
    public Text headerText;
    public Transform customHeaderPanel;
    public Transform contentGroup;
    public Transform buttonsPanel;

    public Transform YesButtonContainer;
    public Transform NoButtonContainer;
    public Transform CancelButtonContainer;
    public Text YesButtonText;
    public Text NoButtonText;
    public Text CancelButtonText;
    public Button yesButton;
    public Button noButton;
    public Button cancelButton;
    public Button closeButton;
    public Button closeArea;

    public Image modalCoverImage;
    public Sprite normalSprite;
    public Sprite noCloseSprite;
    public Image background;
    public Image tintBackgroundImage;

    public Sprite shopEntryBanner;
    public Sprite[] banners;

    private Font headerFont;
    private int headerFontSize;

    public Image ModalCoverImage
    {
        get { return modalCoverImage; }
    }

    public Sprite ShopEntryBanner
    {
        get { return shopEntryBanner; }
    }

    void Awake()
    {
        headerFont = headerText.font;
        headerFontSize = headerText.fontSize;
    }

    public Sprite GetBanner(string name)
    {
        return AManager<AngoriaAssetsStore>.Instance.FindSprite(banners, name);
    }

    /// <summary>
    /// Puts back the header font and size the prefab came with.
    /// </summary>
    public void ResetHeaderFont()
    {
        headerText.font = headerFont;
        headerText.fontSize = headerFontSize;
    }

    /// <summary>
    /// Framed content replaces the previous one in contentGroup; borderless content goes on top of
    /// the panel itself, and ModalPanel destroys it on close. An expanded axis stretches the
    /// content over its parent.
    /// </summary>
    public void InsertContent(GameObject content, bool expandHorizontal, bool expandVertical, bool borderless)
    {
        if (borderless)
        {
            content.transform.SetParent(transform, false);
            content.transform.SetAsLastSibling();
        }
        else
        {
            contentGroup.ClearViewList();
            content.transform.SetParent(contentGroup, false);
        }

        RectTransform rect = content.GetComponent<RectTransform>();
        if (rect == null)
            return;

        Vector2 size = rect.sizeDelta;
        rect.anchorMin = new Vector2(expandHorizontal ? 0f : 0.5f, expandVertical ? 0f : 0.5f);
        rect.anchorMax = new Vector2(expandHorizontal ? 1f : 0.5f, expandVertical ? 1f : 0.5f);
        rect.sizeDelta = new Vector2(expandHorizontal ? 0f : size.x, expandVertical ? 0f : size.y);
        rect.anchoredPosition = Vector2.zero;
    }
}
