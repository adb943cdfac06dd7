/*
 * Closes the district point info panel through StoryLineController.
 */
using UnityEngine;

public class CloseStoryLineUIBtn : MonoBehaviour
{
	public void OnClick()
	{
		AManager<StoryLineController>.Instance.HideDistrictPointInfo();
	}
}
