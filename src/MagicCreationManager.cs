/*
 * Manages magic production recipes read from the "MagicProdEntryData" config and reacts to
 * production and resource events. Init loads the recipes. StartUp subscribes to ActivityManager's
 * finished-production event, which grants the recipe's reward, and to ResourceManager changes,
 * which refresh the create-magic badge when energy water, clock shards or sage leaves change.
 * Other code can look up the recipe an activity refers to, ask whether any recipe is affordable,
 * or open the acceleration UI for a recipe.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One weighted drop entry as read from the drop XML; MagicGiftsDropFactory maps its name to a
/// resource type.
/// </summary>
public class GiftDropInfo {

    public string name;
    public int weight;

}

public class MagicCreationManager : AManager<MagicCreationManager> {
    public List<MagicProdEntry> magicCreationData { get; private set; }
    private XMLLoader<MagicProdEntry> xmlLoader;
    private XMLLoader<MagicProdEntry> XmlLoader {
        get {
            if (xmlLoader == null) {
                xmlLoader = new XMLLoader<MagicProdEntry>();
            }
            return xmlLoader;
        }
    }

    private void MagicCreationFinished(ActivityType type, MagicProdEntry magicCreatedInfo) {
        AManager<ResourceManager>.Instance.AddRes(magicCreatedInfo.reward);
        AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
    }

    protected override void Init() {
        DDOnLoad.Add(gameObject);
        base.Init();
        LoadData();
    }

    protected void LoadData()
    {
        var xml = AManager<PersistenceManager>.Instance.LoadConfigFile("MagicProdEntryData");
        if (string.IsNullOrEmpty(xml))
        {
            return;
        }
        magicCreationData = XmlLoader.LoadFromString(xml);
    }

    public override void StartUp()
    {
        Subscribe();
    }

    public void AccelarateCreation() {
        // The running MAGIC_PRODUCTION activity's requireId is looked up as a recipe uniqueId.
        var activityData = AManager<ActivityManager>.Instance.GetActivityDataByType(ActivityType.MAGIC_PRODUCTION);
        AManager<UIManager>.Instance.ShowAccelerateMagicCreation(GetMagicProdInfoByUniqueId(activityData.requireId));
    }

    public void AccelarateCreation(string activityId) {
        AManager<UIManager>.Instance.ShowAccelerateMagicCreation(GetMagicProdInfoByUniqueId(activityId));
    }

    public MagicProdEntry GetMagicProdInfoByUniqueId(string magicUniqueId) {
        foreach (MagicProdEntry prodEntry in magicCreationData) {
            // Returns the first recipe with a matching id, or null when none matches.
            if (prodEntry.uniqueId == magicUniqueId) {
                return prodEntry;
            }
        }
        return null;
    }

    public bool IsCanCreateSomeMagic() {
        foreach (var singleMagicData in magicCreationData) {
            // Returns true as soon as UserHasResources accepts one recipe's cost list.
            if (AManager<ResourceManager>.Instance.UserHasResources(singleMagicData.cost)) {
                return true;
            }
        }
        return false;
    }

    public void Subscribe()
    {
        AddEventHandlers();
    }

    private void AddEventHandlers()
    {
        if (AManager<ActivityManager>.Exist)
        {
            // Removing each handler before adding it means repeated Subscribe calls don't stack
            // handlers.
            AManager<ActivityManager>.instance.onCreateMagicActivityFinish -= MagicCreationFinished;
            AManager<ActivityManager>.instance.onCreateMagicActivityFinish += MagicCreationFinished;
        }
        if (AManager<ResourceManager>.Exist)
        {
            AManager<ResourceManager>.Instance.onResChange -= OnResChange;
            AManager<ResourceManager>.Instance.onResChange += OnResChange;
        }
    }

    private void OnResChange(Resource res) {
        if (res.type == ResourceType.ENERGY_WATER 
         || res.type == ResourceType.SHARDS_OF_CLOCK 
         || res.type == ResourceType.SAGE_LEAVES) {

            AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
        }
    }
}
