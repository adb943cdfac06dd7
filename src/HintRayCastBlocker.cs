using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen tutorial hint: touches pass only over the highlighted target, a screen rectangle
/// centred on its position or a circle whose radius is the z of the screen position. The hint
/// text is placed beside the target.
/// </summary>
public class HintRayCastBlocker : MonoBehaviour
{
    public Text hintText;
    public RectTransform hintPanel;
    public float hintOffset = 20f;

    private Rect area;
    private bool circle;

    public void SetData(RectTransform target, Rect rect, string hint)
    {
        SetArea(rect, false);
        ShowHint(hint, new Vector2(rect.x, rect.y - rect.height / 2 - hintOffset));
    }

    public void SetData(RectTransform target, Vector3 screenPosWithRadiusInZ, string hint)
    {
        float radius = screenPosWithRadiusInZ.z;
        SetArea(new Rect(screenPosWithRadiusInZ.x, screenPosWithRadiusInZ.y, radius * 2, radius * 2), true);
        ShowHint(hint, new Vector2(screenPosWithRadiusInZ.x, screenPosWithRadiusInZ.y - radius - hintOffset));
    }

    /// <summary>
    /// A big target keeps the hint over its centre.
    /// </summary>
    public void SetDataForBigObject(RectTransform target, Rect rect, string hint)
    {
        SetArea(rect, false);
        ShowHint(hint, rect.position);
    }

    /// <summary>
    /// The first gem of a row: the hint goes above the row.
    /// </summary>
    public void SetDataHorizontal(RectTransform target, Rect rect, string hint)
    {
        SetArea(rect, false);
        ShowHint(hint, new Vector2(rect.x, rect.y + rect.height / 2 + hintOffset));
    }

    /// <summary>
    /// The first gem of a column: the hint goes beside the column.
    /// </summary>
    public void SetDataVertical(RectTransform target, Rect rect, string hint)
    {
        SetArea(rect, false);
        ShowHint(hint, new Vector2(rect.x + rect.width / 2 + hintOffset, rect.y));
    }

    /// <summary>
    /// True where the panel stops a touch, that is everywhere but the target.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        Vector2 offset = screenPoint - area.position;
        if (circle)
        {
            return offset.magnitude > area.width / 2;
        }
        return Mathf.Abs(offset.x) > area.width / 2 || Mathf.Abs(offset.y) > area.height / 2;
    }

    private void SetArea(Rect rect, bool isCircle)
    {
        area = rect;
        circle = isCircle;
    }

    private void ShowHint(string hint, Vector2 screenPosition)
    {
        hintText.text = hint;
        hintPanel.gameObject.SetActive(!string.IsNullOrEmpty(hint));
        hintPanel.position = screenPosition;
    }
}
