using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Bubble : MonoBehaviour {

    public Image bubbleImage;
    public Button onClickAction;

    public static Bubble CreateBubble(Sprite bubbleSprite, UnityAction action = null)
    {
        // Init runs on a new instance of the prefab, since listeners added at run time are not
        // copied when an object is instantiated; callers place the returned bubble's object.
        GameObject bubblePrefab = GetPrefab();
        Bubble bubble = Instantiate(bubblePrefab).GetComponent<Bubble>();
        bubble.Init(bubbleSprite, action);
        return bubble;
    }

    public static GameObject GetPrefab()
    {
        return Resources.Load<GameObject>("Prefabs/StoryLine/UIBubble");
    }

    public void Init(Sprite bubbleSprite, UnityAction action)
    {
        bubbleImage.sprite = bubbleSprite;

        // Old listeners are cleared so that re-initialising replaces the click action instead of
        // stacking another.
        onClickAction.onClick.RemoveAllListeners();
        if (action != null)
            onClickAction.onClick.AddListener(action);
    }

    void OnDestroy ()
    {
        onClickAction.onClick.RemoveAllListeners();
    }
}
