/*
 * Rolls random shop rewards from a weighted table read from the "DropResources" config file. Init
 * loads the table and sums every entry's maxCount into one total weight. DropResource uses that
 * total to pick an entry with odds in proportion to its maxCount, returning a copy. The
 * parameterless DropResources makes two to four such picks. The overload repeats that once per
 * unit of the entry's count, merging the results by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopDropFactory : MonoBehaviour
{
    private List<Resource> shopDropResources;

    private int entireWeight;

    /// <summary>
    /// Must run before any drop, since DropResource walks shopDropResources and reads entireWeight.
    /// </summary>
    public void Init()
    {
        LoadDropData();
    }

    public List<Resource> DropResources()
    {
        List<Resource> _resources = new List<Resource>();

        // The integer form of Random.Range excludes its upper bound, so this gives 2, 3 or 4
        // picks.
        int resourcesCount = Random.Range(2, 5);

        for (int i = 0; i < resourcesCount; i++)
        {
            Resource droppedResource = DropResource();
            if (droppedResource != null)
            {
                _resources.Add(droppedResource);
            }
        }

        return _resources;
    }

    public List<Resource> DropResources(ShopEntryData shopEntryData)
    {
        List<Resource> _resources = new List<Resource>();

        for (int i = 0; i < shopEntryData.count; ++i)
        {
            List<Resource> tmpResources = this.DropResources();
            foreach (Resource item in tmpResources)
            {
                AddResource(_resources, item);
            }
        }

        // Only an entry with a count of exactly 10 earns the extra spell.
        if (shopEntryData.count == 10)
        {
            AddResource(_resources, ExtraSpell(shopEntryData));
        }

        return _resources;
    }

    #region Private methods

    private void LoadDropData()
    {
        string shopDropResourcesText = AManager<PersistenceManager>.Instance.LoadConfigFile("DropResources");
        XMLLoader<Resource> loader = new XMLLoader<Resource>();
        shopDropResources = loader.LoadFromString(shopDropResourcesText);

        entireWeight = 0;
        // Weights 3, 5 and 2 give an entireWeight of 10.
        foreach (Resource resource in shopDropResources)
        {
            entireWeight += resource.maxCount;
        }
    }

    private Resource DropResource()
    {
        int weight = 0;

        // With weights 3, 5 and 2, a rand of 4 passes the first running total (3) and falls under
        // the second (8), so the second entry drops.
        int rand = Random.Range(0, entireWeight);

        foreach (Resource resource in shopDropResources)
        {
            weight += resource.maxCount;
            if (rand < weight)
            {
                return new Resource(resource);
            }
        }

        // Reached only when no running total exceeds rand, as with an empty table; the caller then
        // skips the pick.
        Utils.LogWarning("ShopDropFactory Error! DropResource() returned null! ");

        return null;
    }

    private void AddResource(List<Resource> resources, Resource droppedResource)
    {
        // The first resource of each type is stored as is, and later ones of that type add their
        // count into it.
        Resource foundResource = resources.Find(res => res.type == droppedResource.type);
        if (foundResource == null)
        {
            resources.Add(droppedResource);
        }
        else
        {
            foundResource.count += droppedResource.count;
        }
    }

    private Resource ExtraSpell(ShopEntryData shopEntryData)
    {
        List<ResourceType> allSpells = AManager<ResourceManager>.Instance.SpellTypes;
        int index = Random.Range(0, allSpells.Count);
        return new Resource(allSpells[index], 1);
    }

    #endregion
}
