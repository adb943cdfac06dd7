/*
 * Loads the story-line scene through GameControl, passing 0.
 */
using UnityEngine;

public class LoadStoryLineScene : MonoBehaviour
{
	public void LoadStoryLine()
	{
		AManager<GameControl>.Instance.LoadStoryLineScene(0);
	}
}
