/*
 * Plays the named Animator state on layer 0 at start; an empty name leaves the default state.
 */
using UnityEngine;

public class AnimationChooser : MonoBehaviour
{
	public string stateName;
	
	void Start() {
		if(string.IsNullOrEmpty(stateName)) return;

        GetComponent<Animator>().Play(Animator.StringToHash(stateName), 0);
	}
}
