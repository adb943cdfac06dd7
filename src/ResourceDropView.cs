using UnityEngine;
using UnityEngine.UI;

public class ResourceDropView : UIView<Resource> {
	public Resource resourceInfo;
	public Image icon;
	public Text countText;

	private Button button = null;
	private Button Button {
		get {
			if (button == null) {
				button = icon.GetComponent<Button>();
			}
			return button;
		}
	}

	public override void SetData (Resource data) {
		resourceInfo = data;
		bool isOtherResources = ResourceManager.Instance.IsOtherResource(data.type);
		icon.sprite = AngoriaAssetsStore.Instance.GetPossibleDropResourceSprite(data.type);
		// Other resources open the general resources info. The rest show a tooltip at screen
		// centre. Listeners are cleared so a reused view binds only the current resource.
		Button.onClick.RemoveAllListeners();
		Button.onClick.AddListener(delegate {
			if (isOtherResources) {
				UIManager.Instance.ShowResourcesInfo();
			} else {
				UIManager.Instance.ShowTooltip(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), data.type, false);
			}
		});

		// The count text is optional. It shows the range, for example "5 - 10".
		if (countText != null)
			countText.text = string.Format("{0} - {1}", data.count, data.maxCount);
	}
}
