/*
 * Shows up to three lives as icons, read from ResourceManager. The add-life button is offered only
 * when no life is left. While the object is enabled, the icons refresh whenever a LIFE resource is
 * added.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LifeContainer : MonoBehaviour {
    public Image[] numLifeImages;
    public Button addLifeButton;
    public Button lifeInfoButton;

    public Sprite activeLifeIcon;

    void Start() {
        int lifeCount = AManager<ResourceManager>.Instance.Life;
        // Counts above 3 are capped at 3, so a Life of 5 fills icons 0 to 2; numLifeImages must
        // hold at least three images.
        if(lifeCount > 3)
            lifeCount = 3;

        for(int i = 0; i < lifeCount; i++) {
            numLifeImages[i].sprite = activeLifeIcon;
        }

        if(lifeCount == 0) {
            addLifeButton.onClick.AddListener(OnAddLifeClick);
        }
        else
            addLifeButton.gameObject.SetActive(false);
    }

    void Update() {
    }

    void OnEnable() {
        AManager<ResourceManager>.Instance.onResAdded += OnResAdded;
    }
    void OnDisable() {
        // Exist is checked first, so unsubscribing is skipped once the manager no longer exists.
        if(AManager<ResourceManager>.Exist) {
            AManager<ResourceManager>.Instance.onResAdded -= OnResAdded;
        }
    }

    private void OnResAdded(Resource res) {
        if(res.type != ResourceType.LIFE)
            return;

        int lifeCount = AManager<ResourceManager>.Instance.Life;
        if(lifeCount > 3)
            lifeCount = 3;

        for(int i = 0; i < lifeCount; i++) {
            numLifeImages[i].sprite = activeLifeIcon;
        }

        // Any added life hides the add button; this file only ever switches icons to the active
        // sprite, never back.
        addLifeButton.gameObject.SetActive(false);
    }

    public void OnLifeInfoClick() {
        AManager<UIManager>.Instance.ShowTooltip(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), ResourceType.LIFE, false);
    }

    void OnAddLifeClick() {

        var res = AManager<ResourceManager>.Instance;

        // Full lives make the click do nothing; otherwise the missing-life dialog opens.
        if(res.Life >= res.MaxLife)
            return;

        AManager<UIManager>.Instance.ShowMissingLife();
    }
}
