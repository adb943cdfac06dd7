/*
 * Opening this panel hands off to the UI manager's rating panel.
 */
using UnityEngine;

public class OpenRatingPanel : OpenPanel
{
    public override void Open()
    {
        UIManager.Instance.OpenRatingPanel();
    }
}
