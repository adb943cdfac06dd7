/*
 * Asks GameControl to load the story or the districts.
 */
using UnityEngine;

public class ContinueStoryLineBtn : MonoBehaviour
{
	public void OnClick()
	{
		AManager<GameControl>.Instance.LoadStoryOrDistricts();
	}
}
