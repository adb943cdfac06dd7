/*
 * Map marker whose sprite is set to an enabled or a disabled image by Init.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour
{
    public SpriteRenderer currentImage;

    public Sprite enableSprite;

    public Sprite disableSprite;
    
    public void Init(bool enable)
    {
        currentImage.sprite = enable ? enableSprite : disableSprite;
    }
}
