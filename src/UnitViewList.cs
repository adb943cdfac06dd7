/*
 * Horizontal list of UnitView entries. Data mirrors the views built under contentPanel from
 * viewPrefab, AddData appends to both, and ToStartPosition scrolls back to the left edge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitViewList : UIView<List<UnitData>> {

    public Transform contentPanel;
    public GameObject viewPrefab;

    private List<UnitData> data;
    public override List<UnitData> Data {
        get {
            return data;
        }
    }

    private ScrollRect scrollRect;
    public ScrollRect ScrollRect {
        get {
            if(scrollRect == null) {
                // Looked up lazily on the first child and cached; if none is found, it stays null
                // and is searched again on the next access.
                scrollRect = transform.GetChild(0).transform.GetComponent<ScrollRect>();
            }

            return scrollRect;
        }
    }

    public override void SetData(List<UnitData> data) {
        Clear();
        AddData(data);
    }

    public void AddData(UnitData data) {
        AddData(new List<UnitData>() { data });
    }

    public override void AddData(List<UnitData> data) {
        // The list is created even when the added data is null, so Data is non-null after any
        // AddData; after Clear it is null until the next AddData.
        if(this.data == null) {
            this.data = new List<UnitData>();
        }

        if(data == null)
            return;

        contentPanel.CreateViewList<UnitView, UnitData>(viewPrefab, data);
        this.data.AddRange(data);
    }

    /// <summary>
    /// The views and Data are emptied together, so SetData starts from no units.
    /// </summary>
    public override void Clear() {
        contentPanel.ClearViewList();
        data = null;
    }

    public void ToStartPosition() {
        // Resets both the content's local x and the normalized scroll position to 0, so the panel
        // and the scroll view start at the left.
        Vector3 pos = contentPanel.localPosition;
        pos.x = 0;
        contentPanel.localPosition = pos;

        if(ScrollRect == null)
            return;

        ScrollRect.horizontalNormalizedPosition = 0f;
    }
}
