/*
 * Fills a resource widget from a Resource, touching only the optional parts that are assigned.
 * Flags choose the icon source, a "count / max" layout, a separate need counter and the blanking
 * of empty amounts. The stored resource feeds the info button's tooltip.
 */
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ResourceView : UIView<Resource>
{
	public ResourceType ResourceType
	{
		get
		{
			return resource.type;
		}
	}
	
	public Image icon;
	public Text count;
	public Text needCount;
	public Text resName;
	public Text description;
	public Button infoButton;
	public bool showLimit;
	public bool isInventory;
	public bool isNeed;
	public bool hideWhenEmpty;
	private Resource resource;

	public override void SetData(Resource data)
	{
		if (icon != null)
		{
			icon.sprite = isInventory ? AManager<AngoriaAssetsStore>.Instance.GetInventoryResourceIcon(data.type) : AManager<AngoriaAssetsStore>.Instance.GetResSpriteByType(data.type);
			// A type with no sprite hides the icon object rather than showing an empty image.
			if (icon.sprite == null)
			{
				icon.gameObject.SetActive(false);
			}
		}

		if (count != null)
		{
			count.text = data.count.ToString();
		}
		
		if (resName != null)
		{
			resName.text = data.Name;
		}
		
		if (description != null)
		{
			description.text = data.Description;
		}
        
		if (showLimit && count != null)
		{
			// With showLimit, 3 out of 10 reads "3 / 10".
			count.text = string.Format("{0} / {1}", data.count, data.maxCount);

			if (isNeed && needCount != null)
			{
			    // When isNeed is set, 3 of 10 shows needCount "3" beside " / 10". At 10 of 10 the
			    // need counter's parent is hidden and the text stays "10 / 10".
			    var show = data.count < data.maxCount;
                needCount.transform.parent.gameObject.SetActive(show);
				needCount.text = data.count.ToString();
                if(show) count.text = string.Format(" / {0}", data.maxCount);
			}
		}
	    
        // Runs after the steps above, so it overrides their text when the amount is zero or below.
        if (hideWhenEmpty && data.count <= 0)
        {
            if(count != null) count.text = string.Empty;
            if (needCount != null) needCount.text = string.Empty;
        }

		if (infoButton != null)
		{
			// Removing first keeps repeated SetData calls from adding the handler twice.
			infoButton.onClick.RemoveListener(ShowResourceInfo);
			infoButton.onClick.AddListener(ShowResourceInfo);
		}
		
		resource = data;
	}

    private void ShowResourceInfo()
	{
        AManager<UIManager>.Instance.ShowTooltip(icon.transform.position, resource.type, false);
	}

    public void SetTextColor(Color color)
    {
        count.color = color;
    }

	void Update()
	{
		if (resource == null)
		{
			return;
		}
	}
}
