using UnityEngine;

/// <summary>
/// Base of the views that fill container with copies of viewPrefab.
/// </summary>
public class UIBuilder : MonoBehaviour
{
    public Transform container;
    public GameObject viewPrefab;
}
