// The engine's part of the start: what the first scene holds and the prefabs the game loads. Scenes and prefabs
// are engine content that is not written; this builds the plain objects the game's code looks up in them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>Registers the prefabs and creates the first scene's objects; GameControl then boots the game.</summary>
    public static void Start()
    {
        Prefab("Prefabs/GoogleAnalytics/GAv3", typeof(GoogleAnalyticsV3));
        Prefab("Prefabs/UI/General/GeneralModalPanel", typeof(ModalPanelElements));
        Child(Child(Prefab("Prefabs/UI/General/BackgroundSubMenu"), "PanelBackground"), "ContentWrapper");
        Prefab("Prefabs/UI/General/MainInfoPanelTransparent", typeof(UIInfoPanel));
        Prefab("Prefabs/UI/Tutorial/DialogPanel", typeof(TutorialDialogView));
        Prefab("Prefabs/UI/Tutorial/HintPanel", typeof(HintRayCastBlocker));

        Prefab("Prefabs/Battle/BlockPrefab", typeof(Image), typeof(Block)).GetComponent<Block>().sprites = new Sprite[5];
        Prefab("Prefabs/Battle/CellBGPrefab", typeof(Image));
        Prefab("Prefabs/UI/Battle/PlayerUnitPanel", typeof(BattleUnitsPanel));
        Prefab("Prefabs/UI/Battle/EnemyUnitPanel", typeof(BattleUnitsPanel));
        Prefab("Prefabs/UI/Battle/UnitBattleView", typeof(Button), typeof(UnitBattleView));
        Prefab("Prefabs/UI/Battle/SpellPanel", typeof(SpellPanel));
        Prefab("Prefabs/UI/Battle/SpellButtonPrefab", typeof(Button), typeof(SpellButtonView));
        Prefab("Prefabs/UI/Battle/BattleRewardViewPrefab", typeof(BattleRewardView), typeof(BorderlessPanel));
        foreach (string vfx in new[] { "BlowVFXPrefab", "SpellVFXPrefab", "SoulVFXPrefab", "DamageIndicationVFX", "ManaCounterVFX" })
            Child(Prefab("Prefabs/Battle/VFX/" + vfx), "Label", typeof(Text));

        Build("Scenes", null, typeof(SceneObjects));
        SceneObjects.Create(Application.loadedLevelName);
        Build("GameControl", null, typeof(GameControl));
    }

    /// <summary>A prefab at the Resources path with the components, their empty object fields set as an inspector would.</summary>
    static GameObject Prefab(string path, params Type[] components)
    {
        return Build(path.Substring(path.LastIndexOf('/') + 1), path, components);
    }

    /// <summary>A scene object (path null) or a prefab, woken only once its fields are set.</summary>
    public static GameObject Build(string name, string path, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (path != null)
            EngineHost.RegisterPrefab(path, go);
        else
            go.SetActive(false);
        foreach (Type type in components)
            Fill(go.AddComponent(type), 0);
        go.SetActive(true);
        return go;
    }

    /// <summary>A child object with the components, their empty object fields set as in Build.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name);
        child.AddComponent<RectTransform>();
        child.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
            Fill(child.AddComponent(type), 0);
        return child;
    }

    /// <summary>Each empty public GameObject or component field of the game's own classes gets a child holding it.</summary>
    static void Fill(Component component, int depth)
    {
        for (Type t = component.GetType(); depth < 3 && t.Assembly == typeof(GameControl).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null || type.IsAbstract || (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)))
                    continue;
                GameObject child = Child(component.gameObject, field.Name);
                Component value = type.IsInstanceOfType(child.transform) ? child.transform : type == typeof(GameObject) ? null : child.AddComponent(type);
                field.SetValue(component, value == null ? child : value);
                if (value != null)
                    Fill(value, depth + 1);
            }
        }
    }
}
