/*
 * Requests the world rating each time the object is enabled and builds one view per entry,
 * numbered from 1; the no-rating panel stays shown until the list is built or an error arrives.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class RatingEntriesBuilder : UIBuilder
{
    public GameObject noRatingPanel;

    /// <summary>
    /// Blocks a second request while one is pending, and is cleared as soon as any response
    /// arrives.
    /// </summary>
    protected bool requesting = false;

    protected void OnEnable()
    {
        noRatingPanel.SetActive(true);

        if (!requesting) 
        {
            RequestRating();
        }
    }

    protected void OnDisable() 
    {
        container.ClearViewList();
    }

    protected virtual void RequestRating()
    {
        ServerManager.Instance.GetWorldRating(Constants.UI.MAX_RATING_ENTRIES, OnGetRating);
        requesting = true;
    }

    protected void OnGetRating(JSONNode response, string error) 
    {
        requesting = false;
        if (error != null)
        {
            Utils.LogWarning("There's no rating entry");
            // On an error a warning is logged and the panel is hidden, with no list built.
            noRatingPanel.SetActive(false);

            return;
        }
        
        // A response arriving while the object is inactive is dropped, since the coroutine below
        // can't start there.
        if (!this.gameObject.activeSelf) 
        {
            return;
        }

        var data = RatingEntry.CreateList(response["response"].ToString(), Constants.UI.MAX_RATING_ENTRIES);
        StartCoroutine(FillData(data));
    }

    private IEnumerator FillData(List<RatingEntry> response) 
    {
        container.ClearViewList();
        // waiting for the destroy of old views
        yield return null;

        container.CreateViewList<RatingView, RatingEntry>(viewPrefab, response);

        RatingView[] views = container.GetComponentsInChildren<RatingView>();
        // Numbers follow child order, so the first view shows 1.
        for (int i = 0; i < views.Length; i++)
        {
            RatingView ratingView = views[i];
            ratingView.SetNumber(i + 1);
            Utils.Log("Rating: " + i);
        }

        noRatingPanel.SetActive(false);
    }
}
