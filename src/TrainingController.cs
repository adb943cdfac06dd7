using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Barracks screen: a scrolling list of the player's units and a detail view with the next level.
/// One unit trains at a time. The train button pays the next level's cost and starts the training;
/// while a unit trains, the panel offers the diamond speed-up instead.
/// </summary>
public class TrainingController : MonoBehaviour {

    public UnitViewList unitViewList;
    public UnitHireTrainingView unitHireTrainingView;
    public GameObject noUnitsPanel;
    public GameObject trainPanel;
    public Button trainButton;
    public Button instantButton;
    public Button accelerateButton;
    public TrainingProcessPanel trainingProcessPanel;

    private readonly UIList<UnitData, UnitView> unitList = new UIList<UnitData, UnitView>();
    private UnitData currentUnit;

    /// <summary>
    /// Scrolls the list so that the unit at index comes into view.
    /// </summary>
    public static void ScrollToUnit(UnitViewList list, int index) {
        int count = list.contentPanel.childCount;
        if(list.ScrollRect == null || count <= 1)
            return;

        list.ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01((float)index / (count - 1));
    }

    public void ChooseUnit(int index) {
        unitList.Choose(index);
    }

    /// <summary>
    /// Each new view is taken as the last child, since cleared views may stay until the end of the
    /// frame.
    /// </summary>
    void OnEnable() {
        List<UnitData> units = AManager<UnitManager>.Instance.PlayerUnits;
        ToggleUnitPanel(units.Count > 0);
        if(units.Count == 0)
            return;

        List<UnitView> views = new List<UnitView>();
        Transform content = unitViewList.contentPanel;
        foreach(UnitData unit in units) {
            unitViewList.AddData(unit);
            views.Add(content.GetChild(content.childCount - 1).GetComponent<UnitView>());
        }
        unitList.SetupList(views);

        unitList.onChangedListEntry -= OnUnitSelected;
        unitList.onChangedListEntry += OnUnitSelected;
        trainButton.onClick.AddListener(OnTrainClick);
        instantButton.onClick.AddListener(OnInstantClick);
        accelerateButton.onClick.AddListener(OnAccelerateClick);
        AManager<ActivityManager>.Instance.onTrainingActivityFinish += OnTrainingFinished;

        unitList.First();
        unitViewList.ToStartPosition();
    }

    void OnDisable() {
        unitList.ClearList();
        unitViewList.Clear();

        trainButton.onClick.RemoveListener(OnTrainClick);
        instantButton.onClick.RemoveListener(OnInstantClick);
        accelerateButton.onClick.RemoveListener(OnAccelerateClick);
        if(ActivityManager.Exist) {
            ActivityManager.Instance.onTrainingActivityFinish -= OnTrainingFinished;
        }
    }

    private void OnUnitSelected(UnitData entry) {
        if(entry.IsDummy) {
            ToggleUnitPanel(false);
            return;
        }

        currentUnit = entry;
        unitHireTrainingView.SetData(entry);
        RefreshTrainingState();
    }

    /// <summary>
    /// The train panel shows while the unit can be trained, the speed-up and progress while it
    /// trains.
    /// </summary>
    private void RefreshTrainingState() {
        ActivityData training = AManager<ActivityManager>.Instance.GetActivityDataForUnit(currentUnit);
        bool onTraining = training != null;

        trainPanel.SetActive(!onTraining && !currentUnit.IsMaxLevel);
        accelerateButton.gameObject.SetActive(onTraining);
        trainingProcessPanel.gameObject.SetActive(onTraining);
        if(onTraining) {
            trainingProcessPanel.SetData(training.requireId);
        }
    }

    /// <summary>
    /// With a training already running, the speed-up for that unit is offered. Otherwise the cost
    /// is paid, with the video or diamond offer for a shortfall, and the training starts.
    /// </summary>
    private void OnTrainClick() {
        UnitData unit = currentUnit;
        ActivityData training = AManager<ActivityManager>.Instance.UnitOnTraining();
        if(training != null) {
            if(training.requireId.Equals(unit.uid)) {
                AManager<UIManager>.Instance.ShowAccelerateCurrentUnit(unit);
            } else {
                AManager<UIManager>.Instance.ShowAccelerateAnotherUnit(AManager<UnitManager>.Instance.GetUnitByUID(training.requireId));
            }
            return;
        }

        if(unit.NextUnitLevelData == null)
            return;

        List<Resource> cost = unit.NextUnitLevelData.cost;
        if(!AManager<ResourceManager>.Instance.PayRes(cost)) {
            AManager<UIManager>.Instance.TryShowVideoResource(cost, () => StartTraining(unit));
            return;
        }

        StartTraining(unit);
    }

    private void StartTraining(UnitData unit) {
        AManager<ActivityManager>.Instance.StartTraining(unit.uid);
        if(unit == currentUnit) {
            RefreshTrainingState();
        }
    }

    private void OnInstantClick() {
        if(currentUnit.NextUnitLevelData == null)
            return;

        AManager<UIManager>.Instance.ShowInstantTrainUnit(currentUnit);
    }

    private void OnAccelerateClick() {
        AManager<UIManager>.Instance.ShowAccelerateCurrentUnit(currentUnit);
    }

    /// <summary>
    /// The unit has levelled up; the detail view shows its new level.
    /// </summary>
    private void OnTrainingFinished(ActivityType type, UnitData data) {
        if(currentUnit == null)
            return;

        OnUnitSelected(currentUnit);
    }

    private void ToggleUnitPanel(bool hasUnits) {
        noUnitsPanel.SetActive(!hasUnits);
        unitHireTrainingView.gameObject.SetActive(hasUnits);
    }
}
