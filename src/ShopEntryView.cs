/*
 * Renders one shop entry and switches between the buy or open button and a cooldown panel. SetData
 * fills the texts, wires handlers and picks the state from ActivityManager; OnBuyEntry starts a
 * cooldown, and the ActivityManager cooldown-finish event brings the buttons back for this entry's
 * id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopEntryView : UIView<ShopEntryData> {
	public Image sphereIcon;
	public Text countText;
	public Text nameText;
	public Text descriptionText;
	public Text resultText;
	public ResourcePriceButton buyButton;
	public ResourcePriceButton openButton;
	public CooldownProcessPanel processPanel;

	private ShopEntryData data;
	public override ShopEntryData Data {
		get {
			return data;
		}
	}

	public override void SetData(ShopEntryData data) {
		this.data = data;

		// A count of 3 shows x3; 1 or less shows nothing.
		countText.text = data.count > 1 ? "x" + data.count : string.Empty;
		nameText.text = data.Name;
		descriptionText.text = data.Description;

		SetupEventHandlers();

		if (ActivityManager.Instance.IsEntryInCooldown(data)) {
			ShowCooldown();
		}
		else {
			ShowBuyButton();
		}
	}

	private void SetupEventHandlers() {
		// Removing before adding keeps one handler per button across repeated SetData calls; both
		// buttons call OnBuyEntry.
		buyButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		buyButton.gameObject.GetComponent<Button>().onClick.AddListener(OnBuyEntry);
		
		openButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		openButton.gameObject.GetComponent<Button>().onClick.AddListener(OnBuyEntry);
		
		// Same for the ActivityManager event: -= then += leaves one subscription.
		ActivityManager.Instance.onCoolDownActivityFinish -= this.OnCoolDownFinished;
		ActivityManager.Instance.onCoolDownActivityFinish += this.OnCoolDownFinished;
	}

	private void OnCoolDownFinished(ActivityType type, ShopEntryData shopEntryData) {
		if (type != ActivityType.COOLDOWN) {
			return;
		}

		if (shopEntryData.id != data.id) {
			return;
		}
		
		ShowBuyButton();
	}
	
	public void OnBuyEntry() {
		if (!ResourceManager.Instance.UserHasResources(data.price)) {
			return;
		}
		
		// Entries without a positive cooldown do nothing here; this method checks resources but
		// does not pay.
		if (data.cooldownInSeconds <= 0) {
			return;
		}
		
		ActivityManager.Instance.StartCooldown(data.id);
		ShowCooldown();
		// Hides the village badge tagged FreeShopEntry; ShopManager shows it again when the
		// cooldown ends.
		GameObject freeObject = GameObject.FindGameObjectWithTag("FreeShopEntry");

		if (freeObject == null) {
			return;
		}
		freeObject.SetActive(false);
	}

	private void ShowCooldown() {
		buyButton.gameObject.SetActive(false);
		openButton.gameObject.SetActive(false);
		processPanel.gameObject.SetActive(true);
		
		processPanel.SetData(data);
	}

	private void ShowBuyButton() {
		processPanel.gameObject.SetActive(false);
		buyButton.gameObject.SetActive(false);
		openButton.gameObject.SetActive(false);
		// An empty price list uses the open button, otherwise the buy button, whose old price
		// views are cleared first.
		if (data.price.Count <= 0) {
			openButton.gameObject.SetActive(true);
			openButton.SetData(data);
			return;
		}
		buyButton.gameObject.SetActive(true);
		buyButton.transform.ClearViewList();
		buyButton.SetData(data);
	}
}
