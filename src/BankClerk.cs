using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// The bank: entries and sales from the BankEntryData and SalesEntryData configs, and store
/// purchases. A completed purchase is validated by the server before its goods are added.
/// </summary>
public class BankClerk : AManager<BankClerk> {
	private const string STORE_NAME = "GooglePlay";

	private List<BankEntryData> bankEntries;
	private List<SalesEntryData> sales;

	/// <summary>
	/// The sales on now.
	/// </summary>
	public List<SalesEntryData> Sales {
		get { return sales.Where(CheckAvaliableSales).ToList(); }
	}

	protected override void Init() {
		DDOnLoad.Add(gameObject);
		bankEntries = LoadConfig<BankEntryData>(Constants.FileNames.BANK_ENTRY_DATA_FILENAME);
		sales = LoadConfig<SalesEntryData>(Constants.FileNames.SALES_DATA_FILENAME);
		Store.onPurchaseComplete += OnPurchaseComplete;
		Store.onPurchaseFailed += OnPurchaseFailed;
		base.Init();
	}

	void OnDestroy() {
		Store.onPurchaseComplete -= OnPurchaseComplete;
		Store.onPurchaseFailed -= OnPurchaseFailed;
	}

	private List<T> LoadConfig<T>(string fileName) {
		return new XMLLoader<T>().LoadFromString(AManager<PersistenceManager>.Instance.LoadConfigFile(fileName));
	}

	public bool AvailableType(ResourceType type) {
		return bankEntries.Any(entry => entry.OldGood.type == type);
	}

	public List<BankEntryData> GetAvailableBankEntriesOfType(ResourceType type) {
		return bankEntries.Where(entry => entry.OldGood.type == type).ToList();
	}

	/// <summary>
	/// The MODIFICATOR sale on now for this type, or null.
	/// </summary>
	public SalesEntryData GetModificator(ResourceType type) {
		return sales.FirstOrDefault(sale => sale.type == SalesType.MODIFICATOR && sale.modificationType == type && CheckAvaliableSales(sale));
	}

	/// <summary>
	/// A sale is on until its endTime; a bundle ends too once bought.
	/// </summary>
	public bool CheckAvaliableSales(SalesEntryData sale) {
		if (System.DateTime.Now >= sale.endTime) {
			return false;
		}
		return sale.type != SalesType.BUNDLE || !BoughtSales.Contains(sale.bankEntryData.id);
	}

	/// <summary>
	/// Prices come localized in the config (costString); the store gives no price lookup.
	/// </summary>
	public SalesEntryData CalculateRealPrice(SalesEntryData sale) {
		return sale;
	}

	public void TryToPurchase(string productId) {
		Store.InitiatePurchase(productId);
	}

	private void OnPurchaseFailed(string productId) {
		Utils.Log("Purchase failed: " + productId);
	}

	/// <summary>
	/// The id stays in PersistenceManager.PurchasedId until the goods are delivered.
	/// </summary>
	private void OnPurchaseComplete(PurchaseEvent e) {
		AManager<PersistenceManager>.Instance.PurchasedId = e.PurchasedItem.Id;
		JSONNode receipt = JSON.Parse(e.Receipt);
		AManager<ServerManager>.Instance.ValidateReceipt(STORE_NAME, receipt["json"], receipt["signature"], (response, error) => {
			if (error != null) {
				Debug.LogError("Purchase " + e.PurchasedItem.Id + " was not validated: " + error);
				return;
			}
			Deliver(e.PurchasedItem.Id);
			AManager<AnalyticsManager>.Instance.ValidateReceipt(e);
		});
	}

	private void Deliver(string productId) {
		BankEntryData entry = bankEntries.Concat(sales.Select(sale => sale.bankEntryData)).FirstOrDefault(bankEntry => bankEntry != null && bankEntry.id == productId);
		if (entry == null) {
			Debug.LogError("Unknown product: " + productId);
			return;
		}
		List<Resource> goods = entry.Goods;
		AManager<ResourceManager>.Instance.AddRes(goods);
		AManager<PersistenceManager>.Instance.PurchasedId = string.Empty;
		if (sales.Any(sale => sale.type == SalesType.BUNDLE && sale.bankEntryData.id == productId)) {
			PlayerPrefs.SetString(Constants.Prefs.BOUGHT_SALES_KEY, string.Join(",", BoughtSales.Concat(new[] { productId }).ToArray()));
		}
		AManager<GameControl>.Instance.ForceUpdateUserProfile();
		AManager<UIManager>.Instance.ShowBankReward(goods);
	}

	private List<string> BoughtSales {
		get { return PlayerPrefs.GetString(Constants.Prefs.BOUGHT_SALES_KEY, string.Empty).Split(',').ToList(); }
	}
}
