using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one ResourceView per entry of Resources while enabled; disabling removes them.
/// </summary>
public abstract class ResourcesBuilder : UIBuilder
{
    protected abstract List<Resource> Resources { get; }

    protected void OnEnable()
    {
        if (Resources == null)
            return;

        container.CreateViewList<ResourceView, Resource>(viewPrefab, Resources);
    }

    protected void OnDisable()
    {
        container.ClearViewList();
    }
}
