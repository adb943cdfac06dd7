// The scenes' own objects (engine content that is not written): what the game's code finds in them by tag or name.
using UnityEngine;

public class SceneObjects : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Created first (see Host), it builds the new scene's objects before the game's handlers look for them.</summary>
    private void OnLevelWasLoaded(int level)
    {
        Create(Application.loadedLevelName);
    }

    public static void Create(string scene)
    {
        Host.Build("OverlayCanvas", null, typeof(Canvas)).tag = "OverlayCanvas";
        Host.Build("Main Camera", null, typeof(Camera), typeof(CameraHint)).GetComponent<CameraHint>().hintMaterial = Resources.Load<Material>("Materials/HintMaterial");
        if (scene == Constants.SceneName.BATTLE)
        {
            Host.Build("BoardControllerMask", null).tag = "BoardControllerMask";
            Host.Build("BattleController", null, typeof(BattleController));
        }
        else if (scene == Constants.SceneName.STORY_LINE)
            Host.Child(Host.Child(Host.Build("Arena", null), "FingerWrapper"), "FingerPointer", typeof(Animator)).SetActive(false);
        else if (scene == Constants.SceneName.METIS_D)
            Host.Build("WorldCanvas", null, typeof(Canvas)).tag = "WorldCanvas";

        // The village's defence badge and Facebook stickers on its canvas, woken together once their fields are set.
        if (scene == Constants.SceneName.VILLAGE)
        {
            GameObject hud = GameObject.FindGameObjectWithTag("OverlayCanvas");
            hud.SetActive(false);
            Host.Child(hud, "DefenceCount", typeof(BadgeCount)).tag = Constants.Tags.DEFENCE_COUNT;
            Host.Child(hud, "FBLikeSticker", typeof(FBLikeStickerView));
            Host.Child(hud, "FBFirstLoginSticker", typeof(FBFirstLoginStickerView));
            hud.SetActive(true);
        }
    }
}
