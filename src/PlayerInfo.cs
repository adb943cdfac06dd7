/*
 * Shows the player's name, medal count and league images, filling them once in Start and redrawing
 * the league images whenever the league manager raises its new-league event.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour {
	public Image leagueIconImage;
	public Image leagueBackgroundImage;
	public Text userName;
	public ResourceView medalsView;

	void Start () {
		OnLeagueChanged(LeagueManager.Instance.CurrentLeague);
		medalsView.SetData(ResourceManager.Instance.GetRes(ResourceType.MEDAL));
		userName.text = GameControl.Instance.UserData.userName;
	}

	void OnEnable () {
		LeagueManager.Instance.OnNewLeagueDelegate += OnLeagueChanged;
	}
	
	void OnDisable () {
		// Exist is checked so unsubscribing never reaches for a manager that no longer exists.
		if (LeagueManager.Exist)
			LeagueManager.Instance.OnNewLeagueDelegate -= OnLeagueChanged;
	}

	void Update () {
	}

	void OnLeagueChanged(LeagueEntryData league) {
		leagueIconImage.sprite = AngoriaAssetsStore.Instance.GetLeagueIconSprite(league);
		leagueBackgroundImage.sprite = AngoriaAssetsStore.Instance.GetLeaguePlaceholderSprite(league);
	}
}
