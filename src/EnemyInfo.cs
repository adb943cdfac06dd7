/*
 * Fills an opponent card from an AnyUser. The user's rating picks the league whose icon and
 * placeholder sprites are shown, the same rating is shown as a medal count, and the nick fills the
 * name text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInfo : MonoBehaviour {
    public Image leagueIconImage;
    public Image leagueBackgroundImage;
    public Text userName;
    public ResourceView medalsView;

    public void SetData(AnyUser user) {
        var assetsStore = AManager<AngoriaAssetsStore>.Instance;
        var leagueData = AManager<LeagueManager>.Instance.FindLeague(user.mainData.rating);

        leagueIconImage.sprite = assetsStore.GetLeagueIconSprite(leagueData);
        leagueBackgroundImage.sprite = assetsStore.GetLeaguePlaceholderSprite(leagueData);

        medalsView.SetData(new Resource(ResourceType.MEDAL, user.mainData.rating));

        userName.text = user.mainData.nick;
    }

    void Update() {
    }

    void OnLeagueChanged(LeagueEntryData league) {
    
    }
}
