/*
 * Draws a circular or rectangular hint overlay by passing every rendered camera frame through
 * hintMaterial, whose shader parameters the setters fill in.
 */
using UnityEngine;

public class CameraHint : MonoBehaviour 
{
    public Material hintMaterial;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, hintMaterial);
    }

	public void SetPositionAndRadius(Vector3 position)
    {
        SetPositionAndRadius(position, 2.0f);
    }

    public void SetPositionAndRadius(Vector3 position, float scale)
    {
        // Shape 0 selects the circle, and position.z carries the radius.
        hintMaterial.SetInt("_Shape", 0);
        hintMaterial.SetFloat("_XCoord", position.x);
        hintMaterial.SetFloat("_YCoord", position.y);
        hintMaterial.SetFloat("_Radius", position.z);
        hintMaterial.SetFloat("_Scale", scale);
    }

    public void SetScale(float scale)
    {
        hintMaterial.SetFloat("_Scale", scale);
    }

    public void SetRect(Rect rect)
    {
        // Shape 1 selects the rectangle, with width in _Radius, height in _SRadius and the scale
        // reset to 1.
        hintMaterial.SetInt("_Shape", 1);
        hintMaterial.SetFloat("_XCoord", rect.x);
        hintMaterial.SetFloat("_YCoord", rect.y);
        hintMaterial.SetFloat("_Radius", rect.width);
        hintMaterial.SetFloat("_SRadius", rect.height);
        hintMaterial.SetFloat("_Scale", 1.0f);
    }
}
