/*
 * Fills one list row for a user: SetData shows the name and builds an avatar sprite from the
 * user's texture, while SetNumber writes the position label and picks the row colours. Odd and
 * even numbers alternate between the two colour pairs, and ratingText is optional everywhere it is
 * used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FBUnitView : UIView<FBUserInfo> {
	public Text positionText;
    public Text nameText;
    public Image avatarHolder;
    public Text ratingText;

    protected FBUserInfo data;

    public Color normalBackgroundColor = new Color(1f, 1f, 1f, 0.3921569f);
    public Color evenBackgroundColor = new Color(0.5647059f, 0.6196079f, 0.7058824f, 0.3921569f);

    public Color normalTextColor = Color.black;
    public Color evenTextColor = Color.grey;

	public override void SetData (FBUserInfo data) {
		nameText.text = data.Name;

		var avatarInfo = data.AvatarTexture;
		var avatarRectTransform = avatarHolder.GetComponent<RectTransform>();
		avatarRectTransform.anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
		avatarRectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// The sprite covers the whole texture with a centred pivot, and the holder's position and
		// scale are reset first so earlier changes don't carry over.
		avatarHolder.sprite = Sprite.Create(avatarInfo, new Rect(0.0f, 0.0f, avatarInfo.width, avatarInfo.height), new Vector2(0.5f, 0.5f));
		this.data = data;
   	}

	public void SetNumber(int number) {
        positionText.text = String.Format("{0}.", number);

        var image = GetComponent<Image>();
        // Even positions take the even colours: rows 1, 2, 3 get normal, even, normal.
        if (number % 2 == 0)
        {
            image.color = evenBackgroundColor;
            positionText.color = evenTextColor;
            nameText.color = evenTextColor;
            if (ratingText != null)
            {
                ratingText.color = evenTextColor;
            }
        }
        else
        {
            image.color = normalBackgroundColor;
            positionText.color = normalTextColor;
            nameText.color = normalTextColor;
            if (ratingText != null)
            {
                ratingText.color = normalTextColor;
            }
        }
	}

    public void SetRating(int number)
    {
        if(ratingText != null)
        {
            ratingText.text = "" + number;
        }
    }
}
