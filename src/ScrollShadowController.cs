/*
 * Shows a shadow at each end of a ScrollRect's content along one axis while more content lies
 * beyond that end, and hides both when the content fits in the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollShadowController : MonoBehaviour
{
    public enum Axis
    {
        Horizontal,
        Vertical,
    }

    private const float MIN_BOUND = 0.001f;
    private const float MAX_BOUND = 0.999f;

    public ScrollRect scrollRect;
    public Image startShadow;
    public Image endShadow;
    public Axis type;

    private void Start()
    {
        startShadow.gameObject.SetActive(false);
        endShadow.gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        float contentSize = type == Axis.Horizontal ? scrollRect.content.GetWidth() : scrollRect.content.GetHeight();
        float scrollSize = type == Axis.Horizontal ? scrollRect.GetComponent<RectTransform>().GetWidth() : scrollRect.GetComponent<RectTransform>().GetHeight();

        if (Mathf.Approximately(contentSize, 0))
            return;

        if (contentSize <= scrollSize)
        {
            startShadow.gameObject.SetActive(false);
            endShadow.gameObject.SetActive(false);
            return;
        }

        // Normalized positions run from 0 at the left or bottom to 1 at the right or top, so on
        // the vertical axis startShadow marks content below. The bounds allow for positions that
        // never land exactly on 0 or 1.
        startShadow.gameObject.SetActive(type == Axis.Horizontal ? scrollRect.horizontalNormalizedPosition > MIN_BOUND : scrollRect.verticalNormalizedPosition > MIN_BOUND);
        endShadow.gameObject.SetActive(type == Axis.Horizontal ? scrollRect.horizontalNormalizedPosition < MAX_BOUND : scrollRect.verticalNormalizedPosition < MAX_BOUND);
    }
}
