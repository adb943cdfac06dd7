using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Advice view.
/// </summary>
public class AdviceView : UIView<Advice>
{
	public GameObject importantPanel;
	public Image icon;
	public Text headerText;	
	public Text descriptionText;
	
	public ActionButtonView actionContent;
	
	/// <summary>
	/// Set-only; toggles the highlight panel for this entry.
	/// </summary>
	public bool IsImportant
	{
		set { importantPanel.SetActive(value); }
	}
	
	/// <summary>
	/// The data.
	/// </summary>
	private Advice data;
	public Sprite[] adviceIconSprites;

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <value>The data.</value>
	public override Advice Data 
	{
		get { return data; }
	}
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void SetData(Advice data)
	{
		icon.sprite = GetAdviceIcon(data.dataType.type);

		headerText.text = data.dataType.fullHead;
		descriptionText.text = data.dataType.description;

		FillActionContent(data);

		this.data = data;
	}

	/// <summary>
	/// Fills the action content.
	/// </summary>
	/// <param name="data">Data.</param>
	private void FillActionContent(Advice data)
	{
		actionContent.resourceView.gameObject.SetActive(false);
		actionContent.actionText.text = data.dataType.action;
		
		// Listeners are cleared so a reused view binds only the current advice's action.
		actionContent.actionButton.onClick.RemoveAllListeners();
		actionContent.actionButton.onClick.AddListener(data.Action);
	}

	/// <summary>
	/// Gets the advice icon.
	/// </summary>
	/// <returns>The advice icon.</returns>
	/// <param name="adviceType">Advice type.</param>
	private Sprite GetAdviceIcon(AdviceType adviceType)
	{
		// The sprite is looked up by the advice type's enum name.
		return AManager<AngoriaAssetsStore>.Instance.FindSprite(adviceIconSprites, adviceType.ToString());
	}
}
