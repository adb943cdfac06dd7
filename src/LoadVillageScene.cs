/*
 * Loads the village scene through GameControl, passing 0.
 */
using UnityEngine;

public class LoadVillageScene : MonoBehaviour
{
	public void LoadVillage()
	{
		AManager<GameControl>.Instance.LoadVillageScene(0);
	}
}
