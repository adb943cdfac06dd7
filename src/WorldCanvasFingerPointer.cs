/*
 * Pointer moved to a world position; PayResQuest creates it from its Resources prefab.
 */
using UnityEngine;

public class WorldCanvasFingerPointer : MonoBehaviour
{

    public void Init(Vector2 pos)
    {
        transform.position = pos;
    }

    public static GameObject GetPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/FingerPointerPrefab");
    }
}
