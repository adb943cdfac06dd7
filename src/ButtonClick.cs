/*
 * Plays the click sound through AudioSystem when the Button or Toggle on the same object is
 * clicked or changes value. Listeners are added in OnEnable and removed in OnDisable, so enabling
 * the object again does not stack them. Each property looks up its component with GetComponent
 * while its field is null and keeps it once found.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClick : MonoBehaviour
{
    private Button button;
    private Toggle toggle;

    private Button Button
    {
        get
        {
            if(button == null)
            {
                button = GetComponent<Button>();
            }

            return button;
        }
    }

    private Toggle Toggle
    {
        get
        {
            if(toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }

            return toggle;
        }
    }

    private void OnEnable()
    {
        if (Button != null)
        {
            Button.onClick.AddListener(Click);
        }
        if (Toggle != null)
        {
            Toggle.onValueChanged.AddListener(Click);
        }

    }

    private void OnDisable()
    {
        if (Button != null)
        {
            Button.onClick.RemoveListener(Click);
        }
        if (Toggle != null)
        {
            Toggle.onValueChanged.RemoveListener(Click);
        }
    }

    private void Click()
    {
        AManager<AudioSystem>.Instance.OnClick(0.9f);
    }

    /// <summary>
    /// Ignores the toggle's new value so that both events play the same sound.
    /// </summary>
    private void Click(bool value)
    {
        Click();
    }
}
