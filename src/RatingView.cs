/*
 * Displays one leaderboard row: nick, rating and a position number whose parity picks alternating
 * row and text colors. The row can also open the team of the user it shows by fetching that user's
 * profile from the server.
 */
using UnityEngine;
using Battlehub.Utils;
using SimpleJSON;
using UnityEngine.UI;

public class RatingView : UIView<RatingEntry>
{
	public Color normalBackgroundColor = new Color(1f, 1f, 1f, 100f/255f);
	public Color evenBackgroundColor = new Color(144f/255f, 158f/255f, 180f/255f, 100f/255f);
	public Color normalTextColor = Color.black;
	public Color evenTextColor = Color.grey;
	public Text positionText;
	public Text nameText;
	public Text ratingText;
	private RatingEntry data;


	public override void SetData(RatingEntry data)
	{
		nameText.text = data.nick;
		ratingText.text = data.rating.ToString();
		this.data = data;
	}

	public void SetNumber(int number)
	{
		positionText.text = string.Format("{0}.", number);
		var image = GetComponent<Image>();
		// Even positions (2, 4, ...) use the even colors and odd ones the normal colors, which
		// gives striped rows.
		if (number % 2 == 0)
		{
			image.color = evenBackgroundColor;
			positionText.color = evenTextColor;
			nameText.color = evenTextColor;
			ratingText.color = evenTextColor;
		}
		else
		{
			image.color = normalBackgroundColor;
			positionText.color = normalTextColor;
			nameText.color = normalTextColor;
			ratingText.color = normalTextColor;
		}
	}

	public void ShowTeam()
	{
		// Uses the entry stored by SetData, so SetData must run first.
		AManager<ServerManager>.Instance.GetUserInfo(data.id, OnProfileResponce);
	}

	/// <summary>
	/// Opens the team view for the user whose profile was requested; a failed request opens nothing.
	/// </summary>
	private void OnProfileResponce(JSONNode responce, string error)
	{
		if (error != null)
			return;
		AnyUser magnat = AnyUser.Create(responce["response"].ToString());
		AManager<UIManager>.Instance.ShowUserTeam(magnat);
	}
}
