/*
 * Drives the pre-battle screen: Init either shows a fixed enemy team or asks the server for an
 * opponent, lays out both teams and lists possible rewards, and Attack picks the battle type and
 * pays the entry price before loading the battle. A server result goes from OnFindEnemy through
 * WaitForUnitsHide, which lets the old enemy views play their hide animation, to FillData and
 * FillEnemyData. SetCustomEnemy or SetSpecifiedUnits must be called before Init, which reads their
 * fields. The searching flag and ToggleButtons keep the buttons disabled while a search is
 * pending.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class PvpPanel : MonoBehaviour 
{
	public Button attackButton;
	public Button findButton;
	public Button worldButton;
	public Button lifeInfoButton;
	public EnemyInfo enemyInfoView;
	public RectTransform enemyUnitsPanel;
	public RectTransform playerUnitsPanel;
	public GameObject unitInfoPrefab;
	public Transform possibleRewardsContainer;
	public GameObject possibleRewardPrefab;
	public GameObject searchOverlay;
	public GameObject searchCog;
	public Transform nextButtonsContainer;
	public RectTransform bottomPanelBg;

	//manipulation buttons toggle
	public Text healCountText;
	public Text ressurectCountText;
	public Text lightCountText;

	public GameObject lifeContainer;
	
	private BattleDropFactory dropFactory;
	/// <summary>
	/// Reuses a BattleDropFactory already on this object, or adds one; Init is called only on a
	/// factory added here.
	/// </summary>
	private BattleDropFactory DropFactory
	{
		get {
			if (dropFactory == null) {
				dropFactory = GetComponent<BattleDropFactory>();
			}
			if (dropFactory == null) {
				dropFactory = gameObject.AddComponent<BattleDropFactory>();
				dropFactory.Init();
			}
			return dropFactory;
		}
	}

	/// <summary>
	/// Init branches on these being null, while Attack also needs customUnits to be non-empty
	/// before it chooses a PvE battle.
	/// </summary>
	private List<UnitData> customUnits = null;
	private List<Resource> customResources = null;	
	private List<string> specifiedUnits = null;
	private Resource attackPrice;
	private UnityAction onFightCallback = null;

	public void SetCustomEnemy(List<UnitData> units, List<Resource> resources) {
		customUnits = units;
		customResources = resources;
	}

	public void SetSpecifiedUnits(List<string> specUnits, List<Resource> resources) {
		specifiedUnits = specUnits;
		customResources = resources;
	}

	public void Init(Resource attackPrice, UnityAction onFightCallback) {
		name = "PvpPanel";
		this.attackPrice = attackPrice;
		this.onFightCallback = onFightCallback;
		// A custom enemy is shown straight away with no server call; otherwise a search starts and
		// the buttons stay off until an enemy is filled.
		if (customUnits != null) {
			FillCustomEnemyData();
		} else {
			Search();
			ToggleButtons(false);
		}

		// Custom rewards replace the list that FillEnemyData would otherwise build from the
		// enemy's rating.
		if (customResources != null) { 
			possibleRewardsContainer.ClearViewList();
			possibleRewardsContainer.CreateViewList<ResourceDropView, Resource>(possibleRewardPrefab, customResources);
		}

		// With a fixed or specified enemy, the enemy info, find button and life display are
		// hidden, and the bottom panel's left edge is set to 0.
		if (customUnits != null || specifiedUnits != null) {
			enemyInfoView.gameObject.SetActive(false);
			bottomPanelBg.offsetMin = new Vector2(0, bottomPanelBg.offsetMin.y);
			findButton.gameObject.SetActive(false);
			
			lifeContainer.SetActive(false);
			lifeInfoButton.gameObject.SetActive(false);
		}

		FillPlayerTeam();

		healCountText.text = ResourceManager.Instance.HealSpell.ToString();
		ressurectCountText.text = ResourceManager.Instance.ResurrectSpell.ToString();
		lightCountText.text = ResourceManager.Instance.LightSpell.ToString();
	}

	void OnDisable() {
		// Reward views are cleared whenever the panel is disabled and rebuilt on the next fill.
		possibleRewardsContainer.ClearViewList();
	}

	/// <summary>
	/// Guards against overlapping opponent requests. It is cleared on error, on a result that the
	/// inactive panel drops, or one frame after the enemy is filled.
	/// </summary>
	bool searching = false;

	public void Search() {
		// A call while a request is pending is ignored, so only one opponent request runs at a
		// time.
		if (searching) return;
		
		searching = true;

		ToggleButtons(false);
		ServerManager.Instance.FindOpponent(OnFindEnemy, specifiedUnits);
	}

	void OnFindEnemy (JSONNode response, string error) {
		// A failed search gives the find button back, so the player can search again.
		if (HandleError(error)) {
			searching = false;
			findButton.interactable = true;
			return;
		}
		// StartCoroutine cannot run on an inactive GameObject, so the result is only applied while
		// the panel is active; otherwise the search ends as a failed one does.
		if (this.gameObject.activeSelf) {
			StartCoroutine(WaitForUnitsHide(response));
		} else {
			searching = false;
			searchOverlay.SetActive(false);
			findButton.interactable = true;
		}
	}

	IEnumerator WaitForUnitsHide(JSONNode enemy) {
		float hideTime = 0f;
		// Every enemy view is told to hide, and the wait uses the time from the last PvpUnitView
		// child; with none it is 0 seconds.
		foreach (Transform child in enemyUnitsPanel.transform) {
			if (child.GetComponent<PvpUnitView>() == null) {
				continue;
            }
			hideTime = child.GetComponent<PvpUnitView>().HideAndGetTime();
		}
		yield return new WaitForSeconds(hideTime);
		StartCoroutine(FillData(enemy));
	}

	void FillPlayerTeam() {
		List<UnitData> activeTeam = UnitManager.Instance.ActiveUnits;
		// An empty player team leaves the find button disabled.
		findButton.interactable = (activeTeam.Count > 0);
		StartCoroutine(FillUnits(playerUnitsPanel, SortUnits(activeTeam), false));
	}

	IEnumerator FillData(JSONNode enemy)
	{
		// During the tutorial the tutorial's attacker is shown whatever the server sent.
		if (GameControl.Instance.TutorialInAction) {
			FillEnemyData(AnyUser.Create(TutorialManager.Instance.Attacker));
		} else {
			FillEnemyData(CreateEnemyData(enemy));
		}
		yield return null;

		searching = false;
		searchOverlay.SetActive(false);
	}

	void FillEnemyData(AnyUser enemyUser) {
		ToggleButtons(false);
		// A null enemy, for example when CreateEnemyData fails, returns with all buttons still
		// disabled.
		if (enemyUser == null) return;

		// Resetting the shared index restarts the staggered show delay in PvpUnitView, so the
		// first enemy unit appears without delay.
		PvpUnitView.unitIndex = 0;
		enemyInfoView.SetData(enemyUser);
		StartCoroutine(FillUnits(enemyUnitsPanel, SortUnits(enemyUser.activeTeam), true));
		
		// The shown team is also handed to UnitManager as the current enemy units.
		UnitManager.Instance.EnemyUnits = enemyUser.activeTeam;
		
		if (customResources == null) {
			possibleRewardsContainer.ClearViewList();
			possibleRewardsContainer.CreateViewList<ResourceDropView, Resource>
										(possibleRewardPrefab, DropFactory.GetPossibleDrop(enemyUser.mainData.rating));
		}
		
		// Buttons come back only when the enemy has at least one unit.
		ToggleButtons(enemyUser.activeTeam.Count > 0);
	}

	void FillCustomEnemyData() {
		ToggleButtons(false);
		PvpUnitView.unitIndex = 0;
		StartCoroutine(FillUnits(enemyUnitsPanel, SortUnits(customUnits), true));
		UnitManager.Instance.EnemyUnits = customUnits;

		ToggleButtons(customUnits.Count > 0);
	}
	
	void ToggleButtons(bool active) {
		attackButton.interactable = active;
		findButton.interactable = active;
		// The search cog is visible exactly while the buttons are disabled.
		searchCog.SetActive(!active);
		worldButton.interactable = active;
	}

	/// <summary>
	/// Walks the UnitType values in declared order, skips SOUL and every value after it, and keeps
	/// the first unit found of each type; a team of two units of one type shows only the first, and
	/// types with no unit are left out.
	/// </summary>
	List<UnitData> SortUnits(List<UnitData> units) {
		List<UnitData> sorted = new List<UnitData>();
		foreach (UnitType unitType in System.Enum.GetValues(typeof(UnitType))) {
			if (unitType >= UnitType.SOUL) continue;
			UnitData unit = units.Find(delegate(UnitData uData) {
				return uData.Type.type == unitType;
			});
			if (unit != null)
				sorted.Add(unit);
		}
		return sorted;
	}

	IEnumerator FillUnits(RectTransform container, List<UnitData> uDatas, bool isEnemy = false) {
		container.ClearViewListImmediate();
		
		// Each PvpUnitView reads these statics in its SetData while CreateViewList builds it; the
		// parent is reset to null afterward so views created later don't move their next button.
		PvpUnitView.isEnemyParam = isEnemy;
		PvpUnitView.nextButtonParentParam = nextButtonsContainer;
		container.CreateViewList<PvpUnitView, UnitData>(unitInfoPrefab, uDatas);
		PvpUnitView.nextButtonParentParam = null;

		float width = container.GetWidth();
		float y = container.GetHeight() * 0.5f;
		// The player row's y is 45 greater than the enemy row's.
		if (!isEnemy) y += 45;
		float x = 180f;
		float deltaX = x;
		// With default x 180 and step 180: one child sits at width/2; two at 360 and 720; three at
		// 180, 540 and 900; four at width/5 steps; five at 180 to 900; any other count keeps the
		// 180 steps.
		switch (container.childCount) {
		case 1:
			x = width * 0.5f;
			break;
		case 2:
			x = x * 2;
			deltaX = x;
			break;
		case 3:
			deltaX = x * 2;
			break;
		case 4:
			x = width / 5;
			deltaX = x;
			break;
		case 5:
			break;
		}

		foreach (Transform child in container) {
			(child as RectTransform).anchoredPosition = new Vector2(x, y);
			x += deltaX;
		}
		yield return null;
	}

	bool HandleError(string error) {
		// A null error means success; otherwise the overlay is hidden and the error logged.
		if (error == null) return false;
		searchOverlay.SetActive(false);
		Debug.LogError(error);
		return true;
	}

	AnyUser CreateEnemyData(JSONNode enemy) {
		if (enemy == null) {
			Debug.LogError("CreateEnemyData Enemy: " + enemy);
			return null;
		}
		// The payload sits under "response" and is turned back into JSON text for AnyUser.Create.
		var content = enemy["response"];
		AnyUser userData = AnyUser.Create(content.ToString());
		if (userData == null) {
			Debug.LogError("Enemy data is null");
			return null;
		}
		return userData;
	}

	public void Attack() {
		if (!UnitManager.Instance.CheckUserUnitsToFight()) return;
		
		// A non-empty custom team makes it PvE; otherwise a LIFE price makes it PvP, and any other
		// price makes it PvC and reports the camp battle start to the story line.
		BattleType type = BattleType.NONE;
		if (customUnits != null && customUnits.Count > 0) {
			type = BattleType.PvE;
		} else if (attackPrice.type == ResourceType.LIFE) {
			type = BattleType.PvP;
		} else {
			type = BattleType.PvC;
			StoryLineController.Instance.OnCampBattleStart(PersistenceManager.Instance.ActiveCamp);
		}
		PersistenceManager.Instance.CurrentBattleType = type;
		ToFight(attackPrice, onFightCallback);
	}

	public void ToVillage() {
		Destroy(gameObject);
		GameControl.Instance.LoadVillageScene ();
	}

	public void Back() {
		// Inside the battle scene Back loads the story or districts; elsewhere it only destroys
		// this panel.
		if (Application.loadedLevelName == "BattleScene") {
			GameControl.Instance.LoadStoryOrDistricts();
		} else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Static so it can be used without a panel: when payment fails, the missing-life or
	/// missing-resources dialog is shown, and its callback pays again, loads the battle and runs
	/// onFightCallback.
	/// </summary>
	public static void ToFight(Resource attackPrice, UnityAction onFightCallback = null) {
		if (ResourceManager.Instance.PayRes(attackPrice) == false) {
			switch (attackPrice.type) {
			case ResourceType.LIFE:
				UIManager.Instance.ShowMissingLife(delegate {
					ResourceManager.Instance.PayRes(attackPrice);
					GameControl.Instance.LoadBattleScene();
					if (onFightCallback != null) {
						onFightCallback.Invoke();
					}
				}
				);
				break;
			default:
				UIManager.Instance.ShowMissingResources(attackPrice, delegate {
					ResourceManager.Instance.PayRes(attackPrice);
					GameControl.Instance.LoadBattleScene();
					if (onFightCallback != null) {
						onFightCallback.Invoke();
					}
				}
				);
				break;
			}
		} else {
			GameControl.Instance.LoadBattleScene();
			if (onFightCallback != null) {
				onFightCallback.Invoke();
			}
		}
	}
}
