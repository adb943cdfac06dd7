/*
 * Popup that shows a resource's sprite and "+count", falling back to the DIAMOND sprite when the
 * asset store has none for that type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceIndication : MonoBehaviour
{
    public SpriteRenderer image;
    public Text amount;

    public void Init(Resource res)
    {
        Sprite s = AManager<AngoriaAssetsStore>.Instance.GetResSpriteByType(res.type);

        if (s == null)
        {
            s = AManager<AngoriaAssetsStore>.Instance.GetResSpriteByType(ResourceType.DIAMOND);
        }

        image.sprite = s;

        // For example, count 25 shows "+25".
        amount.text = "+" + res.count;
    }

    public static GameObject GetPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/District/VFX/ResourceIndicationVFX");
    }
}
