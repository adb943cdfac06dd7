/*
 * Shows a count or a short text on a badge, and hides the badge by clearing its text and making
 * its background transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCount : MonoBehaviour
{
    public Image bgImage;
    public Text textComp;

    private Color initBgColor;
   
    void Awake()
    {
        // The colour set on the Image is kept so SetNumber and SetSimbol can restore it.
        initBgColor = bgImage.color;
        textComp.text = string.Empty;
        bgImage.color = Color.clear;
    }

    public void SetNumber(int count)
    {
        if (count <= 0)
        {
            textComp.text = string.Empty;
            bgImage.color = Color.clear;
        }
        else
        {
            bgImage.color = initBgColor;
            textComp.text = count.ToString();
        }
    }

    public void SetSimbol(string simbol)
    {
        bgImage.color = initBgColor;
        textComp.text = simbol;
    }
}
