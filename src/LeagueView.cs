using UnityEngine.UI;

namespace Assets.Scripts.UI.General
{
    /// <summary>
    /// A league with its icons, name and rewards: the join rewards, or the daily ones when
    /// showEverydayRewards is set.
    /// </summary>
    public class LeagueView : UIView<LeagueEntryData>
    {
        public Image leagueIconImage;
        public Image leagueBackgroundImage;
        public Text nameText;
        public PriceView rewardsView;
        public bool showEverydayRewards;

        public override void SetData(LeagueEntryData data)
        {
            var assetsStore = AManager<AngoriaAssetsStore>.Instance;

            leagueIconImage.sprite = assetsStore.GetLeagueIconSprite(data);
            leagueBackgroundImage.sprite = assetsStore.GetLeaguePlaceholderSprite(data);
            nameText.text = AManager<LocaleManager>.Instance.Text(data.name);
            rewardsView.SetData(showEverydayRewards ? data.everydayRewards : data.joinRewards);
        }
    }
}
