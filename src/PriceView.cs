/*
 * Feeds a resource list to ResourcesBuilder. SetData wraps the list swap in OnDisable and
 * OnEnable, so the shown items are rebuilt from the new list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PriceView : ResourcesBuilder {
    private List<Resource> resources;
    protected override List<Resource> Resources { get { return resources; } }

    public void SetData(List<Resource> data) {
        OnDisable();

        this.resources = data;

        OnEnable();
    }
    public void Disable() {
        OnDisable();
    }
}
