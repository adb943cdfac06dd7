using UnityEngine;

/// <summary>
/// Layout of a gifts tab: the upper panel with the friend count label, and the list of friends.
/// The builder of the tab switches them as its list changes.
/// </summary>
public class FBGiftsController : MonoBehaviour
{
    public FriendGiftsEntriesBuilder builder;
    public GameObject upperPanel;
    public GameObject listPanel;

    private string upperPanelLabelText;

    void Awake()
    {
        upperPanelLabelText = builder.upperPanelLabel1.text;
    }

    /// <summary>
    /// Leaves only the builder's info panels (not logged in, no friends, all gifts done).
    /// </summary>
    public void ShowOnlyInfoPanel()
    {
        SwitchBottomAndUpPanels(false);
    }

    public void SwitchBottomAndUpPanels(bool show)
    {
        upperPanel.SetActive(show);
        listPanel.SetActive(show);
    }

    public void HideAllEntryViews()
    {
        foreach (FBUnitGiftView view in builder.container.GetComponentsInChildren<FBUnitGiftView>())
        {
            view.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the upper label back after the receive countdown; the builder refills the count when
    /// it redraws the list.
    /// </summary>
    public void UpdateUpperPanelLabel()
    {
        builder.upperPanelLabel1.text = upperPanelLabelText;
    }
}
