using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen tutorial hint over a highlighted target, a screen rectangle centred on its position
/// or a circle whose radius is the z of the screen position. The hint text is placed beside the
/// target.
/// </summary>
public class HintRayCastBlocker : MonoBehaviour
{
    public Text hintText;
    public RectTransform hintPanel;
    public float hintOffset = 20f;

    public void SetData(RectTransform target, Rect rect, string hint)
    {
        ShowHint(hint, new Vector2(rect.x, rect.y - rect.height / 2 - hintOffset));
    }

    public void SetData(RectTransform target, Vector3 screenPosWithRadiusInZ, string hint)
    {
        ShowHint(hint, new Vector2(screenPosWithRadiusInZ.x, screenPosWithRadiusInZ.y - screenPosWithRadiusInZ.z - hintOffset));
    }

    /// <summary>
    /// A big target keeps the hint over its centre.
    /// </summary>
    public void SetDataForBigObject(RectTransform target, Rect rect, string hint)
    {
        ShowHint(hint, rect.position);
    }

    /// <summary>
    /// The first gem of a row: the hint goes above the row.
    /// </summary>
    public void SetDataHorizontal(RectTransform target, Rect rect, string hint)
    {
        ShowHint(hint, new Vector2(rect.x, rect.y + rect.height / 2 + hintOffset));
    }

    /// <summary>
    /// The first gem of a column: the hint goes beside the column.
    /// </summary>
    public void SetDataVertical(RectTransform target, Rect rect, string hint)
    {
        ShowHint(hint, new Vector2(rect.x + rect.width / 2 + hintOffset, rect.y));
    }

    private void ShowHint(string hint, Vector2 screenPosition)
    {
        hintText.text = hint;
        hintPanel.gameObject.SetActive(!string.IsNullOrEmpty(hint));
        hintPanel.position = screenPosition;
    }
}
