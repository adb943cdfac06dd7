/*
 * Map view of a quest point: the sprite follows the point's state, and a star badge shows how many
 * of its quests are done.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestPointMapView : DistrictPointMapView
{
    public SpriteRenderer pointSpriteRenderer;

    /// <summary>
    /// RefreshStars uses indices 0 to 2 for one to three done quests.
    /// </summary>
    public Sprite[] progressImages = new Sprite[2];
    public SpriteRenderer stars;

    /// <summary>
    /// Indexed by the integer value of the point's State.
    /// </summary>
    public Sprite[] pointStates = new Sprite[4];
   

    /// <summary>
    /// Stars come first, then the state sprite, both read from the current point copy.
    /// </summary>
    public override void Refresh()
    {
        RefreshStars();

        RefreshPointView();
    }

    protected override void RefreshPointView()
    {
        DistrictPoint point = AManager<StoryLineController>.Instance.GetPointByID(UID);

        pointSpriteRenderer.sprite = pointStates[(int)point.State];
    }

    protected override void OnClickInProgress(DistrictPoint point)
    {
        AManager<StoryLineController>.Instance.ShowDistrictPointInfo(UID);
    }

    /// <summary>
    /// Clicks on a completed quest point do nothing.
    /// </summary>
    protected override void OnClickComplete(DistrictPoint point)
    {

    }

    private void RefreshStars()
    {
        DistrictPoint p = AManager<StoryLineController>.Instance.GetPointByID(UID);

        // Counts done quests and skips ids that QuestManager does not return. Zero hides the
        // stars, and more than three leaves them as they are.
        int completed = 0;
        
        foreach (var qID in p.quests)
        {
            AQuest q = AManager<QuestManager>.Instance.GetQuestByID(qID);

            if (q != null && q.Done())
                completed += 1;
        }

        switch (completed)
        {
            case 0: stars.gameObject.SetActive(false); break;

            case 1: stars.gameObject.SetActive(true);
                    stars.sprite = progressImages[0];  break;

            case 2: stars.gameObject.SetActive(true);
                    stars.sprite = progressImages[1];  break;

            case 3: stars.gameObject.SetActive(true);
                    stars.sprite = progressImages[2];  break;

            default: break;
        }
    }

    public static GameObject GetPointPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/DistrictQuestPoint");
    }
}
