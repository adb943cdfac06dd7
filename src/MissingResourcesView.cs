/*
 * Shows a header message and one ResourceView per resource in the given list. It can also replace
 * the large image with a sprite chosen from the first resource's type.
 */
using System.Collections.Generic;
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Отображение информации об отсутствующих или требующихся ресурсах
/// </summary>
public class MissingResourcesView : UIBuilder
{
	public Text messageText;
	public Image resourceImage;
	public GameObject spendingButtonPrefab;

	public void SetData(string headerText, List<Resource> data, bool isChangeBigImage = true)
	{
		messageText.text = headerText;
		container.ClearViewList();
		container.CreateViewList<ResourceView, Resource>(viewPrefab, data);
		if (isChangeBigImage)
		{
			resourceImage.sprite = FindResourceSprite(data);
		}
	}
	
	/// <summary>
	/// This reads data[0], so the list must hold at least one resource whenever isChangeBigImage is
	/// true.
	/// </summary>
	private Sprite FindResourceSprite(List<Resource> data)
	{
		return AManager<AngoriaAssetsStore>.Instance.GetPossibleDropResourceSprite(data[0].type);
	}
}
