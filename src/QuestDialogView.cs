/*
 * Shows a dialog line by line. SetData splits the text on '|' into pages, shows the first page and
 * starts a fade-in. Each press of nextButton advances one page. After the last page, the view
 * fades out, calls the end callback and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuestDialogView : MonoBehaviour
{
	public Image avatar;
	public Text nameText;
	public Text messageText;
	public Text continueText;
	public Image image;
	public Button nextButton;

	public Sprite[] npcSprites;

	public float timeFadeIn = 0.5f;
	public float timeFadeOut = 0.25f;

	private string[] contentTextArray;
	/// <summary>
	/// Index of the page currently shown in contentTextArray.
	/// </summary>
	private int currentTextIdx;

	public void SetData(DistrictPointDialogInfo info, UnityEngine.Events.UnityAction endCallback)
	{
		// With no content id, a built-in text is used and paged the same way.
		if (info.content == StoryTxt.NONE)
		{
			contentTextArray = "Ни страны, ни погоста|не хочу выбирать.|На Васильевский остров|я приду умирать.|Твой фасад темно-синий|я впотьмах не найду.|между выцветших линий|на асфальт упаду.".Split('|');

		}
		else
		{
			contentTextArray = LocaleManager.Instance.StoryText(info.content).Split('|');
		}
		currentTextIdx = 0;
		avatar.sprite = GetAvatar (info.npcSpriteName);
		avatar.SetNativeSize();
		nameText.text = LocaleManager.Instance.StoryText(info.title);
		UpdateText();
		// The callback is captured here and only called after the last page.
		nextButton.onClick.AddListener(() => {
			StartCoroutine(ClickCallback(endCallback));
		});
		StartCoroutine (FadeIn ());
		currentTextIdx = 0;

	}

	IEnumerator ClickCallback(UnityEngine.Events.UnityAction endCallback)
	{
		// Increments before checking, so with three pages the third press starts the fade-out.
		currentTextIdx++;

		if (currentTextIdx >= contentTextArray.Length)
		{
			yield return StartCoroutine(FadeOut());
			if (endCallback!=null)
			{
				endCallback();
			}
			Destroy(gameObject);
		}
		else
		{
			UpdateText();
		}
	}

	void UpdateText()
	{
		messageText.text = contentTextArray[currentTextIdx];
	}

	IEnumerator FadeIn()
	{
		yield return null;
		// Needs a CanvasGroup on the same object; the first frame is skipped before fading.
		var cg = GetComponent<CanvasGroup>();
		float time = 0;
		while(time <= timeFadeIn) {
			// Alpha follows elapsed time over timeFadeIn, stepped by Time.smoothDeltaTime.
			cg.alpha = Mathf.Lerp(0, 1, time/timeFadeIn);
			time += Time.smoothDeltaTime;
			yield return null;
		}
	}

	IEnumerator FadeOut()
	{
		yield return null;
		var cg = GetComponent<CanvasGroup>();
		float time = 0;
		while(time <= timeFadeOut) {
			cg.alpha = Mathf.Lerp(1, 0, time/timeFadeOut);
			time += Time.smoothDeltaTime;
			yield return null;
		}
	}

	// If nothing found - return 0 object
	private Sprite GetAvatar(string npcName)
	{
		foreach (var sprite in npcSprites) {
			// The name must equal the sprite name exactly, case included.
			if (npcName.Equals (sprite.name)) {
				return sprite;
			}
		}
		return npcSprites [0];
	}
}
