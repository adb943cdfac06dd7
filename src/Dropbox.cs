/*
 * Drop-down selector over key and value pairs. Enabling it creates an overlay under the current
 * canvas; disabling it destroys the overlay and clears the entries, so entries are added while it
 * is enabled. Opening the list rebuilds one item per entry. Selection is tracked by position in
 * the dictionary's enumeration order, which Select, GetCurrentItem and the item clicks all share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Dropbox : MonoBehaviour
{
    public Button openButton;
    public Text label;
    public GameObject dropBoxOverlayPrefab;
    public GameObject itemPrefab;
    public int currentItem;

    readonly Dictionary<string, string> entries = new Dictionary<string, string>();
    GameObject dropBoxOverlay;
    RectTransform scrollPanel;

    void OnEnable()
    {
        Init();
    }

    void OnDisable()
    {
        openButton.onClick.RemoveListener(ToggleList);
        entries.Clear();
        Destroy(dropBoxOverlay);
    }

    void Init()
    {
        openButton.onClick.AddListener(ToggleList);

        dropBoxOverlay = Instantiate(dropBoxOverlayPrefab);
        dropBoxOverlay.transform.SetParent(AManager<UIManager>.Instance.CurrentCanvas.transform, false);
        dropBoxOverlay.GetComponent<Button>().onClick.AddListener(ToggleList);
        scrollPanel = dropBoxOverlay.transform.GetChild(0).GetComponent<RectTransform>();
    }

    void ToggleList()
    {
        dropBoxOverlay.SetActive(!dropBoxOverlay.activeSelf);
        if (dropBoxOverlay.activeSelf)
        {
            scrollPanel.ClearViewList();
            var counter = 0;
            foreach (var entryPair in entries)
            {
                var item = Instantiate(itemPrefab);
                item.GetComponent<Text>().text = entryPair.Value;
                // Copies are taken on each pass so each click handler keeps its own index and
                // value, not the last ones the loop reached.
                var currentItemIndex = counter;
                var currentItemValue = entryPair.Value;
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Select(currentItemIndex);
                    label.text = currentItemValue;
                    ToggleList();
                });

                item.transform.SetParent(scrollPanel, false);

                counter++;
            }

            var pos = transform.GetComponent<RectTransform>();
            // The panel is parented to this control for a moment so its position and width are set
            // in the control's space. With a centred pivot, rect.y is minus half the height, so
            // height 40 and 3 entries give y = -120. The panel then moves back under the overlay,
            // keeping its world position.
            scrollPanel.SetParent(transform, false);
            scrollPanel.anchoredPosition = new Vector2(0, 2f * pos.rect.y * entries.Count);

            scrollPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pos.rect.width);
            scrollPanel.SetParent(dropBoxOverlay.transform, true);
            dropBoxOverlay.transform.SetAsLastSibling();
        }
    }

    public void Select(int item)
    {
        // Out-of-range indices are ignored, leaving currentItem and the label unchanged.
        if (item < 0) return;
        if (item >= entries.Count) return;
        var counter = 0;
        foreach (var entryPair in entries)
        {
            if (counter == item)
            {
                currentItem = counter;
                label.text = entryPair.Value;
                break;
            }
            counter++;
        }
    }

    public KeyValuePair<string, string> GetCurrentItem()
    {
        var counter = 0;
        foreach (var entryPair in entries)
        {
            if (currentItem == counter) return entryPair;
            counter++;
        }
        // An empty pair is returned when currentItem matches no entry.
        return new KeyValuePair<string, string>(string.Empty, string.Empty);
    }

    public void AddEntry(string key, string value)
    {
        // Duplicate keys are ignored, so the first value stays.
        if (entries.ContainsKey(key)) return;
        entries.Add(key, value);
    }

    public void Clear()
    {
        entries.Clear();
    }
}
