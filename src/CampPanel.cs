/*
 * Shows the details panel for one camp and lets the player attack it or buy back its daily
 * attacks. Init must run before Start, because Start reads the CampInfo that Init loads from
 * StoryLineController. When no attacks are left, both the attack button and the refresh button
 * lead into the diamond payment flow, which swaps in the refreshed CampInfo and redraws the
 * counter and refresh panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CampPanel : MonoBehaviour {

    public Text effortCount;
    public Transform possibleRewardContainer;
    public Button attackBtn;

    public GameObject refeshEffortsPanel;
    public Text numEffortsWillBelabel;
    public Text timerEffortsWillBeReady;
    public Button refreshEffortsBtn;
    public Text descriptionLabel;
    public Image campTypeImage;

    public Transform buttonCostContainer;

    public GameObject possibleRewardPrefab;
    public Sprite[] campSprites;

    /// <summary>
    /// Set by Init and replaced after a paid refresh; the other methods read it.
    /// </summary>
    CampInfo cInfo;

    public void Init (DistrictPointID campPointID)
    {
        cInfo = StoryLineController.Instance.GetCampInfoByID(campPointID);
        descriptionLabel.text = LocaleManager.Instance.StoryText(StoryTxt.STR_STORY_CAMP_DESCRIPTION);
        campTypeImage.sprite = GetSpriteForCampType();
    }

    void Start()
    {
        CreatePossibleRewardViewList();
        SetNumEffortsLabel(cInfo.attacksPerDay.count, cInfo.attacksPerDay.maxCount);
        attackBtn.onClick.AddListener(OnAttackBTNClick);
        UpdateRefreshEffortsPanel();

        foreach (Resource res in cInfo.cost)
        {
            AddNeedResourceToButton(res);
        }
    }

    void Destroy()
    {
        refreshEffortsBtn.onClick.RemoveAllListeners();
        attackBtn.onClick.RemoveAllListeners();
        StopAllCoroutines();
    }

    public static GameObject GetPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/District/CampPanel");
    }

    private void OnResfreshEffortsClick ()
    {
        Resource cost = GetCurrentRefreshCost();
        bool haveRes = ResourceManager.Instance.HasRes(cost);
        if (!haveRes)
        {
            UIManager.Instance.ShowLackOfDiamonds(cost);
            return;
        }
        UIManager.Instance.ShowSpendingResources(GetCurrentRefreshCost(),
        () => 
        {
            if (ResourceManager.Instance.PayRes(cost))
            {
                // The controller returns the refreshed info, which replaces the cached one before
                // the counter is reset to the maximum and the panel is redrawn.
                cInfo = StoryLineController.Instance.OnRefreshEfforts(cInfo.pointID);
                cInfo.attacksPerDay.count = cInfo.attacksPerDay.maxCount;
                SetNumEffortsLabel(cInfo.attacksPerDay.count, cInfo.attacksPerDay.maxCount);
                // Listeners are cleared before the attack handler is added again, so it is
                // registered once.
                attackBtn.onClick.RemoveAllListeners();
                attackBtn.onClick.AddListener((OnAttackBTNClick));
                UpdateRefreshEffortsPanel();
            }
        });
    }

    private void OnAttackBTNClick()
    {
        // With no attacks left, a click goes into the paid refresh flow instead of a battle.
        if (cInfo.attacksPerDay.count == 0)
        {
            OnResfreshEffortsClick();
            return;
        }
        // The active camp is stored before the PvP panel opens, and only the first cost entry is
        // passed as the battle price.
        PersistenceManager.Instance.ActiveCamp = cInfo.pointID;
        string unitIDofType = StoryLineController.Instance.GetUnitIDByContract(cInfo.contract);
        UIManager.Instance.OpenPvpPanel(unitIDofType, cInfo.possibleRewards, cInfo.cost[0]);
    }

    private Resource GetCurrentRefreshCost()
    {
        // Indexes refreshCost by today's refresh count and clamps out-of-range counts to the last
        // price: with [10, 20, 50], count 1 costs 20, and counts 3 or -1 cost 50. The list needs
        // at least one entry.
        int arrayLength = cInfo.refreshCost.Count;
        int _refreshCountToday = cInfo.refreshCountToday;
        //если дневной лимит кончился то платим всегда последнюю цену
        if (_refreshCountToday >= arrayLength || _refreshCountToday < 0)
        {
            return new Resource(ResourceType.DIAMOND, cInfo.refreshCost[arrayLength - 1]);
        }
        return new Resource(ResourceType.DIAMOND, cInfo.refreshCost[_refreshCountToday]);
    }

    private Sprite GetSpriteForCampType()
    {
        // campSprites must be ordered warrior, wizard, archer, bombardier, assassin; any other
        // contract falls back to the first sprite.
        switch (cInfo.contract)
        {
            case ResourceType.CONTRACT_WARRIOR:
                return campSprites[0];
            case ResourceType.CONTRACT_WIZARD:
                return campSprites[1];
            case ResourceType.CONTRACT_ARCHER:
                return campSprites[2];
            case ResourceType.CONTRACT_BOMBARDIER:
                return campSprites[3];
            case ResourceType.CONTRACT_ASSASIN:
                return campSprites[4];
        }
        return campSprites[0];
    }


    #region EfforsView

    void UpdateRefreshEffortsPanel()
    {
        // The panel appears only when attacks are used up. It shows the next price and the amount
        // a refresh restores, such as +5 when the maximum is 5, and starts the countdown.
        if (cInfo.attacksPerDay.count == 0)
        {
            refeshEffortsPanel.gameObject.SetActive(true);
            refreshEffortsBtn.GetComponentInChildren<Text>().text = GetCurrentRefreshCost().count.ToString();
            refreshEffortsBtn.onClick.AddListener(OnResfreshEffortsClick);
            numEffortsWillBelabel.text = "+"+cInfo.attacksPerDay.maxCount;
            StartCoroutine("TimerEffortsWillBeReady");
        }
        else
        {
            refeshEffortsPanel.gameObject.SetActive(false);
        }
    }

    void SetNumEffortsLabel(int currentEffort, int maxEffort)
    {
        effortCount.text = String.Format("{0} {1} / {2}", LocaleManager.Instance.StoryText(StoryTxt.STR_STORY_CAMP_TEXT2), currentEffort, maxEffort);
    }

    IEnumerator TimerEffortsWillBeReady()
    {
        TimeSpan span = TimeUntilMidnight();
        // Redraws the time left until local midnight once a second while the timer text is enabled
        // or time remains.
        while (timerEffortsWillBeReady.enabled || span.TotalSeconds > 0)
        {
            span = TimeUntilMidnight();
            timerEffortsWillBeReady.text = LocaleManager.Instance.StoryText(StoryTxt.STR_STORY_CAMP_BEFORE_TIMER) + " " + Utils.TimeToStringClamp(TimeUntilMidnight());
            yield return new WaitForSeconds(1);
        }
    }

    TimeSpan TimeUntilMidnight()
    {
        // Measures from local now to the next local midnight: at 22:30 the span is 1:30:00.
        DateTime current = DateTime.Now;
        // get the date and time from the next day:
        DateTime nextDayMidnight = DateTime.Now.AddDays(1).Date;
        // subtract the two dates/times from one an other...
        TimeSpan span = nextDayMidnight.Subtract(current);
        return span;
    }

    #endregion

    private void AddNeedResourceToButton (Resource resource)
    {
        GameObject newPossibleReward = Instantiate(GetResourceWithCountPrefab());
        // Scale is reset to one after parenting, because SetParent keeps the world transform,
        // which can change local scale under a scaled canvas.
        newPossibleReward.transform.SetParent(buttonCostContainer);
        newPossibleReward.GetComponent<RectTransform>().localScale = Vector3.one;
        // The prefab needs children named Image and Text for the icon and the amount.
        newPossibleReward.transform.Find("Image").GetComponentInChildren<Image>().sprite = AngoriaAssetsStore.Instance.GetResSpriteByType(resource.type);
        newPossibleReward.transform.Find("Text").GetComponentInChildren<Text>().text = resource.count.ToString();
    }

    private GameObject GetResourceWithCountPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/UI/ResourceWithCount");
    }

    void CreatePossibleRewardViewList()
    {
        // This is the same list object that cInfo holds, so removing duplicates also changes the
        // camp's possibleRewards.
        List<Resource> resList = cInfo.possibleRewards;

        //handle duplicates
        List<string> allNames = new List<string>();
        // Walks from the end so RemoveAt never shifts an index still to be visited, and keeps the
        // last entry of each Name: [A, B, A] becomes [B, A].
        for (int i = resList.Count - 1; i >= 0; i --)
        {
            string rName = resList[i].Name;
            if (allNames.Contains(rName))
            {
                resList.RemoveAt(i);
                continue;
            }
            allNames.Add(rName);
        }

        possibleRewardContainer.ClearViewList();
        possibleRewardContainer.CreateViewList<ResourceDropView, Resource>(possibleRewardPrefab, resList);
    }
}
