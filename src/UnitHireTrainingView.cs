/*
 * Detail panel for one UnitData, used for both hiring and training. SetData fills the name, level,
 * rank, class and price. FillDataForHire then runs only if hireButton is assigned, and
 * FillDataForTraining only if nextLevelFullText is, so each prefab variant shows its own details.
 * Hiring checks the first cost entry, pays the whole cost list and raises onHireUnitCallback.
 * Training mode shows next-level stats and refreshes the acceleration gem price every second.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

using UnityEngine.UI;
using UnityEngine.Events;

public class UnitHireTrainingView : UIView<UnitData> {

    public delegate void HireUnitCallback(UnitData uData);
    public event HireUnitCallback onHireUnitCallback;

    protected virtual void OnHireUnitCallback(UnitData unit) {
        // Copying the event to a local before the null check keeps the invoked handler list from
        // changing in between.
        HireUnitCallback handler = onHireUnitCallback;
        if(handler != null) handler(unit);
    }

    public Text nameText;
    public Text levelText;
    public Text description;
    public Image rankImage;
    public Image classImage;

    public Image bigAvatar;
    public Image bigAvatarBackground;
    public Text nameFullText;
    public Text levelFullText;
    public Text rankFullText;
    public PriceView priceView;
    public PriceView priceViewBottom;
    public Button hireButton;
    public Text medalCountText;
    public ResourceView contractPriceView;
    public GameObject hireAllowedContent;
    public GameObject hireNotAllowedContent;

    public Text nextLevelFullText;
    public Text currentAttackText;
    public Text nextAttackText;
    public Text currentDefenseText;
    public Text nextDefenseText;
    public Text currentHealthText;
    public Text nextHealthText;
    public Text timeForTrainingText;
    public Text countForInstantTrainingText;
    public Text countForAccelerationTrainingText;

    private UnitData data;

    public override UnitData Data {
        get {
            return data;
        }
    }

    public override void SetData(UnitData data) {
        this.data = data;

        LocaleManager localeManager = AManager<LocaleManager>.Instance;

        nameText.text = localeManager.Text(data.Type.name);
        levelText.text = data.level.ToString();
        rankImage.sprite = AManager<AngoriaAssetsStore>.Instance.GetPvpRankUnitSprite(data.RankString);
        classImage.sprite = AManager<AngoriaAssetsStore>.Instance.GetUnitClassSprite(data.Type.type);

        if(description != null)
            description.text = AManager<LocaleManager>.Instance.Text(data.Type.description);

        if(nameFullText != null)
            nameFullText.text = localeManager.Text(data.Type.StringTypeId);

        if(levelFullText != null)
            levelFullText.text = LevelString(data.level);

        if(rankFullText != null)
            rankFullText.text = localeManager.Text(data.RankString);

        bigAvatarBackground.sprite = AManager<AngoriaAssetsStore>.Instance.GetHireUnitBackground(data.Type.type);

        // Costs after the first two go to priceViewBottom; four costs put items 0 and 1 in
        // priceView and items 2 and 3 in the bottom row. The bottom container is cleared first, so
        // a shorter list leaves no stale items.
        if(priceView != null && data.CurrentUnitLevelData != null) {

            List<Resource> cost = data.CurrentUnitLevelData.cost;
            
            priceViewBottom.container.ClearViewList();

            if(cost.Count > 2) {                
                priceView.SetData(cost.GetRange(0, 2));
                priceViewBottom.SetData(cost.GetRange(2, cost.Count - 2));
            }
            else {
                priceView.SetData(cost);
            }
        }

        // Runs in this order; the hire and training steps may each overwrite the price views and
        // bigAvatar set earlier.
        FillUnitCharacteristics(data.CurrentUnitLevelData);
        FillDataForHire();
        FillDataForTraining();
    }

    private void FillDataForHire() {
        if(hireButton == null)
            return;

        bool isAvaliable = AManager<UnitManager>.Instance.CanHireUnit(data);
        
        UnitLevelData levelData = data.CurrentUnitLevelData;
        Resource medalCost = levelData.cost[0];

        bigAvatar.sprite = isAvaliable ? 
            AManager<AngoriaAssetsStore>.Instance.GetHireUnitBigAvatar(data.Type.iconSpriteName, true) :
            AManager<AngoriaAssetsStore>.Instance.GetHireUnitBigAvatar(data.Type.iconSpriteName, false);
        medalCountText.text = medalCost.count.ToString();

        // Removing before adding leaves one click listener across repeated SetData calls.
        hireButton.onClick.RemoveListener(OnHireUnit);
        hireButton.onClick.AddListener(OnHireUnit);

        if(priceView != null && data.CurrentUnitLevelData != null) {

            List<Resource> cost = data.CurrentUnitLevelData.cost;

            priceViewBottom.container.ClearViewList();

            // Each entry pairs the player's owned amount with the price; a price of 50 gold with
            // 30 owned becomes new Resource(gold, 30, 50).
            List<Resource> costNormalized = new List<Resource>();
            foreach(var price in cost) {
                Resource resInPersistance = AManager<ResourceManager>.Instance.GetRes(price.type);
                costNormalized.Add(new Resource(price.type, resInPersistance.count, price.count));
            }


            if(costNormalized.Count > 2) {
                priceView.SetData(costNormalized.GetRange(0, 2));
                priceViewBottom.SetData(costNormalized.GetRange(2, costNormalized.Count - 2));
            }
            else {
                priceView.SetData(costNormalized);
            }
        }
    }

    private void OnHireUnit() {
        Resource cost = data.CurrentUnitLevelData.cost[0];


        // Only the first cost entry is checked up front. If it is short, the missing-contracts
        // dialog offers a jump to the district point for that contract type.
        if(!AManager<ResourceManager>.Instance.HasRes(cost, false)) {
            AManager<UIManager>.Instance.ShowMissingContracts(cost,
                delegate {
                    AManager<StoryLineController>.Instance.pointCameraTo = 
                        AManager<StoryLineController>.Instance.GetPointIDByContract(cost.type);

                    AManager<GameControl>.Instance.LoadMetisDistrict();
                });
            return;
        }

        List<Resource> resCost = data.CurrentUnitLevelData.cost;

        // PayRes is given the whole list. If it returns false, the video offer is tried with Hire
        // as its completion, so the hire then happens only through that callback.
        bool hasRes = AManager<ResourceManager>.Instance.PayRes(resCost);

        if(!hasRes) {
            AManager<UIManager>.Instance.TryShowVideoResource(resCost, Hire);
            return;
        }

        Hire();
    }

    private void Hire() {
        // Hires first, then logs the analytics event, shows the done dialog and raises the
        // callback that lets PublicHouseController remove the entry.
        AManager<UnitManager>.Instance.HireUnit(data);

        AManager<AnalyticsManager>.Instance.LogHireEvent(data.id, data.Rank);
        AManager<UIManager>.Instance.ShowHiringDone(data);
        OnHireUnitCallback(data);
    }

    private void FillDataForTraining() {
        if(this.nextLevelFullText == null)
            return;

        // Uses the next level's cost with the same two-row split, replacing the prices shown by
        // the hire step.
        if(priceView != null && data.NextUnitLevelData != null) {

            List<Resource> cost = data.NextUnitLevelData.cost;

            priceViewBottom.container.ClearViewList();

            if(cost.Count > 2) {
                priceView.SetData(cost.GetRange(0, 2));
                priceViewBottom.SetData(cost.GetRange(2, cost.Count - 2));
            }
            else {
                priceView.SetData(cost);
            }
        }

        // Without next-level data the label shows level + 1, e.g. level 7 shows 8.
        if(data.NextUnitLevelData != null) {
            nextLevelFullText.text = LevelString(data.NextUnitLevelData.level);
        } else {
            nextLevelFullText.text = LevelString(data.level + 1); 
        }


        // Waits for end of frame, then writes every current and next text without null checks, so
        // training prefabs must assign them all and CurrentUnitLevelData must exist.
        StartCoroutine(
            FillUnitCharacteristics(
                data.CurrentUnitLevelData, 
                data.NextUnitLevelData));

        bigAvatar.sprite = AManager<AngoriaAssetsStore>.Instance.GetHireUnitBigAvatar(data.Type.iconSpriteName, true);
        
        // Training time and prices below exist only when there is a next level.
        if(data.NextUnitLevelData == null) 
            return;
        
        timeForTrainingText.text = Utils.TimeToStringClamp(
            data.NextUnitLevelData.durationInSec);

        // Takes the first instant cost; an amount of zero hides the instant-training block, the
        // grandparent of its text.
        int moneyForInstanceBuild = 
            data.NextUnitLevelData.instantCost.First().count;

        if(moneyForInstanceBuild > 0) {
            countForInstantTrainingText.text = moneyForInstanceBuild.ToString();
        }

        countForInstantTrainingText.transform.parent.parent.gameObject.SetActive(moneyForInstanceBuild > 0);          

        countForAccelerationTrainingText.text =
            AManager<ActivityManager>.Instance.GetGemsForAcceleration(data).count.ToString();

        StopCoroutine(CalculateAccelerationTraining());
        // Re-reads the acceleration price every second while the object stays active.
        StartCoroutine(CalculateAccelerationTraining());
    }

    private IEnumerator CalculateAccelerationTraining() {
        yield return new WaitForSeconds(1);
        while(true) {
            countForAccelerationTrainingText.text =
                AManager<ActivityManager>.Instance.GetGemsForAcceleration(data).count.ToString();

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Writes only the current stats and skips unassigned texts. Armor and health keep up to two
    /// decimals, so 12.5 stays 12.5 and 12.0 shows as 12.
    /// </summary>
    private void FillUnitCharacteristics(UnitLevelData currentUnitLevelData) {
        if(currentUnitLevelData == null)
            return;

        if(currentAttackText != null) {
            currentAttackText.text = string.Format("{0} - {1}", 
                data.CurrentUnitLevelData.minDamage, 
                data.CurrentUnitLevelData.maxDamage);
        }

        if(currentDefenseText != null) {
            currentDefenseText.text = string.Format("{0:0.##}", 
                currentUnitLevelData.armor);
        }

        if(currentHealthText != null) {
            currentHealthText.text = string.Format("{0:0.##}", 
                currentUnitLevelData.health);
        }
        
    }

    private IEnumerator FillUnitCharacteristics(UnitLevelData currentUnitLevelData, UnitLevelData nextUnitLevelData) {
        yield return new WaitForEndOfFrame();

        currentAttackText.text = string.Format("{0} - {1}", 
            currentUnitLevelData.minDamage, 
            currentUnitLevelData.maxDamage);

        string nextAttack = nextUnitLevelData == null? string.Empty :
            string.Format("{0} - {1}", nextUnitLevelData.minDamage, nextUnitLevelData.maxDamage);
        ToggleNextCharacteristics(nextAttackText,
            nextUnitLevelData != null,
            nextAttack);

        this.currentDefenseText.text = string.Format("{0:0.##}", 
            currentUnitLevelData.armor);

        string nextDefense = nextUnitLevelData == null? string.Empty :
            string.Format("{0:0.##}", nextUnitLevelData.armor);
        ToggleNextCharacteristics(nextDefenseText, 
            nextUnitLevelData != null, 
            nextDefense);


        currentHealthText.text = string.Format("{0:0.##}", 
            currentUnitLevelData.health);

        string nextHealth = nextUnitLevelData == null? string.Empty :
            string.Format("{0:0.##}", nextUnitLevelData.health);
        ToggleNextCharacteristics(nextHealthText,
            nextUnitLevelData != null, 
            nextHealth);
    }

    /// <summary>
    /// Shows or hides both the next-value text and the ArrowContainer under its parent together.
    /// </summary>
    private void ToggleNextCharacteristics(Text textField, bool hasNextLevel, string text = "") {
        var parent = textField.transform.parent;
        parent.FindChild("ArrowContainer").gameObject.SetActive(hasNextLevel);
        textField.gameObject.SetActive(hasNextLevel);
        textField.text = text;
    }

    private string LevelString(int level) {
        return level.ToString();
    }
}
