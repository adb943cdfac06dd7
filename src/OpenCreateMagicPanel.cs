/*
 * Opens the create-magic panel through UIManager, for use as a UI callback.
 */
using UnityEngine;

public class OpenCreateMagicPanel : MonoBehaviour
{
    public void Open()
    {
        AManager<UIManager>.Instance.OpenCreateMagicPanel();
    }
}
