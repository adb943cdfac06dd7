/*
 * Map button that loads the Metis district, whatever districtID is set, but only when the
 * StoryLineController knows that district and it is unlocked.
 */
using UnityEngine;

public class DistrictButton : MonoBehaviour
{
    public DistrictID districtID;

    public void OnClick()
    {
        District district = null;

        if (AManager<StoryLineController>.Instance.districts.TryGetValue(districtID, out district))
        {
            if (!district.Locked)
                AManager<GameControl>.Instance.LoadMetisDistrict();
        }
    }
}
