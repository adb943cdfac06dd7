// The scenes' own objects (engine content that is not written): what the game's code finds in them by tag or name.
using UnityEngine;
using UnityEngine.UI;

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

        // The village's Google Play Games sign-in button, its click joined to it as the scene joins it.
        if (scene == Constants.SceneName.VILLAGE)
        {
            GooglePlusButton google = Host.Build("GooglePlusButton", null, typeof(Button), typeof(GooglePlusButton)).GetComponent<GooglePlusButton>();
            google.GetComponent<Button>().onClick.AddListener(google.OnClick);
        }
    }
}
