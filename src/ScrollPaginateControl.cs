/*
 * Pages a vertical list of equal-height children inside a scroll area, one child at a time.
 * Dragging moves the list by the pointer delta, and Update clamps its y position to bounds derived
 * from the list and view heights. Releasing snaps the list to the nearest child through SetIndex,
 * which also raises ItemChanged. Next and Previous step from the current index while HasNext or
 * HasPrevious allows it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollPaginateControl : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public RectTransform scrollRectTransform;
    public RectTransform verticalLayoutGroupTransform;
    public int offset;

    Rect verticalGroupSize
    {
        get { return verticalLayoutGroupTransform.rect; }
    }

    float childHeight
    {
        // Assumes all children share one height, e.g. a group 500 high with 5 children gives 100.
        get { return verticalGroupSize.height / verticalLayoutGroupTransform.childCount; }
    }

    int Positions
    {
        get { return verticalLayoutGroupTransform.childCount; }
    }

    int CurrentIndex
    {
        // The inverse of SetIndex, rounded to the nearest page. Example: with scroll height 400,
        // childHeight 100, offset 0 and y 130, (130 + 200 - 50) / 100 = 2.8, which rounds to 3.
        get { return Mathf.RoundToInt((verticalLayoutGroupTransform.localPosition.y + scrollRectTransform.rect.height / 2.0f - centerOfChildHeight) / childHeight); }
    }

    float centerOfChildHeight
    {
        // offset shrinks the part of a child used for centring; childHeight 100 and offset 20 give
        // 40.
        get { return (childHeight - offset) / 2.0f; }
    }

    Vector2 scrollBondaries { get; set; }

    bool wasRecalculateBondaries;

    public bool HasNext
    {
        get
        {
            if (Positions <= 0) return false;
            return CurrentIndex + 1 < Positions;
        }
    }

    public bool HasPrevious
    {
        get
        {
            if (Positions <= 0) return false;
            return CurrentIndex > 0;
        }
    }

    public delegate void ItemChangedCallback(int number);

    public event ItemChangedCallback ItemChanged;

    protected virtual void OnItemChanged(int number)
    {
        // Copying the event to a local keeps the null check and the call on the same delegate.
        ItemChangedCallback tmp = ItemChanged;
        if (tmp != null)
        {
            tmp(number);
        }
    }

    void Start()
    {
        if (verticalLayoutGroupTransform.childCount <= 0)
        {
            return;
        }
        CalculateBondaries();  
    }

    void Update()
    {
        if (verticalLayoutGroupTransform.childCount <= 0)
        {
            return;
        }
        var position = verticalLayoutGroupTransform.localPosition;
        // Clamps with the bounds from the last calculation, then recalculates them for the next
        // frame.
        position.y = Mathf.Clamp(position.y, scrollBondaries.x, scrollBondaries.y);
        verticalLayoutGroupTransform.localPosition = new Vector3(position.x, position.y, position.z);
        CalculateBondaries(); 
    }

    void CalculateBondaries()
    {
        var scrollHeight = scrollRectTransform.rect.height / 2.0f;
        var halfChildHeight = childHeight / 2.0f;
        // The minimum puts the first child's centre at the view centre and the maximum puts the
        // last child's there. With view height 400, child height 100 and group height 500, the
        // bounds are -150 and 250, the same values SetIndex(0) and SetIndex(4) give with offset 0.
        scrollBondaries = new Vector2(-scrollHeight + halfChildHeight,
            verticalLayoutGroupTransform.GetHeight() - scrollHeight - halfChildHeight);
    }

    public void OnDrag(PointerEventData eventData)
    {
        var position = verticalLayoutGroupTransform.localPosition;
        position.y += eventData.delta.y;
        // The two-argument Vector3 sets z to 0.
        verticalLayoutGroupTransform.localPosition = new Vector3(position.x, position.y);
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        SetIndex(CurrentIndex);
    }

    public void SetIndex(int index)
    {
        if (verticalLayoutGroupTransform.childCount <= 0) return;
        var position = verticalLayoutGroupTransform.localPosition;
        var scrollHeight = scrollRectTransform.rect.height / 2.0f;
        var centerOfChildHeight = this.centerOfChildHeight;
        // Example: view height 400, childHeight 100, offset 0 and index 2 give -200 + 50 + 200 =
        // 50.
        position.y = -scrollHeight + centerOfChildHeight + index * childHeight;
        verticalLayoutGroupTransform.localPosition = new Vector3(position.x, position.y, position.z);
        OnItemChanged(index);
    }

    public void Next()
    {
        if (!HasNext) return;
        SetIndex(CurrentIndex + 1);
    }

    public void Previous()
    {
        if (!HasPrevious) return;
        SetIndex(CurrentIndex - 1);
    }
}
