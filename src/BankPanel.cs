using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Bank panel.
/// </summary>
public class BankPanel : MonoBehaviour 
{
	public Transform contentScroll;
	public GameObject salesSticker;
	public Text salesText;

	GameObject bankEntryPrefab;

	public UnityEngine.Events.UnityAction onDisable;

	#region ASSETS

	public Sprite[] foodBankSprites;
	public Sprite[] goldBankSprites;
	public Sprite[] gemBankSprites;
	public Sprite[] bankStickersSprites;

	#endregion	
	
	/// <summary>
	/// Diamonds are the default and the fallback type.
	/// </summary>
	ResourceType resType = ResourceType.DIAMOND;

	/// <summary>
	/// Sets the type.
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetType(ResourceType type)
	{
		// Types the clerk does not offer fall back to DIAMOND.
		if (AManager<BankClerk>.Instance.AvailableType(type))
		{
			resType = type;
		}
		else
		{
			// by default
			resType = ResourceType.DIAMOND;
		}
	}

	/// <summary>
	/// Rebuild this instance.
	/// </summary>
	public void Rebuild()
	{
		// The prefab is loaded once and kept.
		if (bankEntryPrefab == null)
		{
			bankEntryPrefab = AManager<AngoriaAssetsStore>.Instance.Load("Prefabs/UI/Bank/BankEntry");
		}
		List<BankEntryData> dataList = AManager<BankClerk>.Instance.GetAvailableBankEntriesOfType(resType);
		// Old entries are cleared before new ones are created, so entries never duplicate.
		contentScroll.ClearViewList();
		contentScroll.CreateViewList<BankEntryView, BankEntryData>(bankEntryPrefab, dataList);

		// The modifier value is a fraction: 0.25 shows as "+25%!", and 0.125 rounds to "+13%!".
		SalesEntryData modificator = AManager<BankClerk>.Instance.GetModificator(resType);
		salesSticker.SetActive(modificator != null);
		if (modificator != null)
		{
			// return is pecentage
			salesText.text = string.Format("+{0}%!", Mathf.RoundToInt(modificator.modificationValue * 100));
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Rebuilt on every enable so the entries and sale sticker are current.
		Rebuild();
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		// delete all views
		contentScroll.ClearViewList();

		// The callback runs after the entries are cleared.
		if (onDisable != null)
			onDisable();
	}

	/// <summary>
	/// Gets the header.
	/// </summary>
	/// <returns>The header.</returns>
	public string GetHeader()
	{
		// Types other than COIN, DIAMOND and FOOD get "Error!".
		switch(resType)
		{
		case ResourceType.COIN:
			return AManager<LocaleManager>.Instance.Text(Txt.STR_BANK_TIT_1);
		case ResourceType.DIAMOND:
			return AManager<LocaleManager>.Instance.Text(Txt.STR_BANK_TIT_2);
		case ResourceType.FOOD:
			return AManager<LocaleManager>.Instance.Text(Txt.STR_BANK_TIT_3);
		default:
			return "Error!";
		}
	}

	/// <summary>
	/// Gets the bank res image.
	/// </summary>
	/// <returns>The bank res image.</returns>
	/// <param name="resType">Res type.</param>
	/// <param name="imageName">Image name.</param>
	public Sprite GetBankResImage(ResourceType resType, string imageName)
	{
		// Other types leave spriteArray null, and it is passed on as is.
		Sprite[] spriteArray = null;
		switch (resType)
		{
		case ResourceType.COIN:
			spriteArray = goldBankSprites;
			break;
		case ResourceType.DIAMOND:
			spriteArray = gemBankSprites;
			break;
		case ResourceType.FOOD:
			spriteArray = foodBankSprites;
			break;
		}
		return AManager<AngoriaAssetsStore>.Instance.FindSprite(spriteArray, imageName);
	}

	/// <summary>
	/// Gets the bank sticker.
	/// </summary>
	/// <returns>The bank sticker.</returns>
	/// <param name="sticker">Sticker.</param>
	public Sprite GetBankSticker(BankSticker sticker)
	{
		// The sticker sprite is looked up by the enum name.
		return AManager<AngoriaAssetsStore>.Instance.FindSprite(bankStickersSprites, sticker.ToString());
	}
}
