/*
 * Runs a five-star rating prompt: each star click lights that star and every star before it, and
 * the rate button opens the store page only when enough stars are chosen.
 */
using UnityEngine;

public class RateAppView : MonoBehaviour {

	private const string ANDROID_BUNDLE_IDENTIFIER = "com.alvevo.angoria";
	private const int NUM_START_NEED_FOR_RATE = 3;

	public UnityEngine.UI.Button[] buttons = new UnityEngine.UI.Button[5];
	public UnityEngine.UI.Button rateButton;

	private int numStarsChoosed = 0;


	void Awake(){
		for(int i = 0; i< buttons.Length; i++){
			// j is copied on each pass so every listener keeps its own index rather than the
			// loop's final value.
			int j = i;
			buttons[i].onClick.AddListener(()=> ButtonClick(j));
		}
		rateButton.onClick.AddListener(()=> RateButtonClick());
	}

	private void ButtonClick(int indexButton){
		// The count is reset first, so clicking the star at index 2 gives a count of 3.
		HideAllStars ();
		for(int i = 0; i<=indexButton; i++){
			numStarsChoosed++;
			UnityEngine.UI.Image img = buttons[i].GetComponent<UnityEngine.UI.Image>();
			Color aux = img.color;
			aux.a = 1.0f;
			img.color = aux;
		}
	}

	public void RateButtonClick(){
		// More than three stars are needed: four or five mark the app as rated and open the store,
		// three or fewer do nothing.
		if(numStarsChoosed > NUM_START_NEED_FOR_RATE){
			AManager<PersistenceManager>.Instance.SetIsAppRatedInStore(true);

			// Android opens the store app's market link, while other platforms open the web store
			// page.
			switch(Application.platform)
			{
				case RuntimePlatform.Android:
					Application.OpenURL ("market://details?id=" + ANDROID_BUNDLE_IDENTIFIER);
					break;
				default:
					Application.OpenURL ("https://play.google.com/store/apps/details?id=" + ANDROID_BUNDLE_IDENTIFIER);
					break;
			}
		}
	}

	private void HideAllStars(){
		numStarsChoosed = 0;
		for(int i = 0; i<buttons.Length; i++){
			UnityEngine.UI.Image img = buttons[i].GetComponent<UnityEngine.UI.Image>();
			Color aux = Color.white;
			aux.a = 0.0f;
			img.color = aux;
		}
	}
}
