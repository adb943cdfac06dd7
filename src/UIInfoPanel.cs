/*
 * Keeps the top info bar in step with game state. Gold, diamond, food and medal views refresh from
 * the resource manager on each change event. The food timer and its full-food panel swap according
 * to whether food is at maximum, league images follow league changes, and the user name is polled
 * until it is filled. Start draws the initial state and subscribes; OnDestroy unsubscribes.
 */
using System.Collections;
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;

public class UIInfoPanel : MonoBehaviour
{
	public Image leagueIconImage;
	public Image leagueBackgroundImage;
	public ResourceView goldView;
	public ResourceView diamondView;
	public ResourceView foodView;
	public ResourceView medalView;
	public Transform timePanel;
	public Transform maxTimePanel;
	public Text userName;

    void Start()
	{
		UpdateRes(ResourceType.COIN);
		UpdateRes(ResourceType.DIAMOND);
		UpdateRes(ResourceType.FOOD);
        UpdateRes(ResourceType.MEDAL);
		
		ToggleTimePanel();
		AManager<ResourceManager>.Instance.onResChange += OnResChange;
		AManager<LeagueManager>.Instance.OnNewLeagueDelegate += OnLeagueChanged;
        StartCoroutine(UpdateUserData());
		OnLeagueChanged(AManager<LeagueManager>.Instance.CurrentLeague);
	}

	protected void OnDestroy()
	{
		// Unsubscribes only from managers that still exist at teardown.
		if (AManager<ResourceManager>.Exist)
		{
			AManager<ResourceManager>.Instance.onResChange -= OnResChange;
		}
		if (AManager<LeagueManager>.Exist)
		{
			AManager<LeagueManager>.Instance.OnNewLeagueDelegate -= OnLeagueChanged;
		}
	}

	private void OnResChange(Resource res)
	{
		UpdateRes(res.type);
	}

    private void UpdateRes(ResourceType type)
	{
		// Types other than these four are ignored, and an unassigned view is skipped.
		switch (type)
		{
			case ResourceType.COIN:
                if (goldView != null)
				{
			        goldView.SetData(AManager<ResourceManager>.Instance.GetRes(ResourceType.COIN));
				}
				break;
			case ResourceType.DIAMOND:
				if (diamondView != null)
				{
					diamondView.SetData(AManager<ResourceManager>.Instance.GetRes(ResourceType.DIAMOND));
				}
				break;
			case ResourceType.FOOD:
				if (foodView != null)
				{
                    foodView.SetData(AManager<ResourceManager>.Instance.GetRes(ResourceType.FOOD));
				}
				break;
			case ResourceType.MEDAL:
				if (medalView != null)
				{
					medalView.SetData(AManager<ResourceManager>.Instance.GetRes(ResourceType.MEDAL));
				}
				break;
		}

		// Food changes also decide whether the refill timer or the full marker is visible.
		if (type == ResourceType.FOOD)
		{
			ToggleTimePanel();
		}
	}

    private IEnumerator UpdateUserData()
    {
        while(true)
        {
            userName.text = AManager<GameControl>.Instance.UserData.userName;
            // Polls each frame until the name is non-empty, then stops.
            if (userName.text.Length > 0) yield break;
            yield return null;
        }
    }
	
	private void OnLeagueChanged(LeagueEntryData league)
	{
		leagueIconImage.sprite = AManager<AngoriaAssetsStore>.Instance.GetLeagueIconSprite(league);
		leagueBackgroundImage.sprite = AManager<AngoriaAssetsStore>.Instance.GetLeaguePlaceholderSprite(league);
	}

	private void ToggleTimePanel()
	{
		bool isMax = AManager<ResourceManager>.Instance.FoodIsMax;
		timePanel.gameObject.SetActive(!isMax);
		maxTimePanel.gameObject.SetActive(isMax);
	}
}
