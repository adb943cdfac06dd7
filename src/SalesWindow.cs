/*
 * Fills a modal window for one sale. The goods are grouped by kind into sets, each set gets its
 * own prefab, and "add" separators go between sets. The discount banner, description, prices and a
 * countdown are filled in as well. Buying asks the bank to purchase the entry and closes the
 * modal, and the countdown also closes it when the sale ends. The sale used throughout is the one
 * returned by the bank's real-price calculation. It is stored in a field that SetData must fill
 * before the goods are collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SalesWindow : UIBuilder
{
	/// <summary>
	/// Kinds of goods groups; SetView maps each one to its display prefab.
	/// </summary>
	private enum ResourcesSet
	{
		MAGIC_SET,
		MAGIC_RESOURCES_SET,
		UNIT_SET,
		DIAMONDS
	}

	public Button buyButton;
	public Text description;
	public Text normalPrice;
	public Text fakePrice;
	public Text counterText;
	public GameObject resourcesPrefab;
	public GameObject magicPrefab;
	public GameObject diamondsPrefab;
	public GameObject magicResourcesPrefabPrefab;
	public GameObject addViewPrefab;
	public GameObject bannerView;

	private GameObject CrossedPrice
	{
		get
		{
			if (crossedPrice == null)
			{
				crossedPrice = normalPrice.transform.GetChild(0).gameObject;
			}
			return crossedPrice;
		}
	}
	private GameObject crossedPrice;

	private Dictionary<ResourceType, ResourcesSet> ResourcesTypeSet
	{
		get
		{
			if (resourcesTypeSet == null)
			{
				resourcesTypeSet = new Dictionary<ResourceType, ResourcesSet>
				{
					{ResourceType.SPELL_LIGHT, ResourcesSet.MAGIC_SET},
					{ResourceType.SPELL_HEAL, ResourcesSet.MAGIC_SET},
					{ResourceType.SPELL_RESURRECTION, ResourcesSet.MAGIC_SET},
					{ResourceType.PIRIT, ResourcesSet.UNIT_SET},
					{ResourceType.LIQUANUM, ResourcesSet.UNIT_SET},
					{ResourceType.ILMETIN, ResourcesSet.UNIT_SET},
					{ResourceType.DIAMOND, ResourcesSet.DIAMONDS},
					{ResourceType.ENERGY_WATER, ResourcesSet.MAGIC_RESOURCES_SET},
					{ResourceType.SHARDS_OF_CLOCK, ResourcesSet.MAGIC_RESOURCES_SET},
					{ResourceType.SAGE_LEAVES, ResourcesSet.MAGIC_RESOURCES_SET},
				};
			}

			return resourcesTypeSet;
		}
	}
	private Dictionary<ResourcesSet, GameObject> SetView
	{
		get
		{
			if (setView == null)
			{
				setView = new Dictionary<ResourcesSet, GameObject>
				{
					{ResourcesSet.MAGIC_SET, magicPrefab},
					{ResourcesSet.UNIT_SET, resourcesPrefab},
					{ResourcesSet.DIAMONDS, diamondsPrefab},
					{ResourcesSet.MAGIC_RESOURCES_SET, magicResourcesPrefabPrefab},
				};
			}

			return setView;
		}
	}

	private Dictionary<ResourcesSet,GameObject> setView;
	private Dictionary<ResourceType, ResourcesSet> resourcesTypeSet;
	private ModalPanel modalPanel;
	private SalesEntryData salesEntryData;

	void Start ()
	{
		StartCoroutine(UpdateAvaliable());
	}

	public void SetData(ModalPanel modalPanel, SalesEntryData salesEntryData)
	{
		this.modalPanel = modalPanel;
		// Must be assigned before CollectResourcesSet, which reads this field rather than its
		// argument.
		this.salesEntryData = AManager<BankClerk>.Instance.CalculateRealPrice(salesEntryData);

		var resourcesSets = CollectResourcesSet(salesEntryData);
		// Last throws on an empty sequence, so at least one good must belong to a known set.
		var lastSet = resourcesSets.Last();
		foreach (var set in resourcesSets)
		{
			if (!SetView.ContainsKey(set.Key))
				continue;

			var view = SetView[set.Key];
			var instance = Instantiate(view);
			var viewBuilder = instance.GetComponent<UIBuilder>();
			// A prefab without a UIBuilder shows a single label: "x" plus the first resource's
			// count, e.g. "x500".
			if (viewBuilder != null)
				viewBuilder.container.CreateViewList<ResourceView, Resource>(viewBuilder.viewPrefab, set.Value);
			else
			{
				var text = instance.GetComponentInChildren<Text>();
				text.text = "x" + set.Value[0].count;
			}
			instance.transform.SetParent(container, false);

			// KeyValuePair equality compares the key and the list, so only the final pair skips
			// the separator.
			if (set.Equals(lastSet))
				continue;

			var addView = Instantiate(addViewPrefab);
			addView.transform.SetParent(container, false);
		}

		if (salesEntryData.discountRatio > 0)
		{
			var discountText = AManager<LocaleManager>.Instance.Text(Txt.STR_SALES_HEADER_DISCOUNT);
			// A ratio of 0.3 passes -30 into the localized header.
			discountText = string.Format(discountText, Mathf.RoundToInt(salesEntryData.discountRatio * (-100)));
			bannerView.SetActive(true);
			var text = bannerView.GetComponentInChildren<Text>();
			text.text = discountText;
		}

		description.text = AManager<LocaleManager>.Instance.Text(salesEntryData.description);
		var isNormalEnable = salesEntryData.discountRatio > 0;
		var priceValue = salesEntryData.bankEntryData.costString;
		if (isNormalEnable)
		{
			normalPrice.text = isNormalEnable ? salesEntryData.FakePrice : priceValue;
		}
		fakePrice.text = priceValue;
		// The normal price appears only with a discount, while the actual cost is always shown.
		normalPrice.gameObject.SetActive(isNormalEnable);
		fakePrice.gameObject.SetActive(true);
		CheckRealPrice(salesEntryData);
		buyButton.onClick.AddListener(delegate
		{
		    AManager<BankClerk>.Instance.TryToPurchase(salesEntryData.bankEntryData.id);
            modalPanel.Close(true);
		});
	}

	private IEnumerator UpdateAvaliable()
	{
		// Ends at once if Start runs before SetData has stored an entry.
		if (salesEntryData == null)
			yield break;
		while (AManager<BankClerk>.Instance.CheckAvaliableSales(salesEntryData))
		{
			counterText.text = salesEntryData.TimeLeft;
			yield return null;
		}
	    modalPanel.Close(true);
	}

	/// <summary>
	/// When both strings are set, the fake price goes into the normal-price text and the bank cost
	/// into the other.
	/// </summary>
	private void CheckRealPrice(SalesEntryData entryData)
	{
		if (string.IsNullOrEmpty(entryData.bankEntryData.costString))
			return;
		if (string.IsNullOrEmpty(entryData.FakePrice))
			return;

		normalPrice.text = entryData.FakePrice;
		fakePrice.text = entryData.bankEntryData.costString;

	}

	/// <summary>
	/// Goods of unlisted types are skipped. A good joins the first pair of its set that lacks its
	/// type; otherwise a new pair is started. So PIRIT, LIQUANUM, PIRIT give UNIT_SET [PIRIT,
	/// LIQUANUM] and UNIT_SET [PIRIT].
	/// </summary>
	private List<KeyValuePair<ResourcesSet, List<Resource>>> CollectResourcesSet(SalesEntryData data)
	{
		var returnArray = new List<KeyValuePair<ResourcesSet, List<Resource>>>();
		foreach (var resource in salesEntryData.bankEntryData.Goods)
		{
			if(!ResourcesTypeSet.ContainsKey(resource.type))
				continue;

			var currentSet = ResourcesTypeSet[resource.type];
			var records = returnArray.FindAll(res => res.Key == currentSet);
			if (records.Count <= 0)
			{
				returnArray.Add(new KeyValuePair<ResourcesSet, List<Resource>>(currentSet, new List<Resource>{new Resource(resource)}));
			}
			else
			{
				var hasFind = false;
				foreach (var keyValuePair in records)
				{
					var find = keyValuePair.Value.Find(r => r.type == resource.type);
					if (find != null)
						continue;
					
					keyValuePair.Value.Add(new Resource(resource));
					hasFind = true;
					break;
				}
				if(!hasFind)
					returnArray.Add(new KeyValuePair<ResourcesSet, List<Resource>>(currentSet, new List<Resource>{new Resource(resource)}));
			}
		}

		return returnArray;
	}
}
