// The engine's part of the start: what the first scene holds and the prefabs the game loads. Scenes and prefabs
// are engine content that is not written; this builds the plain objects the game's code looks up in them.
using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.UI.General;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    static int unnamed;

    /// <summary>Registers the prefabs that the start and its scenes load, creates the first scene's objects; GameControl then boots the game.</summary>
    public static void Start()
    {
        const string ui = "Prefabs/UI/", general = ui + "General/";
        Prefab<GoogleAnalyticsV3>("Prefabs/GoogleAnalytics/GAv3");
        ModalPanelElements modal = Prefab<ModalPanelElements>(general + "GeneralModalPanel");
        modal.yesButton.transform.SetParent(modal.YesButtonContainer, false);
        modal.noButton.transform.SetParent(modal.NoButtonContainer, false);
        modal.cancelButton.transform.SetParent(modal.CancelButtonContainer, false);
        modal.YesButtonText = modal.yesButton.GetComponentInChildren<Text>();
        modal.NoButtonText = modal.noButton.GetComponentInChildren<Text>();
        modal.CancelButtonText = modal.cancelButton.GetComponentInChildren<Text>();
        modal.banners[0].name = "Gift";
        Prefab<Text>(general + "MessagePanel");
        Prefab<Text>(general + "ErrorText");
        Prefab<TechWorksView>(general + "TechWorkContent");
        Prefab<MigrationWindow>(general + "MigrationDialogPanel");
        Child(Child(Build("BackgroundSubMenu", general + "BackgroundSubMenu"), "PanelBackground"), "ContentWrapper");
        Prefab<UIInfoPanel>(general + "MainInfoPanelTransparent");
        Prefab<LeagueView>(ui + "Rating/DailyLeagueRewards", typeof(BorderlessPanel)).showEverydayRewards = true;
        Prefab<LeagueView>(ui + "Rating/ToNextLeague");
        Prefab<TutorialDialogView>(ui + "Tutorial/DialogPanel");
        Prefab<HintRayCastBlocker>(ui + "Tutorial/HintPanel");
        Prefab<UserWelcomeView>(ui + "User/WelcomeContentPanel");
        Prefab<QuestDialogView>("Prefabs/StoryLine/UI/QuestDialogPanel", typeof(CanvasGroup));
        Prefab<QuestRewardView>("Prefabs/StoryLine/UI/QuestRewardsContent", typeof(BorderlessPanel));

        Prefab<Block>("Prefabs/Battle/BlockPrefab", typeof(Image));
        Prefab<Image>("Prefabs/Battle/CellBGPrefab");
        Prefab<BattleUnitsPanel>(ui + "Battle/PlayerUnitPanel");
        Prefab<BattleUnitsPanel>(ui + "Battle/EnemyUnitPanel");
        Prefab<UnitBattleView>(ui + "Battle/UnitBattleView", typeof(Button));
        Prefab<SpellPanel>(ui + "Battle/SpellPanel");
        Prefab<SpellButtonView>(ui + "Battle/SpellButtonPrefab", typeof(Button));
        Prefab<BattleRewardView>(ui + "Battle/BattleRewardViewPrefab", typeof(BorderlessPanel));
        foreach (string vfx in new[] { "BlowVFXPrefab", "SpellVFXPrefab", "SoulVFXPrefab", "DamageIndicationVFX", "ManaCounterVFX" })
            Child(Build(vfx, "Prefabs/Battle/VFX/" + vfx), "Label", typeof(Text));

        Build("Scenes", null, typeof(SceneObjects));
        SceneObjects.Create(Application.loadedLevelName);
        Build("GameControl", null, typeof(GameControl));
    }

    /// <summary>A prefab of T and the more components at the Resources path, or (path null) one that only a field refers to.</summary>
    public static T Prefab<T>(string path = null, params Type[] more) where T : Component
    {
        string name = path == null ? typeof(T).Name : path.Substring(path.LastIndexOf('/') + 1);
        return Build(name, path ?? "Host/" + name + ++unnamed, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();
    }

    /// <summary>A scene object (path null) or a prefab with the components, woken only once their fields are set.</summary>
    public static GameObject Build(string name, string path, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (path != null)
            EngineHost.RegisterPrefab(path, go);
        else
            go.SetActive(false);
        Add(go, components, 0);
        go.SetActive(true);
        return go;
    }

    /// <summary>A child object with the components, their fields set as in Build.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        return Node(parent, name, components, 0);
    }

    static GameObject Node(GameObject parent, string name, Type[] components, int depth)
    {
        GameObject child = new GameObject(name);
        child.AddComponent<RectTransform>();
        child.transform.SetParent(parent.transform, false);
        Add(child, components, depth);
        return child;
    }

    /// <summary>Each component, a button as the editor makes one (an image, a label child), its empty fields set.</summary>
    static void Add(GameObject go, Type[] components, int depth)
    {
        foreach (Type type in components)
        {
            Component component = go.GetComponent(type) ?? go.AddComponent(type);
            if (component is Button)
            {
                Add(go, new[] { typeof(Image) }, depth);
                Node(go, "Text", new[] { typeof(Text) }, depth);
            }
            Fill(component, depth);
        }
    }

    /// <summary>
    /// As a prefab's inspector holds them, each empty public field (and null array entry, five for an empty array) of
    /// the game's own classes gets a blank sprite named after it or a child object holding the field's component; a
    /// GameObject field named as a button holds a button, one named as a prefab a separate prefab of a resource view.
    /// </summary>
    static void Fill(Component component, int depth)
    {
        for (Type t = component.GetType(); depth < 3 && t.Assembly == typeof(GameControl).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                if (type != typeof(Sprite) && type != typeof(GameObject) && (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)))
                    continue;
                Array array = !field.FieldType.IsArray ? null : (Array)field.GetValue(component) ?? Array.CreateInstance(type, 5);
                if (array == null && field.GetValue(component) == null)
                    field.SetValue(component, Part(component.gameObject, field.Name, type, depth));
                for (int i = 0; array != null && i < array.Length; i++)
                    if (array.GetValue(i) == null)
                        array.SetValue(Part(component.gameObject, field.Name + i, type, depth), i);
                if (array != null)
                    field.SetValue(component, array);
            }
        }
    }

    static object Part(GameObject owner, string name, Type type, int depth)
    {
        if (type == typeof(Sprite))
            return new Sprite { name = name };
        Type[] holds = type != typeof(GameObject) ? new[] { type } : name.Contains("utton") ? new[] { typeof(Button) }
            : name.EndsWith("refab") ? new[] { typeof(ResourceView) } : new Type[0];
        GameObject go = name.EndsWith("refab") ? Build(name, "Host/" + name + ++unnamed, holds) : Node(owner, name, holds, depth + 1);
        return type == typeof(GameObject) ? go : type.IsInstanceOfType(go.transform) ? go.transform : go.GetComponent(type);
    }
}
