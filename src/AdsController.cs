using UnityEngine.Events;

/// <summary>
/// Rewarded videos through the ad service.
/// </summary>
public class AdsController : AManager<AdsController> {
	public AdsConfig config = new AdsConfig();

	public bool IsRewardedVideoAvaible {
		get { return AdService.IsReady(); }
	}

	protected override void Init() {
		DDOnLoad.Add(gameObject);
		base.Init();
	}

	/// <summary>
	/// onSuccess runs when the video was watched to the end, onFail (may be null) otherwise.
	/// </summary>
	public void ShowRewardedVideo(UnityAction onSuccess, UnityAction onFail) {
		if (!IsRewardedVideoAvaible) {
			if (onFail != null) {
				onFail();
			}
			return;
		}
		AdService.Show(finished => {
			if (finished) {
				onSuccess();
			} else if (onFail != null) {
				onFail();
			}
		});
	}
}
