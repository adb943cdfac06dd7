/*
 * Shows one sale sticker: its image, an optional percentage or multiplier label and a live
 * countdown. Clicking opens the bundle, or opens the bank for a modifier sale. The view destroys
 * itself once the bank reports the sale unavailable or the bank is gone.
 */
using System;
using Battlehub.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SalesView : UIView<SalesEntryData>
{
	public Image mainImage;
	public Button button;
	public Text counterText;
    public Text percentsText;
	public Text xText;
	public Sprite[] salesStickersSprites;

    public override SalesEntryData Data
    {
        get { return data; }
    }

    private SalesEntryData data;

	public override void SetData(SalesEntryData data)
	{
		this.data = data;
		mainImage.sprite = GetSalesSticker(data.imageName);

	    if (data.type == SalesType.MODIFICATOR)
	    {
            percentsText.gameObject.SetActive(true);
            // The cast truncates, so 0.257 shows "+25%".
            percentsText.text = string.Format("+{0}%", (int)(data.modificationValue * 100));
	    }
        else if (data.imageName == "village_sticker_combo_diamonds")
	    {
            xText.gameObject.SetActive(true);
            // Shows how many goods the bundle holds; three goods give "x3".
            xText.text = string.Format(" +\nx{0}", data.bankEntryData.goods.Count);
	    }
        
		button.onClick.AddListener(Action);

		StartCoroutine(UpdateAvaliable());
	}

	private void Action()
	{
		switch (data.type)
		{
			case SalesType.BUNDLE:
				AManager<UIManager>.Instance.ShowSales(data);
				break;
			case SalesType.MODIFICATOR:
				AManager<UIManager>.Instance.OpenBankWindow(data.modificationType, null);
				break;
		}
	}

	private IEnumerator UpdateAvaliable()
	{
	    // Runs every frame, and the Exist check ends the loop when the bank manager is no longer
	    // present.
	    while (AManager<BankClerk>.Exist && AManager<BankClerk>.Instance.CheckAvaliableSales(data))
	    {
	        counterText.text = data.TimeLeft;
	        yield return null;
	    }
	    Destroy(gameObject);
	}

	private Sprite GetSalesSticker(string imageName)
	{
		return AManager<AngoriaAssetsStore>.Instance.FindSprite(salesStickersSprites, imageName);
	}
}
