/*
 * Drives the hire screen. On enable it either shows the no-units panel or builds one list entry
 * per hireable unit from UnitManager. It links each entry to its UnitView through a dictionary and
 * feeds the selected unit to UnitHireTrainingView. When that view reports a hire, the entry is
 * removed and the list moves to the next available unit. Disabling clears the list and the
 * info-button listeners, so each enable rebuilds from scratch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.UI;

public class PublicHouseController : MonoBehaviour {

    public GameObject resourcePrefab;
    public UnitViewList unitViewList;
    public UnitHireTrainingView unitHireTrainingView;
    public GameObject noUnitsPanel;

    public Button unitButtonInfo;
    public Button ranksButtonInfo;

    /// <summary>
    /// unitList tracks selection over the views, while unitListDictionary maps each unit to its
    /// view so a hire can find and destroy the right entry.
    /// </summary>
    private readonly UIList<UnitData, UnitView> unitList = new UIList<UnitData, UnitView>();
    private readonly Dictionary<UnitData, UnitView> unitListDictionary = new Dictionary<UnitData, UnitView>();

    private UnitData CurrentUnit { get; set; }

    public void OnEnable() {
        bool hasUnitsForHiring = AManager<UnitManager>.Instance.HireUnits.Count > 0;

        ToggleUnitPanel(hasUnitsForHiring);

        // The ranks info button is wired even when nothing can be hired; FillData runs only for a
        // non-empty hire list.
        FillInfoView();

        if(!hasUnitsForHiring)
            return;

        FillData();
    }

    private void FillData() {
        // StartCoroutine runs AddUnits up to its first yield. With 25 units, only the first 10
        // entries exist when First is called below; the rest arrive over the next frames.
        StartCoroutine(AddUnits());

        // Removing before adding leaves exactly one subscription across repeated enables.
        unitList.onChangedListEntry -= OnUnitSelected;
        unitList.onChangedListEntry += OnUnitSelected;

        unitList.First();

        unitHireTrainingView.onHireUnitCallback -= OnHireUnit;
        unitHireTrainingView.onHireUnitCallback += OnHireUnit;

        if(unitButtonInfo != null) {
            // Paired with RemoveAllListeners in OnDisable, so each enable adds a single listener;
            // the lambda reads CurrentUnit at click time.
            unitButtonInfo.onClick.AddListener(() => AManager<UIManager>.Instance.ShowHireUnitInfo(CurrentUnit));
        }

        unitViewList.ToStartPosition();
    }

    private IEnumerator AddUnits() {
        List<UnitData> hireUnits = AManager<UnitManager>.Instance.HireUnits;
        unitListDictionary.Clear();

        var unitViewContentPanel = unitViewList.contentPanel;
        int currenUnitIndex = 0;

        foreach(var hireUnit in hireUnits) {
            unitViewList.AddData(hireUnit);

            // The view just created is taken to be the last child of the content panel.
            UnitView view = unitViewContentPanel.GetChild(unitViewContentPanel.childCount - 1).GetComponent<UnitView>();
            unitList.AddToList(new List<UnitView> { view });

            HireUnitView hireUnitView = view.GetComponent<HireUnitView>();

            // An entry without HireUnitView stays in unitList but gets no dictionary slot, so a
            // hire can never remove it.
            if(hireUnitView == null) {
                LogErrorHireUnit();
                continue;
            }

            // Dictionary.Add throws if two hire units are the same UnitData key.
            unitListDictionary.Add(hireUnitView.unitView.Data, hireUnitView.unitView);

            hireUnitView.SetAvaliable();

            // Spreads the work over frames: 25 units are added 10, 10 and 5 per frame.
            currenUnitIndex++;
            if(currenUnitIndex % 10 == 0)
                yield return null;
        }

        // One more frame passes after the last entry before the scroll is reset.
        yield return null;
        unitViewList.ToStartPosition();
    }

    private void OnHireUnit(UnitData uData) {
        if(!unitListDictionary.ContainsKey(uData))
            return;

        UnitView hiredView = unitListDictionary[uData];
        // The entry is removed and a new one chosen before the view is destroyed; a negative
        // current index scrolls to 0.
        unitList.RemoveEntry(uData, hiredView);
        unitList.ChooseAvaliable();
        
        Destroy(hiredView.gameObject);
        
        TrainingController.ScrollToUnit(unitViewList, unitList.CurrentIndexEntry > 0 ? unitList.CurrentIndexEntry : 0);
    }

    void OnDisable() {
        unitList.ClearList();
        unitViewList.Clear();

        if(unitButtonInfo != null) {
            unitButtonInfo.onClick.RemoveAllListeners();
        }
    }

    private void OnUnitSelected(UnitData entry) {
        // A dummy entry hides the detail panel and leaves CurrentUnit unchanged.
        if(entry.IsDummy) {
            ToggleUnitPanel(false);
            return;
        }

        unitHireTrainingView.SetData(entry);

        List<UnitView> unitViews = unitList.GetViews();

        foreach(UnitView view in unitViews) {
            HireUnitView hireUnitView = view.GetComponent<HireUnitView>();
            
            if(hireUnitView == null) {
                LogErrorHireUnit();
                continue;
            }

            hireUnitView.SetSelected(false);
        }

        // A missing view or HireUnitView surfaces as NullReferenceException and is logged instead
        // of stopping the selection.
        try {
            unitList.GetView(entry).GetComponent<HireUnitView>().SetSelected(true);
        }
        catch(NullReferenceException) {
            LogErrorHireUnit();
        }        

        CurrentUnit = entry;
    }

    private void LogErrorHireUnit() {
        Utils.LogWarning("No hire unit view! To Fix, just add HireUnitView and config it!");
    }

    private void ToggleUnitPanel(bool hasUnitsForHiring) {
        noUnitsPanel.SetActive(!hasUnitsForHiring);
        unitHireTrainingView.gameObject.SetActive(hasUnitsForHiring);
    }

    private void FillInfoView() {
        if(ranksButtonInfo == null)
            return;

        ranksButtonInfo.onClick.RemoveAllListeners();
        ranksButtonInfo.onClick.AddListener(() => AManager<UIManager>.Instance.ShowRanksInfo());
    }
}
