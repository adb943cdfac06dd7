/*
 * Picks a random gift resource by weight. Init reads the "CreateMagicDrop" config and turns each
 * entry into a one-unit Resource of energy water, clock shards or sage leaves, with the entry's
 * weight stored in maxCount, and sums the weights. DropResource then draws a number against the
 * running total of those weights.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicGiftsDropFactory : MonoBehaviour {


    private List<Resource> giftDropsInfos = new List<Resource>();
    private int entireWeight;

    public void Init() {
        LoadDropData();
    }

    public Resource DropResource() {
        float totalWeight = 0f;
        // Random.Range on ints excludes the maximum. With weights 5, 3 and 2 (total 10), draws 0–4
        // give the first entry, 5–7 the second and 8–9 the third.
        int rndWeightValue = Random.Range(0, entireWeight);
        foreach (Resource giftDropInfo in giftDropsInfos) {
            totalWeight += giftDropInfo.maxCount;
            if (rndWeightValue < totalWeight) {
                // A new Resource is built from the entry, so the caller does not receive the
                // table's own object.
                return new Resource(giftDropInfo);
            }
        }
        Utils.LogWarning("MagicGiftsDropFactory Error! DropResource() returned null! ");
        // Reached when the table is empty or every weight is zero.
        return null;
    }

    void LoadDropData() {
        var dropInfoLoader = new XMLLoader<GiftDropInfo>();
        string dropDataXml = AManager<PersistenceManager>.Instance.LoadConfigFile("CreateMagicDrop");

        if (string.IsNullOrEmpty(dropDataXml)) {
            return;
        }

        var giftDropInfos = dropInfoLoader.LoadFromString(dropDataXml);
        if (giftDropInfos == null) {
            Debug.LogError("Unable to load magic gifts drop data!");
            return;
        }
        entireWeight = 0;
        foreach (var giftDropInfo in giftDropInfos) {
            ResourceType resType = ResourceType.NONE;
            
            // Names not listed here keep ResourceType.NONE, but their weight still counts toward
            // the total.
            switch (giftDropInfo.name) {
                case "energyWater":
                    resType = ResourceType.ENERGY_WATER;
                    break;
                case "shardsOfClock":
                    resType = ResourceType.SHARDS_OF_CLOCK;
                    break;
                case "sageLeaves":
                    resType = ResourceType.SAGE_LEAVES;
                    break;
            }
            giftDropsInfos.Add(new Resource(resType, 1, giftDropInfo.weight));
            entireWeight += giftDropInfo.weight;
        }
    }
}
