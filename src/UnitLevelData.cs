/*
 * Describes the stats and costs of one level and rank step of a unit type, read from XML as part
 * of UnitTypeData.levelData.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UnitLevelData
{
    #region Properties

    public virtual int level { get; set; }

    public virtual int rank { get; set; }

    public virtual float minDamage { get; set; }

    public virtual float maxDamage { get; set; }

    public virtual float health { get; set; }

    public virtual float armor { get; set; }

    /// <summary>
    /// UnitManager.CanHireUnit checks only the first entry of this list when deciding whether a
    /// hire is affordable.
    /// </summary>
    public virtual List<Resource> cost { get; set; }

    public virtual int durationInSec { get; set; }

    public virtual List<Resource> instantCost { get; set; }

    public virtual int respect { get; set; }

    #endregion

    #region Functions

    /// <summary>
    /// Looks for the diamond entry in instantCost and returns a new Resource built from it, not the
    /// list's own object.
    /// </summary>
    public Resource InstantDiamonds
    {
        get
        {
            const int ANTI_RUSH_CONST_HIREDIAMONDS = 9999;

            var resource = instantCost.Find((it) => { return it.type == ResourceType.DIAMOND; });
            // Without a diamond entry the price becomes 9999 diamonds.
            if (resource == null)
                return new Resource(ResourceType.DIAMOND, ANTI_RUSH_CONST_HIREDIAMONDS);
            else
                return new Resource(resource);
        }
    }

    #endregion
}
