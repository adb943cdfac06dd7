/*
 * Shows one unit card on the PvP screen with class, rank and large image; enemy cards play
 * staggered show animations, and player cards offer a button that cycles through the player's
 * units of the same class. Two image slots, A and B, swap on each cycle so the new unit animates
 * in while the old one animates out. Settings come through static fields that the panel sets
 * before the views are built, because SetData reads them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class PvpUnitView : UIView<UnitData> {
	public Image classIcon;
	public Image rankIcon;
	public Text rankText;
	public Text classText;
	public Button nextUnitButton;
	public Image unitImageA;
	public Image unitImageB;

	public GameObject unitImageACont;
	public GameObject unitImageBCont;
	public GameObject infoPanel;

	private UnitData data;
	public override UnitData Data {
		get {
			return data;
		}
	}

	/// <summary>
	/// Sprite names whose large image is mirrored horizontally.
	/// </summary>
	private static string[] imagesToFlip = new string[] {"01_bombardier_red", "02_smith_red", "01_wizard_violet", "02_gipsy_violet", "01_archer_yellow"};
	public bool isEnemy = false;
	private Transform parentToSet;

	public static bool isEnemyParam;
	public static Transform nextButtonParentParam;
	public static int unitIndex;

	public override void SetData(UnitData data) {
		if (data == null || data.IsSoul) return;
		if (data.Type == null) {
			Debug.LogError("No unit type");
			return;
		}

		// The flag is copied from the static at the time of the call, so it reflects whatever the
		// caller set just before creating or refreshing this view.
		isEnemy = isEnemyParam;
		classText.text = LocaleManager.Instance.Text(data.Type.name);
		unitImageA.sprite = AngoriaAssetsStore.Instance.GetHireUnitBigAvatar(data.Type.iconSpriteName, true);
		rankText.text = data.Level.ToString();
		rankIcon.sprite = AngoriaAssetsStore.Instance.GetPvpRankUnitSprite(data.RankString);
		classIcon.sprite = AngoriaAssetsStore.Instance.GetUnitClassSprite(data.Type.type);
		
		if (imagesToFlip.Any(s => s.Equals(data.Type.iconSpriteName))) {
			unitImageA.rectTransform.localScale = new Vector3(-1.0f, 1.0f);
		} else {
			unitImageA.rectTransform.localScale = new Vector3(1.0f, 1.0f);
		}
		
		// The delay is computed before unitIndex is increased, so the first three enemy cards
		// start showing at 0, 0.15 and 0.3 seconds.
		if (isEnemy) {
			nextUnitButton.gameObject.SetActive(false);
			infoPanel.GetComponent<Animator>().Play("InfoShowing", -1, 0.0f);
			unitImageACont.GetComponent<Animator>().Play("Hiding", -1, 1.0f);
			StartCoroutine(ShowEnemyUnitCoroutine());

			unitImageB.color = new Color(1, 1, 1, 0);
			unitIndex++;
		}
		this.data = data;
		// The parent is kept here and used one frame after Start to move the next button.
		parentToSet = nextButtonParentParam;
	}

	IEnumerator ShowEnemyUnitCoroutine() {
		yield return new WaitForSeconds(unitIndex * 0.15f);
		unitImageACont.GetComponent<Animator>().Play("Showing", -1, 0.0f);
	}

	void Start() {
		StartCoroutine(NextButtonCouroutineHelper());
		if (!isEnemy) {
			unitImageB.color = new Color(1, 1, 1, 0);
		}
	}

	IEnumerator NextButtonCouroutineHelper() {
		// Only player cards move their button, and only after one frame has passed.
		yield return null;

		if (!isEnemy && parentToSet != null) {
			nextUnitButton.GetComponent<RectTransform>().SetParent(parentToSet, true);
		}
	}

	void OnEnable() {
		nextUnitButton.onClick.AddListener(OnNextUnitClick);
	}

	void OnDisable () {
		// All listeners are dropped here and OnEnable adds the click listener again, so it is
		// bound once per enable.
		nextUnitButton.onClick.RemoveAllListeners();
	}

	public override void Refresh() {
		SetData(data);
	}

	public void ShowInfo () {
		UIManager.Instance.ShowUnitInfo(data);
	}

	private void OnNextUnitClick() {
		if (unitImageACont.GetComponent<Animator>().playbackTime < unitImageACont.GetComponent<Animator>().recorderStopTime)
			return;

		List<UnitData> engagedTroops = UnitManager.Instance.PlayerUnits;
		List<UnitData> unitVariants = engagedTroops.Where((UnitData unit) => unit.Type.type == data.Type.type).ToList();
		// With fewer than two units of this class there is nothing to cycle to.
		if (unitVariants.Count < 2) return;
		// Cycles with wrap: with three variants and the current one at index 2, the next is 0; a
		// type not found gives -1 and so index 0.
		int index = unitVariants.FindIndex(unit => unit.Type == data.Type);
		index++;
		if (index >= unitVariants.Count) index = 0;
		// SetData reads the static flag, so it is set to this card's own value first.
		isEnemyParam = isEnemy;
		UnitManager.Instance.SetPlayerUnit(unitVariants[index]);

		// The slots are swapped so the slot that was hidden now becomes A and receives the new
		// unit.
		var aux = unitImageACont;
		unitImageACont = unitImageBCont;
		unitImageBCont = aux;
		var auximg = unitImageA;
		unitImageA = unitImageB;
		unitImageB = auximg;

		unitImageBCont.GetComponent<Animator>().Play("Hiding", -1, 0f);
		unitImageACont.GetComponent<Animator>().Play("Showing", -1, 0f);
		unitImageA.color = new Color(1, 1, 1, 1);
		SetData(unitVariants[index]);
	}

	public float HideAndGetTime() {
		Animator infoAnimator = infoPanel.GetComponent<Animator>();
		infoAnimator.Play("InfoHiding", -1, 0.0f);
		StartCoroutine(HideAnimationCoroutine());
		// Always reports 1 second, while the unit image starts hiding 0.3 seconds in.
		return 1f;
	}

	IEnumerator HideAnimationCoroutine() {
		yield return new WaitForSeconds(0.3f);
		Animator unitAnimator = unitImageACont.GetComponent<Animator>();
		unitAnimator.Play("Hiding", -1, 0.0f);
	}
}
