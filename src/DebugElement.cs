/*
 * Hides its game object on wake unless GameControl reports debug mode.
 */
using UnityEngine;

public class DebugElement : MonoBehaviour 
{
    void Awake()
    {
        if (!AManager<GameControl>.Instance.DebugMode)
            gameObject.SetActive(false);
    }
}
