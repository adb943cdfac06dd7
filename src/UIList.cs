/*
 * Keeps an ordered list of views, each tied by its Button to its index, plus a map from each
 * view's data to the view. A button click calls OnClick with that index, which raises
 * onChangedListEntry with the entry's data and then records the index. Choose, First and
 * ChooseAvaliable go through the same path, and RemoveEntry rebinds the remaining buttons so their
 * indices stay consecutive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIList<T, V> where T : new() where V : UIView<T>
{
    public delegate void ChangedListEntry(T entry);

    public event ChangedListEntry onChangedListEntry;

    protected virtual void OnChangedListEntry(T entry)
    {
        ChangedListEntry tmp = onChangedListEntry;
        if (tmp != null)
        {
            tmp(entry);
        }
    }

    /// <summary>
    /// Stores each bound delegate so the same instance can later be passed to RemoveListener.
    /// </summary>
    readonly Dictionary<V, UnityAction> callbacks = new Dictionary<V, UnityAction>();
    readonly Dictionary<T, V> dataViewDictionary = new Dictionary<T, V>();
    List<V> entries;

    public int CurrentIndexEntry
    {
        get { return currentIndexEntry; }
    }

    int currentIndexEntry = -1;

    public void SetupList(List<V> entries)
    {
        ClearList();
        AddToList(entries);
    }

    public void AddToList(List<V> entries)
    {
        if (this.entries == null) this.entries = new List<V>();
        if (entries == null) return;
        var startEntrySize = this.entries.Count;
        for (var i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            // Indices continue after the views already held, e.g. adding 2 views to 3 gives 3 and
            // 4.
            var entryPosition = i + startEntrySize;
            var button = entry.GetComponent<Button>();
            if (button == null)
            {
                Utils.LogWarning("List entry has no button!");
                // A view without a Button gets no callback or map entry but is still added to the
                // list below.
                continue;
            }
            callbacks.Add(entry, () => OnClick(entryPosition));
            button.onClick.AddListener(callbacks[entry]);
            // Dictionary.Add throws when the same view or the same data is added twice.
            dataViewDictionary.Add(entry.Data, entry);
        }
        this.entries.AddRange(entries);
    }

    public void ClearList()
    {
        if (entries == null) return;
        if (entries.Count <= 0) return;
        foreach (var entry in entries)
        {
            if (!callbacks.ContainsKey(entry)) continue;
            var button = entry.GetComponent<Button>();
            button.onClick.RemoveListener(callbacks[entry]);
        }
        entries.Clear();
        callbacks.Clear();
        dataViewDictionary.Clear();
    }

    public void First()
    {
        OnClick(0);
    }

    public void ChooseAvaliable()
    {
        // With one entry, that entry is chosen. An index past the end falls back to the last
        // entry; otherwise the current index is chosen again.
        if (entries.Count == 1)
        {
            OnClick(0);
        }
        else if (currentIndexEntry >= entries.Count)
        {
            OnClick(entries.Count - 1);
        }
        else
        {
            OnClick(currentIndexEntry);
        }
    }

    public void Choose(int index)
    {
        OnClick(index);
    }

    public void Choose(T data)
    {
        if (data == null)
        {
            First();
            return;
        }
        if (dataViewDictionary == null)
        {
            First();
            return;
        }
        if (!dataViewDictionary.ContainsKey(data))
        {
            First();
            return;
        }
        var desiredEntry = dataViewDictionary[data];
        var desiredEntryIndex = entries.IndexOf(desiredEntry);
        if (desiredEntryIndex < 0)
        {
            First();
            return;
        }
        OnClick(desiredEntryIndex);
    }

    public void RemoveEntry(T data, V view)
    {
        entries.Remove(view);
        callbacks.Remove(view);
        dataViewDictionary.Remove(data);
        // Every remaining button is rebound to its new position, e.g. after index 1 of 3 is
        // removed, the former index 2 raises OnClick(1).
        for (var i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            var entryPosition = i;
            var button = entry.GetComponent<Button>();
            if (button == null)
            {
                Utils.LogWarning("List entry has no button!");
                continue;
            }
            button.onClick.RemoveListener(callbacks[entry]);
            callbacks[entry] = () => OnClick(entryPosition);
            button.onClick.AddListener(callbacks[entry]);
        }
    }

    public void ChangeEntry(T oldData, T newData)
    {
        // Assigning before removing keeps the view when both data values are equal, since the
        // removal is then skipped.
        dataViewDictionary[newData] = dataViewDictionary[oldData];
        if (!newData.Equals(oldData))
        {
            dataViewDictionary.Remove(oldData);
        }
    }

    public V GetView(T data)
    {
        return dataViewDictionary[data];
    }

    public List<V> GetViews()
    {
        return entries;
    }

    protected void OnClick(int entryIndex)
    {
        if (entries == null) return;
        if (entries.Count <= 0)
        {
            // With no entries, the event gets new T() when default(T) is null, as for classes, and
            // default(T) otherwise.
            OnChangedListEntry(default(T) == null ? new T() : default(T));
            return;
        }
        if (entryIndex < 0) return;
        OnChangedListEntry(entries[entryIndex].Data);
        // The index is stored after the event, so handlers still read the previous
        // CurrentIndexEntry. An index at or past Count throws from the list indexer.
        currentIndexEntry = entryIndex;
    }
}
