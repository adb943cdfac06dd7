/*
 * Wires the buttons of a panel to a ModalPanel so that each click first closes that ModalPanel,
 * unless its NoCloseHandler flag is set, and then runs the caller's optional handler. The
 * serialized closeButton is used in three ways: as the close button itself, as the OK button (with
 * a copy made for "no"), or hidden and replaced by an instance of a caller-supplied prefab placed
 * in buttonContainer. One overload wires the ModalPanel's own CloseArea instead of a button, and
 * all labels are written through SetText.
 */
using UnityEngine;
using UnityEngine.UI;

public class BorderlessPanel : MonoBehaviour
{
    public Text header;
    public Transform buttonContainer;
    public Button closeButton;

    public bool useArea = true;

    public string HeaderText
    {
        set
        {
            if (header == null)
            {
                return;
            }
            header.text = value;
        }
    }

    public void SetCloseHandler(ModalPanel modalPanel, GameObject buttonPrefab, string buttonText, UnityEngine.Events.UnityAction closeHandler = null)
    {
        if(buttonPrefab == null)
        {
            return;
        }
        // The built-in close button is hidden only once a prefab is known, so a null prefab leaves
        // the panel's existing button untouched.
        closeButton.gameObject.SetActive(false);
        Button closebutton = Instantiate(buttonPrefab).GetComponent<Button>();
        closebutton.transform.SetParent(buttonContainer, false);
        closebutton.onClick.AddListener(() => 
        {
            if (!modalPanel.NoCloseHandler)
            {
                modalPanel.Close();
            }
            if (closeHandler != null)
            {
                closeHandler();
            }
        });
        SetText(closebutton, buttonText);
    }

    public void SetCloseHandler(ModalPanel modalPanel, string buttonText, UnityEngine.Events.UnityAction closeHandler = null)
    {
        closeButton.onClick.AddListener(() =>
        {
            if (!modalPanel.NoCloseHandler)
            {
                modalPanel.Close();
            }
            if (closeHandler != null)
            {
                closeHandler();
            }
        });
        SetText(closeButton, buttonText);
    }

    public void SetHandlers(ModalPanel modalPanel, string okayButtonText, UnityEngine.Events.UnityAction okayHandler, string noButtonText, UnityEngine.Events.UnityAction noHandler, UnityEngine.Events.UnityAction closeHandler = null)
    {
        // The built-in close button serves as the OK button; the "no" button is cloned from it
        // afterwards and parented to the same container.
        Button okbutton = closeButton;
        okbutton.onClick.AddListener(() =>
        {
            if (!modalPanel.NoCloseHandler)
            {
                modalPanel.Close();
            }
            if (okayHandler != null)
            {
                okayHandler();
            }
        });
        SetText(okbutton, okayButtonText);

        Button nobutton = Instantiate(okbutton);
        nobutton.transform.SetParent(buttonContainer, false);
        nobutton.onClick.AddListener(() =>
        {
            if (!modalPanel.NoCloseHandler)
            {
                modalPanel.Close();
            }
            if (noHandler != null)
            {
                noHandler();
            }
        });
        SetText(nobutton, noButtonText);
    }

    public void SetCloseHandler(ModalPanel modalPanel, UnityEngine.Events.UnityAction closeHandler = null)
    {
        // Clicks on the modal's close area, not on any button in this panel, trigger the close and
        // the handler here.
        modalPanel.CloseArea.onClick.AddListener(() => 
        {
            if (!modalPanel.NoCloseHandler)
            {
                modalPanel.Close();
            }
            if (closeHandler != null)
            {
                closeHandler();
            }
        });
    }

    private void SetText(Button button, string text)
    {
        // Takes the first Text found on the button or its children as the label.
        Text buttontext = button.transform.GetComponentInChildren<Text>();
        buttontext.text = text;
    }
}
