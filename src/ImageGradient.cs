/*
 * Gives an Image its own copy of a gradient material and pushes leftColor and rightColor to the
 * copy's _Color and _Color2 every frame, in edit mode as well as play mode.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class ImageGradient : MonoBehaviour
{
    Image image;

    /// <summary>
    /// Instance materials will be created from this material
    /// </summary>
    public Material material;

    /// <summary>
    /// New instance material
    /// </summary>
    Material Material
    {
        // Each read makes a new copy that is hidden and not saved with the scene.
        get
        {
            return new Material(material)
            {
                hideFlags = HideFlags.HideAndDontSave
            };
        }
    }

    public Color leftColor;
    public Color rightColor;

    void Awake()
    {
        image = GetComponent<Image>();
        if (!Application.isPlaying) return;
        SetMaterial();
    }

    void OnEnable()
    {
        // Awake sets the material in play mode and OnEnable sets it in edit mode.
        if (Application.isPlaying) return;
        SetMaterial();
    }

    void SetMaterial()
    {
        image.material = Material;
    }

    void Update()
    {
        if (material == null)
            return;
        image.material.SetColor("_Color", leftColor);
        image.material.SetColor("_Color2", rightColor);
    }
}
