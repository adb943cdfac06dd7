/*
 * Map view of a production point whose first quest is a TimeQuest. Start sets the bubble and
 * progress sprites from that quest's first reward. RefreshPointView chooses which parts show from
 * the point state and the timer. A click collects the reward and restarts the quest when it is
 * ready, and otherwise offers to speed it up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductionPointMapView : DistrictPointMapView
{
    public SpriteRenderer pointSpriteRenderer;

    /// <summary>
    /// Indexed by reward type: 0 for GATHER and any other type, 1 for BRIDGE and 2 for TRAP, so at
    /// least three sprites are needed.
    /// </summary>
    public Sprite[] productionSprites;
    public Bubble bubble;

    public ProductionPointProgressBar progressBar;
    public Image progressImage;




    /// <summary>
    /// Clicks in progress and when complete both go to ProductionPointOnClick, which checks the
    /// timer itself.
    /// </summary>
    protected override void OnClickInProgress(DistrictPoint point)
    {
        ProductionPointOnClick();
    }

    protected override void OnClickComplete(DistrictPoint point)
    {
        ProductionPointOnClick();

    }

    protected override void RefreshPointView()
    {
        RefresProductionPoint();
    }

    void Start()
    {
        DistrictPoint p = AManager<StoryLineController>.Instance.GetPointByID(UID);
        TimeQuest quest = AManager<QuestManager>.Instance.GetQuestOfTypeByID(QuestType.TIME_QUEST, p.quests[0]) as TimeQuest;

        Sprite s = GetResSprite(quest);

        // The bubble shows the reward sprite and calls the inherited OnClick.
        bubble.Init(s, OnClick);
        progressImage.sprite = s;

        progressBar.Init(p.quests[0], false);
    }

    private Sprite GetSpriteForProductionType(TimeQuest tQuest)
    {
        Resource res = tQuest.GetReward()[0];

        switch (res.type)
        {
            case ResourceType.GATHER:
                return productionSprites[0];
                    
            case ResourceType.BRIDGE:

                return productionSprites[1];
                
            case ResourceType.TRAP:

                return productionSprites[2];
                
            default:
                return productionSprites[0];                
        }
    }

    /// <summary>
    /// Unlike GetSpriteForProductionType, this takes the reward's icon from the asset store rather
    /// than the map sprite array.
    /// </summary>
    private Sprite GetResSprite(TimeQuest tQuest)
    {
        Resource res = tQuest.GetReward()[0];

        return AManager<AngoriaAssetsStore>.Instance.GetResSpriteByType(res.type);
    }

    private void ProductionPointOnClick()
    {
        DistrictPoint p = AManager<StoryLineController>.Instance.GetPointByID(UID);

        TimeQuest tq = AManager<QuestManager>.Instance.GetQuestOfTypeByID(QuestType.TIME_QUEST, p.quests[0]) as TimeQuest;

        // Ready once elapsed time reaches the required time. The quest is then completed, queued
        // and rewarded, a "+N" indicator is shown, and it is started again while repetitions
        // remain. Until then the click opens acceleration.
        if (tq.requirements.requirementsInfo.elapsedTime >= tq.requirements.requirementsInfo.requiredTime)
        {
            tq.Complete();

            AManager<QuestManager>.Instance.CompleteQuestQueueList.Add(tq);

            AManager<QuestManager>.Instance.RewardRoutine();

            var go = Instantiate(ResourceIndication.GetPrefab(), transform.position, Quaternion.identity) as GameObject;


            ResourceIndication indicator = go.GetComponentInChildren<ResourceIndication>();

            // Each Init call replaces the sprite and text, so the indicator ends up showing the
            // last reward.
            foreach (Resource r in tq.reward.GetReward())
                indicator.Init(r);

            go.transform.SetParent(transform);

            (go.transform as RectTransform).SetAsLastSibling();

            // Matches DistrictPoint, which treats times at 0 as COMPLETED, so a restart happens
            // only while repetitions remain.
            if (tq.requirements.requirementsInfo.times > 0)
            {
                AManager<QuestManager>.Instance.StartQuest(tq);
            }
        }

        else
        {
            AccelarateProductionPoint(p);
        }
    }

    /// <summary>
    /// Completed points are ignored; otherwise UIManager shows the offer, and its callback has
    /// QuestManager speed up the time quest.
    /// </summary>
    public void AccelarateProductionPoint(DistrictPoint point)
    {
        if (point.state == DistrictPointState.COMPLETED)
            return;


        TimeQuest tq = AManager<QuestManager>.Instance.GetQuestOfTypeByID(QuestType.TIME_QUEST, point.quests[0]) as TimeQuest;

        AManager<UIManager>.Instance.AccelerateStoryLineProductPoint(tq, delegate { AManager<QuestManager>.Instance.SpeedUpTimeQuest(tq.uid); });

    }

    private void RefresProductionPoint()
    {
        DistrictPoint p = AManager<StoryLineController>.Instance.GetPointByID(UID);

        if (p.quests[0] == QuestID.NONE) return;

        TimeQuest tq = AManager<QuestManager>.Instance.GetQuestOfTypeByID(QuestType.TIME_QUEST, p.quests[0]) as TimeQuest;

        pointSpriteRenderer.sprite = GetSpriteForProductionType(tq);

        // Shown when the point is NEW or later in enum order, or its timer runs, unless it is
        // COMPLETED; every other case hides the point, the bubble and the bar.
        if (p.State >= DistrictPointState.NEW || tq.inProgress)
        {
            if (p.State != DistrictPointState.COMPLETED)
            {
                this.gameObject.SetActive(true);
                pointSpriteRenderer.color = Color.white;

                // The collect bubble replaces the progress bar once elapsed time reaches the
                // required time.
                if (tq.requirements.requirementsInfo.elapsedTime >= tq.requirements.requirementsInfo.requiredTime) // completed
                {
                    bubble.gameObject.SetActive(true);
                    progressBar.gameObject.SetActive(false);
                }

                else
                {
                    progressBar.gameObject.SetActive(true);
                    bubble.gameObject.SetActive(false);
                }
            }
            else
            {
                this.gameObject.SetActive(false);

                bubble.gameObject.SetActive(false);

                progressBar.gameObject.SetActive(false);
            }
        }

        else
        {
            this.gameObject.SetActive(false);

            bubble.gameObject.SetActive(false);

            progressBar.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Loads the prefab from Resources on every call.
    /// </summary>
    public static GameObject GetPointPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/DistrictProductionPoint");
    }

}
