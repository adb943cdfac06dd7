using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the on or the off look of its Toggle, following the toggle's changes.
/// </summary>
public class ToggleActivator : MonoBehaviour
{
    public GameObject onObject;
    public GameObject offObject;

    void Awake()
    {
        GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener(Toggle);
    }

    public void Toggle(bool isOn)
    {
        onObject.SetActive(isOn);
        offObject.SetActive(!isOn);
    }
}
