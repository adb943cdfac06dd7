/*
 * Pairs a ResourceView with a header text and looks up the Button on the same object on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpendingResourcesView : MonoBehaviour
{
	public ResourceView resourceView;
	public Text headerText;
	private Button button;

	public Button Button
	{
		get
		{
			if (button == null)
			{
				button = GetComponent<Button>();
			}
			return button;
		}
	}

	public void SetData(Resource resource, string text)
	{
		resourceView.SetData(resource);
		headerText.text = text;
	}
}
