/*
 * Shows enableSprite for true and disableSprite for false on the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleImage : UIView<bool>
{
    public Image image;

    public Sprite enableSprite;
    public Sprite disableSprite;

    public override void SetData(bool data)
    {
        image.sprite = data ? enableSprite : disableSprite;
    }
}
