using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds and clears lists of views under a container.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Adds one copy of prefab per item under container and hands the item to its view.
    /// </summary>
    public static void CreateViewList<V, T>(this Transform container, GameObject prefab, List<T> data)
        where V : UIView<T>
    {
        foreach (T item in data)
        {
            GameObject view = Object.Instantiate(prefab);
            view.transform.SetParent(container, false);
            view.GetComponent<V>().SetData(item);
        }
    }

    /// <summary>
    /// Takes every child out of the container at once (a list built next starts at child 0) and destroys it; Destroy
    /// takes effect at the end of the frame.
    /// </summary>
    public static void ClearViewList(this Transform container)
    {
        foreach (Transform child in container)
        {
            child.SetParent(null);
            Object.Destroy(child.gameObject);
        }
    }

    public static void ClearViewListImmediate(this Transform container)
    {
        for (int i = container.childCount - 1; i >= 0; i--)
        {
            Object.DestroyImmediate(container.GetChild(i).gameObject);
        }
    }

    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }
}
