using UnityEngine;

/// <summary>
/// Button hook: the button's click is wired to Open, which asks UIManager for the panel.
/// </summary>
public abstract class OpenPanel : MonoBehaviour
{
    public abstract void Open();
}
