/*
 * Runs a stack of modal dialogs built from one prefab, with one ModalPanel component per dialog
 * and all components sharing a static stack whose top is the current dialog. Instance either
 * reuses an idle component or adds a new one, and SetupDefaults instantiates that component's
 * prefab copy and resets its look. Callers then adjust the dialog (header, BorderlessWindow,
 * ExpandContent, HideCloseButton) and call a Show overload, which wires the buttons and activates
 * the panel. ClosePanel undoes all of this and pops the stack. Close defers the close by one frame
 * and uses the setups counter to tell whether the panel has been set up again for a new dialog in
 * the meantime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class ModalPanel : MonoBehaviour 
{
	/// <summary>
	/// Shared by every ModalPanel component; the top entry is the dialog that CurrentModalPanel and
	/// CloseCurrent act on.
	/// </summary>
	private static readonly Stack<ModalPanel> stackPanel = new Stack<ModalPanel>();

    /// <summary>
    /// Cached from the first ModalPanel found in the scene; cleared on level load so it is looked
    /// up again.
    /// </summary>
    private static ModalPanel mainModalPanel;

    /// <summary>
    /// Main modal panel object reference
    /// </summary>
    private GameObject mainModalPanelObject;
	/// <summary>
	/// Stays null until SetupDefaults has instantiated this component's prefab copy; Instance
	/// relies on that null to skip components that never held a dialog.
	/// </summary>
	public ModalPanelElements ModalPanelElements 
	{
		get 
		{
            
			if (mainModalPanelObject == null) 
			{
				return null;
			}
			if (mainModalElements == null) 
			{
				mainModalElements = mainModalPanelObject.GetComponent<ModalPanelElements>();
			}
			return mainModalElements;
		}
	}

	/// <summary>
	/// Main modal panel from current stack or new instance
	/// </summary>
	/// <returns></returns>
	public static ModalPanel Instance()
	{
		if (mainModalPanel == null)
		{
			mainModalPanel = FindObjectOfType(typeof(ModalPanel)) as ModalPanel;
		}
		// With an empty stack the main component always becomes the first dialog and is reset,
		// even if it was used before.
		if (stackPanel.Count == 0)
		{
			stackPanel.Push (mainModalPanel);
			mainModalPanel.SetupDefaults ();
			return mainModalPanel;
		}


        ModalPanel panel = stackPanel.Peek();

		// If the current top dialog is not showing yet, the same component is returned unchanged,
		// without another SetupDefaults, so repeated Instance calls before Show return the same
		// dialog.
		if (!panel.mainModalPanelObject.activeSelf) 
		{
			return panel;
		}

        // Searches for an idle component whose panel object is hidden; if several qualify, the
        // last one found wins.
        ModalPanel[] panels = mainModalPanel.gameObject.GetComponents<ModalPanel>();
        ModalPanel newPanel = null;
        foreach(ModalPanel p in panels)
        {
            if(p.ModalPanelElements == null)
            {
                continue;
            }
            if (!p.ModalPanelElements.gameObject.activeSelf)
            {
                newPanel = p;
            }            
        }
        
        if(newPanel == null)
        {
            // No idle component exists, so a new one is added; its SetupDefaults instantiates a
            // fresh prefab copy for it.
            newPanel = panel.gameObject.AddComponent<ModalPanel>();
            newPanel.SetupDefaults();
            stackPanel.Push(newPanel);
        }
        else
        {
            newPanel.SetupDefaults();
            stackPanel.Push(newPanel);
        }
        return stackPanel.Peek();
    }
    public static ModalPanel CurrentModalPanel 
	{
		get {
            if(stackPanel.Count == 0)
            {
                return null;
            }
            return ModalPanel.stackPanel.Peek(); 
		}
	}

    private ModalPanelElements mainModalElements;
    public Text Header
    {
        // Reads through the ModalPanelElements property, so this throws if the panel object has
        // not been created.
        get { return ModalPanelElements.headerText; }
    }
    

	/// <summary>
	/// Sets the header text for current active modal panel.
	/// </summary>
	public string HeaderText
	{ 
		// Upper-cases the text, e.g. "Confirm" is shown as "CONFIRM".
		set { ModalPanelElements.headerText.text = value.ToUpper(); }
	}

	/// <summary>
	/// Sets the header font for current active modal panel.
	/// </summary>
	public Font HeaderFont
	{ 
		set { ModalPanelElements.headerText.font = value; }
	}

	/// <summary>
	/// Custom header to replace header on current modal panel.
	/// </summary>
	public GameObject CustomHeader
	{
		set
		{
            // The caller's object is copied, not moved; the copy replaces whatever the custom
            // header panel held and the standard header is hidden until SetupDefaults or
            // ClosePanel shows it again.
            GameObject customHeader = Instantiate(value) as GameObject;
			ModalPanelElements.customHeaderPanel.ClearViewListImmediate ();
			customHeader.transform.SetParent(ModalPanelElements.customHeaderPanel, false);
			ModalPanelElements.headerPanel.gameObject.SetActive (false);
			ModalPanelElements.customHeaderPanel.gameObject.SetActive (true);
		}
		get
		{
			// Returns the first child of the custom header panel, which is the last instance set
			// through this property.
			return ModalPanelElements.customHeaderPanel.GetChild(0).gameObject;
		}
	}

	/// <summary>
	/// These three are captured from the prefab labels in SetupDefaults, so ClosePanel can restore
	/// them after Show overrides the text.
	/// </summary>
	private string yesButtonText;		// Default Text on yes button
	private string noButtonText;			// Default Text on no button
    private string cancelButtonText;    // Default Text on cancel button

    /// <summary>
    /// When true, clicking a yes/no/cancel button, the close area or a replaced button runs only
    /// its handler without closing the panel; the built-in close button still closes. ClosePanel
    /// resets it to false.
    /// </summary>
    private bool noCloseHandler = false;
    public bool NoCloseHandler
    {
        get { return noCloseHandler; }
        set { noCloseHandler = value; }
    }
    public Button CloseButton
    {
        // Reads the cached field rather than the property, so it is null until ModalPanelElements
        // has been read once; SetupDefaults always does that.
        get { return mainModalElements.closeButton; }
    }

    public Button CloseArea
    {
        get { return mainModalElements.closeArea; }
    }

    /// <summary>
    /// Sets up the default layout of this modal panel
    /// </summary>
    void SetupDefaults()
	{
        // The prefab copy is created once per component and parented to the UI manager's current
        // canvas; later setups reuse it.
        if (mainModalPanelObject == null)
        {
            GameObject prefab = AManager<AngoriaAssetsStore>.Instance.GetModalPanel();
            mainModalPanelObject = Instantiate(prefab) as GameObject;
            mainModalPanelObject.transform.SetParent(AManager<UIManager>.Instance.CurrentCanvas.transform, false);
        }

		mainModalPanelObject.transform.SetAsLastSibling();

		// The panel stays hidden until Show activates it, while every section is switched back on
		// in case a borderless or headerless dialog left it off.
		mainModalPanelObject.SetActive (false);
		ModalPanelElements.header.gameObject.SetActive (true);
		ModalPanelElements.contentGroup.gameObject.SetActive(true);
		ModalPanelElements.YesButtonContainer.gameObject.SetActive(true);
		ModalPanelElements.NoButtonContainer.gameObject.SetActive(true);
        ModalPanelElements.CancelButtonContainer.gameObject.SetActive(true);
        // Taken from the prefab labels at setup time; ClosePanel writes these back, so each dialog
        // starts with the prefab's default texts.
        yesButtonText = ModalPanelElements.YesButtonText.text;
		noButtonText = ModalPanelElements.NoButtonText.text;
        cancelButtonText = ModalPanelElements.CancelButtonText.text;

        ModalPanelElements.headerPanel.gameObject.SetActive (true);
		ModalPanelElements.customHeaderPanel.gameObject.SetActive (false);
        ModalPanelElements.customHeaderPanel.ClearViewList ();
		// Safe to use the field here because the property reads above have already cached it.
		mainModalElements.ModalCoverImage.sprite = mainModalElements.normalSprite;
		mainModalElements.ResetHeaderFont ();

        expandHorizontalContent = true;
        expandVerticalContent = false;
        ModalPanelElements.background.color = Color.white;
        ModalPanelElements.modalCoverImage.enabled = true;
        Color c = ModalPanelElements.tintBackgroundImage.color;
            // Half-transparent tint: 127/255 is about 0.5 alpha; BorderlessWindow raises it to
            // 200/255, about 0.78.
            c.a = 127/255f;
        ModalPanelElements.tintBackgroundImage.color = c;

        // Re-arms ClosePanel and bumps the setup counter that a pending WaitToClose compares
        // against.
        closing = false;
        setups++;
    }

    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHadler)
    {
        // The cast selects the overload taking handlers, not the one taking button text.
        Show(contentPrefab, yesHadler, (UnityEngine.Events.UnityAction)null);
    }

    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHadler, UnityEngine.Events.UnityAction noHandler)
    {
        Show(contentPrefab, yesHadler, noHandler, null);
    }

    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHandler, UnityEngine.Events.UnityAction noHandler, UnityEngine.Events.UnityAction cancelHandler)
    {
        Show(contentPrefab, yesHandler, null, noHandler, null, cancelHandler, null, null);
    }

    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHandler, UnityEngine.Events.UnityAction noHandler, UnityEngine.Events.UnityAction cancelHandler, UnityEngine.Events.UnityAction closeHandler)
    {
        Show(contentPrefab, yesHandler, null, noHandler, null, cancelHandler, null, closeHandler);
    }

    public void Show(GameObject contentPrefab)
    {
        Show(contentPrefab, (UnityEngine.Events.UnityAction)null);
    }

    public void Show(GameObject contentPrefab, string okayText)
    {
        // An empty lambda is passed because a null handler hides the button; here the button only
        // closes the panel and shows okayText.
        Show(contentPrefab, () => { }, okayText, null, null, null, null, null);
    }

    public void Show(GameObject contentPrefab, string okayText, string noText)
    {
        Show(contentPrefab, () => { }, okayText, () => { }, noText, null, null, null);
    }

    public void Show(GameObject contentPrefab, string okayText, string noText, string cancelText)
    {
        Show(contentPrefab, () => { }, okayText, () => { }, noText, () => { }, cancelText, null);
    }

    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHandler, string yesText)
    {
        Show(contentPrefab, yesHandler, yesText, null, null, null, null, null);
    }

    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHandler, string yesText, UnityEngine.Events.UnityAction noHandler, string noText)
    {
        Show(contentPrefab, yesHandler, yesText, noHandler, noText, null, null, null);
    }
    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHandler, string yesText, UnityEngine.Events.UnityAction noHandler, string noText, UnityEngine.Events.UnityAction closeHandler)
    {
        Show(contentPrefab, yesHandler, yesText, noHandler, noText, null, null, closeHandler);
    }

    private void SetHadlerOrDeactive(Transform container, Button button, UnityEngine.Events.UnityAction handler, string text)
    {
        // A null handler hides the whole container, not only the button.
        if (handler == null)
        {
            container.gameObject.SetActive(false);
        }
        else
        {
            button.gameObject.SetActive(true);
            // The panel is closed before the handler runs, so a handler that opens another dialog
            // through Instance gets a new dialog rather than this one.
            button.onClick.AddListener(() =>
            {
                if (!noCloseHandler)
                {
                    ClosePanel();
                }
                handler();
            });
            if (text != null)
            {
                // The label is assumed to sit on the button's first child; a null text keeps the
                // current label.
                Text yestext = button.transform.GetChild(0).GetComponent<Text>();
                yestext.text = text;
            }
        }
    }

    private void SetHadlerOrDeactive(Transform container, Button defaultButton, GameObject prefabButton, UnityEngine.Events.UnityAction handler)
    {
        Button customButton = defaultButton;
        // The default button stays visible only when no prefab is given; with a prefab, other
        // buttons in the container are removed and the new instance gets the handler, with no
        // label change.
        defaultButton.gameObject.SetActive(prefabButton == null);
        if (prefabButton != null)
        {
            ClearButtonContainer(container, defaultButton);
            GameObject buttonInstance = Instantiate(prefabButton) as GameObject;
            customButton = buttonInstance.GetComponent<Button>();
            customButton.transform.SetParent(container, false);
        }

        SetHadlerOrDeactive(container, customButton, handler, null);
    }

    /// <summary>
    /// Buttons are wired first, then content is inserted, then the panel is shown; the expand flags
    /// and borderless flag must already be set by ExpandContent or BorderlessWindow before this
    /// call.
    /// </summary>
    public void Show(GameObject contentPrefab, UnityEngine.Events.UnityAction yesHandler, string yesText = null, UnityEngine.Events.UnityAction noHandler = null, string noText = null, UnityEngine.Events.UnityAction cancelHandler = null, string cancelText = null, UnityEngine.Events.UnityAction closeHandler = null)
    {
        SetHadlerOrDeactive(ModalPanelElements.YesButtonContainer, ModalPanelElements.yesButton, yesHandler, yesText);
        SetHadlerOrDeactive(ModalPanelElements.NoButtonContainer, ModalPanelElements.noButton, noHandler, noText);
        SetHadlerOrDeactive(ModalPanelElements.CancelButtonContainer, ModalPanelElements.cancelButton, cancelHandler, cancelText);

        // The built-in close button always closes, ignoring NoCloseHandler, and then runs the
        // optional close handler.
        ModalPanelElements.closeButton.onClick.AddListener(() =>
        {
            ClosePanel();
            if (closeHandler != null)
            {
                closeHandler();
            }
        });

        // In borderless mode a click on the close area also closes, and the content reference is
        // kept so ClosePanel can destroy it.
        if (borderless)
        {
            ModalPanelElements.closeArea.onClick.AddListener(() =>
            {
                ClosePanel();
                if (closeHandler != null)
                {
                    closeHandler();
                }
            });
            borderlessContent = contentPrefab;
        }

        ModalPanelElements.InsertContent(contentPrefab, expandHorizontalContent, expandVerticalContent, borderless);
        // make sure it's on "top" of everything else in the canvas
        mainModalPanelObject.gameObject.transform.SetAsLastSibling();
        mainModalPanelObject.gameObject.SetActive(true);

        // Hides the whole button row when all three handlers are null, e.g. Show(content) shows no
        // buttons, while Show(content, "OK") passes an empty handler and shows one.
        ToggleButtonPanel(yesHandler, noHandler, cancelHandler);
    }

	public void Show(GameObject contentPrefab, GameObject yesButtonPrefab, UnityEngine.Events.UnityAction yesHandler, GameObject noButtonPrefab, UnityEngine.Events.UnityAction noHandler, GameObject cancelButtonPrefab, UnityEngine.Events.UnityAction cancelHandler, UnityEngine.Events.UnityAction closeHandler)
	{

        SetHadlerOrDeactive(ModalPanelElements.YesButtonContainer, ModalPanelElements.yesButton, yesButtonPrefab, yesHandler);
        SetHadlerOrDeactive(ModalPanelElements.NoButtonContainer, ModalPanelElements.noButton, noButtonPrefab, noHandler);
        SetHadlerOrDeactive(ModalPanelElements.CancelButtonContainer, ModalPanelElements.cancelButton, cancelButtonPrefab, cancelHandler);

        ModalPanelElements.closeButton.onClick.AddListener(() => 
        {
            ClosePanel();
            if (closeHandler != null)
            {
                closeHandler();
            }
        });

        if (borderless)
        {
            ModalPanelElements.closeArea.onClick.AddListener(() =>
            {
                ClosePanel();
                if (closeHandler != null)
                {
                    closeHandler();
                }
            });
            borderlessContent = contentPrefab;
        }

        ModalPanelElements.InsertContent (contentPrefab, expandHorizontalContent, expandVerticalContent, borderless);
		// make sure it's on "top" of everything else in the canvas
		mainModalPanelObject.gameObject.transform.SetAsLastSibling ();
        mainModalPanelObject.gameObject.SetActive(true);

        ToggleButtonPanel(yesHandler, noHandler, cancelHandler);
	}

    public void Show(GameObject contentPrefab, GameObject yesButtonPrefab, UnityEngine.Events.UnityAction yesHadler)
    {
        Show(contentPrefab, yesButtonPrefab, yesHadler, null, null, null, null, null);
    }

    public void Show(GameObject contentPrefab, GameObject yesButtonPrefab, UnityEngine.Events.UnityAction yesHadler, GameObject noButtonPrefab, UnityEngine.Events.UnityAction noHandler)
    {
        Show(contentPrefab, yesButtonPrefab, yesHadler, noButtonPrefab, noHandler, null, null, null);
    }

    public void Show(GameObject contentPrefab, GameObject yesButtonPrefab, UnityEngine.Events.UnityAction yesHadler, UnityEngine.Events.UnityAction closeAction)
    {
        Show(contentPrefab, yesButtonPrefab, yesHadler, null, null, null, null, closeAction);
    }

    public void Close(bool useClose = true)
	{
        // The close runs as a coroutine on this component, so this component must be active to
        // close.
        StartCoroutine(WaitToClose(useClose));
    }

    IEnumerator WaitToClose(bool useClose = true)
    {
        // Remembers which setup is closing so a later reuse of this component is not closed by
        // mistake.
        int setup = setups;
        if (useClose)
        {
            // Sends a submit event to the close button, which runs its onClick listeners, i.e.
            // ClosePanel and the close handler wired in Show.
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(ModalPanelElements.closeButton.gameObject, pointer, ExecuteEvents.submitHandler);
        }
        // After one frame, ClosePanel runs only if the submit did not close the panel already, nor a
        // close handler set it up again for a new dialog.
        yield return null; // wait for complete disable
        if (!closing && setup == setups)
        {
            ClosePanel();
        }
    }
	

	void OnLevelWasLoaded(int level)
	{
		// Reset the Modal panel on scene change
		this.mainModalElements = null;
        // Clears the static cache and stack because the panel objects belong to the old scene.
        mainModalPanel = null;
        this.mainModalPanelObject = null;
        stackPanel.Clear();
	}

    public static bool CloseCurrent()
    {
        if (stackPanel == null)
        {
            return false;
        }
        ModalPanel cp = CurrentModalPanel;
        if(cp == null)
        {
            return false;
        }

        // Closes through the deferred path, so the panel disappears one frame later at most.
        cp.Close();
        return true;
    }

    /// <summary>
    /// Removes the default close button of the current modal panel
    /// </summary>
    public void HideCloseButton()
    {
        mainModalElements.closeButton.gameObject.SetActive(false);
        // ClosePanel shows the close button again and restores the normal sprite.
        mainModalElements.ModalCoverImage.sprite = mainModalElements.noCloseSprite;
    }

    /// <summary>
    /// Read only when Show inserts content; SetupDefaults and ClosePanel reset them to horizontal
    /// on, vertical off.
    /// </summary>
    private bool expandHorizontalContent;
    private bool expandVerticalContent = false;
    public void ExpandContent(bool expandHorizontal = true, bool expandVertical = true)
    {
        expandHorizontalContent = expandHorizontal;
        expandVerticalContent = expandVertical;
    }

    public void HideBackground()
    {
        ModalPanelElements.background.color = Color.clear;
    }

    public void ClearAndSetCloseAreaHandler(UnityEngine.Events.UnityAction handler)
    {
        if (CloseArea == null)
        {
            return;
        }
        // Drops every listener on the close area, including one added by Show, so this handler
        // must be set after Show. The handler runs before the close here, unlike the yes/no/cancel
        // buttons.
        CloseArea.onClick.RemoveAllListeners();
        CloseArea.onClick.AddListener(() =>
        {
            handler();
            if (!noCloseHandler)
            {
                ClosePanel();
            }
        });
    }

    public void ChangeButtonInContainer(Transform container, GameObject prefabButton, UnityEngine.Events.UnityAction handler, string textOnButton = null)
    {
        if (prefabButton != null && handler != null)
        {
            // Does nothing unless both prefab and handler are given. Every button in the container
            // is removed, the default one too, and the new one is stored as that container's button.
            ClearAllButtonsFromButtonContainer(container);
            GameObject buttonInstance = Instantiate(prefabButton) as GameObject;

            buttonInstance.transform.SetParent(container, false);
            // Any container other than the no and cancel containers is treated as the yes
            // container, and the new button becomes the stored button for it, so later Show and
            // ClosePanel calls act on it.
            if (container == ModalPanelElements.NoButtonContainer)
                ModalPanelElements.noButton = buttonInstance.GetComponent<Button>();
            else if (container == ModalPanelElements.CancelButtonContainer)
                ModalPanelElements.cancelButton = buttonInstance.GetComponent<Button>();
            else
                ModalPanelElements.yesButton = buttonInstance.GetComponent<Button>();
            // The handler runs first and the panel closes afterwards unless NoCloseHandler is set.
            buttonInstance.GetComponent<Button>().onClick.AddListener(() => 
            {
                handler();
                if (!noCloseHandler)
                {
                    ClosePanel();
                }
            });
            if(textOnButton != null)
            {
                Text tx = buttonInstance.GetComponentInChildren<Text>();
                if(tx != null)
                {
                    tx.text = textOnButton;
                }
            }
        }
    }

    bool borderless = false;
    GameObject borderlessContent = null;
    /// <summary>
    /// Must be called before Show, which reads the borderless flag; ClosePanel undoes the changes
    /// and destroys the stored content.
    /// </summary>
    public void BorderlessWindow()
    {
        ModalPanelElements.header.gameObject.SetActive(false);
        ModalPanelElements.contentGroup.gameObject.SetActive(false);
        ModalPanelElements.modalCoverImage.enabled = false;
        Color c = ModalPanelElements.tintBackgroundImage.color;
        c.a = 200 / 255f;
        ModalPanelElements.tintBackgroundImage.color = c;

        // Expands content on both axes.
        ExpandContent();

        borderless = true;
    }

    bool closing = false;
    int setups;
    private void ClosePanel () 
	{
        // Each close route, the close button, the close area and the coroutine, ends here, so this
        // guard keeps a second call from popping the stack again; only SetupDefaults clears it.
        if (closing)
        {
            return;
        }
        closing = true;
        // Only extra buttons are destroyed; the stored default buttons stay for the next dialog.
        ClearButtonContainer(ModalPanelElements.YesButtonContainer, ModalPanelElements.yesButton);
        ClearButtonContainer(ModalPanelElements.NoButtonContainer, ModalPanelElements.noButton);
        ClearButtonContainer(ModalPanelElements.CancelButtonContainer, ModalPanelElements.cancelButton);

        // Restores the labels captured in SetupDefaults.
        ModalPanelElements.YesButtonText.text = yesButtonText;
        ModalPanelElements.NoButtonText.text = noButtonText;
        ModalPanelElements.CancelButtonText.text = cancelButtonText;

        mainModalElements.closeButton.gameObject.SetActive(true);
        mainModalPanelObject.SetActive (false);
		ModalPanelElements.customHeaderPanel.ClearViewList ();
        noCloseHandler = false;
        expandHorizontalContent = true;
        expandVerticalContent = false;
        mainModalElements.ModalCoverImage.sprite = mainModalElements.normalSprite;
        mainModalElements.ResetHeaderFont();
        ModalPanelElements.background.color = Color.white;


        // All listeners are removed so the next Show on this component does not add to old ones.
        ModalPanelElements.yesButton.onClick.RemoveAllListeners();
        ModalPanelElements.noButton.onClick.RemoveAllListeners();
        ModalPanelElements.cancelButton.onClick.RemoveAllListeners();
        ModalPanelElements.closeButton.onClick.RemoveAllListeners();
        ModalPanelElements.closeArea.onClick.RemoveAllListeners();

        if(borderless)
        {
            ModalPanelElements.header.gameObject.SetActive(true);
            ModalPanelElements.contentGroup.gameObject.SetActive(true);
            ModalPanelElements.modalCoverImage.enabled = true;

            if (borderlessContent != null)
            {
                Destroy(borderlessContent);
            }

            borderless = false;
        }
        // Pops the top entry so Instance and CurrentModalPanel see the dialog beneath.
        if(stackPanel.Count > 0)
        {
            stackPanel.Pop();
        }        
    }

    void ToggleButtonPanel(params UnityEngine.Events.UnityAction[] callbacks)
    {
        bool hasAtLeast = false;
        foreach (UnityEngine.Events.UnityAction callback in callbacks)
        {
            // True as soon as any one callback is non-null; with no callbacks the panel is hidden.
            hasAtLeast |= callback != null;
        }
        ModalPanelElements.buttonsPanel.gameObject.SetActive(hasAtLeast);

    }

    void ClearButtonContainer(Transform container, Button defaultButton)
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // the same while the loop runs.
        for (int i = 0; i < container.childCount; i++)
        {
            Button clearButton = container.GetChild(i).GetComponent<Button>();
            if (clearButton != defaultButton)
            {
                Destroy(clearButton.gameObject);
            }
        }
    }

    void ClearAllButtonsFromButtonContainer(Transform container)
    {
        for (int i = 0; i < container.childCount; i++)
        {
            Button clearButton = container.GetChild(i).GetComponent<Button>();
            if (clearButton != null)
            {
                Destroy(clearButton.gameObject);
            }
        }
    }
}
