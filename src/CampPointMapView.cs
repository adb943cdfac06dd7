/*
 * Draws a camp on the district map, picking its sprite from the camp's contract and greying it out
 * while locked; the contract bubble opens the camp panel through the inherited click handling.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CampPointMapView : DistrictPointMapView {

    public SpriteRenderer pointSpriteRenderer;
    public Sprite[] campSprites;
    public Bubble bubble;

    public override void Refresh()
    {
        RefreshPointView();
    }

    protected override void RefreshPointView()
    {
        // The bubble is re-initialized on every refresh, which replaces its click listener rather
        // than adding another.
        bubble.Init(GetContractSprite(), OnClick);
        DistrictPoint point = StoryLineController.Instance.GetPointByID(UID);
        pointSpriteRenderer.sprite = GetSpriteForCampType();
        // Relies on the enum order: any state ranked below UNLOCKED counts as locked, so the
        // bubble is hidden and the sprite is tinted gray.
        if (point.State < DistrictPointState.UNLOCKED)
        {
            bubble.gameObject.SetActive(false);
            pointSpriteRenderer.color = Color.gray;
            return;
        }

        pointSpriteRenderer.color = Color.white;
        bubble.gameObject.SetActive(true);
    }

    protected override void OnClickInProgress(DistrictPoint point)
    {
        StoryLineController.Instance.ShowCampPanel(UID);
    }

    private Sprite GetSpriteForCampType()
    {
        CampInfo cInfo = StoryLineController.Instance.GetCampInfoByID(UID);
        // Same mapping as the camp panel: campSprites needs warrior, wizard, archer, bombardier
        // and assassin in that order, with the first sprite as fallback.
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

    private Sprite GetContractSprite()
    {
        CampInfo cInfo = StoryLineController.Instance.GetCampInfoByID(UID);
        return AngoriaAssetsStore.Instance.GetResSpriteByType(cInfo.contract);
    }

    public static GameObject GetPointPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/DistrictCampPoint");
    }
}
