/*
 * Fills one bank offer entry from BankEntryData and handles its purchase click, taking sticker and
 * resource sprites from the open BankPanel. An offer with a modifier shows the old amount crossed
 * out beside the new one, and an offer without one shows only the old amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Bank entry view.
/// </summary>
public class BankEntryView : UIView<BankEntryData>
{
	public ResourceView normalAmount;
	public ResourceView discountAmount;
	public ResourceView crossedAmount;
	public ResourceView costResource;

	public Image resImage;
	public Image stickerImage;

	BankEntryData data;



	#region implemented abstract members of UIView

	public override void SetData(BankEntryData data)
	{
		// Without a BankPanel, nothing is shown and data keeps its previous value.
		BankPanel bank = AManager<UIManager>.Instance.BankPanel;
		if(bank == null){
			return;
		}

		this.data = data;

		bool hasStiker = data.sticker != BankSticker.NONE;
		stickerImage.gameObject.SetActive(hasStiker);
		if (hasStiker){
			stickerImage.sprite = bank.GetBankSticker(data.sticker);
		}
		
		normalAmount.gameObject.SetActive(!data.HasModificator);
		discountAmount.gameObject.SetActive(data.HasModificator);
		crossedAmount.gameObject.SetActive(data.HasModificator);

		normalAmount.SetData(data.OldGood);
		crossedAmount.SetData(data.OldGood);
		discountAmount.SetData(data.Good);

		resImage.sprite = bank.GetBankResImage(data.Good.type, data.imageName);

		costResource.SetData(data.Cost);
		CheckRealPrice();
	}

	public void OnClick()
	{
		// The id "NotForRealMoney" pays data.Cost from ResourceManager instead of going through
		// BankClerk, and a failed payment shows the lack-of-diamonds prompt and grants nothing.
		if(!data.id.Equals("NotForRealMoney"))
		{
			AManager<BankClerk>.Instance.TryToPurchase(data.id);
		}
		else
		{
			if (!AManager<ResourceManager>.Instance.PayRes(data.Cost))
			{
				AManager<UIManager>.Instance.ShowLackOfDiamonds(data.Cost, null);
				return;
			}

			// Goods are added only after PayRes succeeds, and the spend is logged under the FOOD
			// type with the cost count.
			AManager<ResourceManager>.Instance.AddRes(data.Goods);

			AManager<AnalyticsManager>.Instance.LogGemSpend(GemSpendType.FOOD, data.Cost.count);
			AManager<UIManager>.Instance.ShowBankReward(data.Goods);
		}

	}

	#endregion

	/// <summary>
	/// A non-null, non-empty costString replaces the count text that costResource.SetData wrote,
	/// and otherwise that count stays.
	/// </summary>
	void CheckRealPrice()
	{
		costResource.icon.enabled = true;

		if(data.costString == null)
			return;

		if(data.costString.Equals(string.Empty))
			return;

		//Replace text with real price
		costResource.icon.enabled = true;
		costResource.count.text = data.costString;
	}
}
