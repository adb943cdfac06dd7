/*
 * Builds one Advice for each AdviceType except NONE at start-up. Each pairs localized texts with
 * two conditions and a click action that plays a sound, closes the current panel and opens a panel
 * or scene. DoAdvisorLogic makes the current advice the first entry in list order that is
 * Available, and raises adviceChanged when it switches. It runs on enable, on each level load and,
 * in the village scene, on cooldown finishes, hires, training finishes and resource changes. Those
 * subscriptions are added on entering the village and dropped when another scene loads or the
 * object is disabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class AdvisorManager : AManager<AdvisorManager>
{
	public delegate void AdviceChanged(Advice advice);
	public event AdviceChanged adviceChanged;

	public Advice CurrentAdvice { get; private set; }
    public int AdviceCount { get { return advices.Count; } }
	/// <summary>
	/// The current advice is always put first, even when it is not visible, and the rest keep list
	/// order. Example: visible [A, B, C] with B current gives [B, A, C].
	/// </summary>
	public List<Advice> SortedAdvices { 
		get { 
			List<Advice> sortedList = VisibleAdvices.Where(advice => advice != CurrentAdvice).ToList();
			
			sortedList.Insert(0, CurrentAdvice);
			
			return sortedList;
		}
	}
	public List<Advice> VisibleAdvices { get { return advices.Where(advice => advice.Visible).ToList(); } }

	/// <summary>
	/// List order is the priority order that DoAdvisorLogic scans. The list stays null until
	/// StartUp runs, so earlier calls to DoAdvisorLogic return early.
	/// </summary>
	List<Advice> advices;

	Advice defaultAdvice;

    protected virtual void OnAdviceChanged(Advice advice)
    {
        AdvisorManager.AdviceChanged handler = this.adviceChanged;
        if (handler != null)
            handler(advice);
    }
	protected override void Init() {
		DDOnLoad.Add(gameObject);

		base.Init();
	}

	public override void StartUp() {	
		CreateAdvices();
	}

	/// <summary>
	/// Enum.GetValues yields values in numeric order, so the enum's values set the initial
	/// priority. TRAINING becomes both the fallback and the first current advice.
	/// </summary>
	void CreateAdvices() {
		advices = new List<Advice>();

		foreach( var type in Enum.GetValues( typeof(AdviceType)) )  {
			AdviceType adviceType = (AdviceType)type;
			if( adviceType == AdviceType.NONE)
				continue; 

			AdviceDataType adviceDataType = CreateAdviceDataType(adviceType);
			Advice advice = CreateAdvice(adviceDataType);

			advices.Add( advice );
		}

		defaultAdvice = advices.Find(advice => advice.dataType.type == AdviceType.TRAINING);

		CurrentAdvice = defaultAdvice;
	}

	void OnEnable() {
		DoAdvisorLogic();
	}

	/// <summary>
	/// Subscribing first and then unsubscribing outside the village leaves the handlers attached
	/// only while the village scene is loaded.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		AddEventHandlers();

		DoAdvisorLogic();
		
		if( !IsVillage() )
			RemoveEventHandlers();
	}

	void OnDisable() {
		RemoveEventHandlers();
	}

	/// <summary>
	/// Keeps the same choice until an earlier entry becomes available. Example: with order [HIRING,
	/// TRAINING] and TRAINING current, once HIRING turns Available the loop switches to it and
	/// raises adviceChanged. If TRAINING is the first available entry and is already current,
	/// nothing fires.
	/// </summary>
	void DoAdvisorLogic() {
		if(!StoryLineController.Exist || !IsVillage() )
			return;
		
		if( advices == null )
			return;

		bool isAvice = false;
		
		foreach(var advice in advices) {
			if( advice.Available && advice == CurrentAdvice) {
				isAvice = true;
				break;
			} 
			
			if( advice.Available && advice != CurrentAdvice) {
				CurrentAdvice = advice;
				OnAdviceChanged(CurrentAdvice);

				isAvice = true;
				break;
			}
		}
		// When nothing is available the current advice is kept; only a null current falls back to
		// the default.
		if (!isAvice && CurrentAdvice == null) {
			CurrentAdvice = defaultAdvice;
			OnAdviceChanged(CurrentAdvice);
		}
	}

	/// <summary>
	/// These edit the list that DoAdvisorLogic scans, so position sets priority. Inserting at 0
	/// makes that advice win whenever it is available.
	/// </summary>
	public void AddAdviceAsFirst(Advice advice)  {
		advices.Insert(0, advice);
	}
	public void AddAdvice(Advice advice)  {
		advices.Add(advice);
	}
	public void InsertAdvice(int index, Advice advice)  {
		advices.Insert(index, advice);
	}
	public void RemoveAdvice(int index)  {
		advices.RemoveAt(index);
	}

	void AddEventHandlers()  {
		if( !IsVillage() )
			return;

		AManager<ActivityManager>.Instance.onCoolDownActivityFinish += OnCooldownActivity;
		AManager<UnitManager>.Instance.onUnitHired += OnUnitHired;
		AManager<ActivityManager>.Instance.onTrainingActivityFinish += OnTrainingActivityFinish;
		AManager <ResourceManager>.Instance.onResChange += OnResourceChanged;                
	}
	/// <summary>
	/// Each manager's existence is checked first, so this can run during teardown when some
	/// managers are already gone.
	/// </summary>
	void RemoveEventHandlers()  {
		if(AManager<ActivityManager>.Exist)
			AManager<ActivityManager>.Instance.onCoolDownActivityFinish -= OnCooldownActivity;
		if(AManager<UnitManager>.Exist)
			AManager<UnitManager>.Instance.onUnitHired -= OnUnitHired;
		if(AManager<ActivityManager>.Exist)
			AManager<ActivityManager>.Instance.onTrainingActivityFinish -= OnTrainingActivityFinish;
		if(AManager<ResourceManager>.Exist)
			AManager<ResourceManager>.Instance.onResChange -= OnResourceChanged;
	}
	
	void OnResourceChanged(Resource res)  {                
		DoAdvisorLogic();
	}

	void OnTrainingActivityFinish(ActivityType type, UnitData data)  {
		DoAdvisorLogic();
	}
	void OnUnitHired(UnitData unitdata)  {
		DoAdvisorLogic();
	}
	void OnCooldownActivity(ActivityType type, ShopEntryData data)  {
		DoAdvisorLogic();
	}

	/// <summary>
	/// The suffix numbers of the text keys differ from the case order: TRAINING uses 1, HIRING 2,
	/// SHOPING 3 and FIGHTING 4. Any other type gets a default-constructed AdviceDataType.
	/// </summary>
	AdviceDataType CreateAdviceDataType(AdviceType type) {
		LocaleManager instance = AManager<LocaleManager>.Instance;
		switch(type) {
		case AdviceType.HIRING:
			return new AdviceDataType(instance.Text(Txt.STR_ADV_MSBTN_2), instance.Text(Txt.STR_ADV_TIT_2), instance.Text(Txt.STR_ADV_DESC_2), instance.Text(Txt.STR_ADV_BTN_2), type);
		case AdviceType.TRAINING:
			return new AdviceDataType(instance.Text(Txt.STR_ADV_MSBTN_1), instance.Text(Txt.STR_ADV_TIT_1), instance.Text(Txt.STR_ADV_DESC_1), instance.Text(Txt.STR_ADV_BTN_1), type);
		case AdviceType.FIGHTING:
			return new AdviceDataType(instance.Text(Txt.STR_ADV_MSBTN_4), instance.Text(Txt.STR_ADV_TIT_4), instance.Text(Txt.STR_ADV_DESC_4), instance.Text(Txt.STR_ADV_BTN_4), type);
		case AdviceType.SHOPING:
			return new AdviceDataType(instance.Text(Txt.STR_ADV_MSBTN_3), instance.Text(Txt.STR_ADV_TIT_3), instance.Text(Txt.STR_ADV_DESC_3), instance.Text(Txt.STR_ADV_BTN_3), type);
		default:
			return new AdviceDataType();
		}
	}

	Advice CreateAdvice( AdviceDataType dataType ) {
		switch(dataType.type) {
		case AdviceType.HIRING:
			// Hiring's second condition holds when at least one unit in HireUnits can be hired.
			return new Advice(	() => true,
								()=>
				{
					foreach(UnitData unit in AManager<UnitManager>.Instance.HireUnits)
					    if(AManager<UnitManager>.Instance.CanHireUnit(unit))
							return true;
				
					return false;
								},
								()=>
				{
					AManager<AudioSystem>.Instance.OnClick(0.9f);
					AManager<UIManager>.Instance.CloseCurrentPanel();
					AManager<UIManager>.Instance.OpenPublicHouse();
				},
				dataType);

		case AdviceType.TRAINING:
			return new Advice(	() => {
										// Starts false when the player has no units, so an empty
										// roster never counts as fully levelled. The second loop
										// then finds nothing and the condition is false.
										bool allUnitsOnMaximumLevel = AManager<UnitManager>.Instance.PlayerUnits.Count > 0;
										foreach(UnitData unit in AManager<UnitManager>.Instance.PlayerUnits)
											allUnitsOnMaximumLevel &= unit.IsMaxLevel;
										
										if(allUnitsOnMaximumLevel)
											return false;
										
										// True as soon as one unit has a next level whose cost the
										// player can pay.
										foreach(UnitData unit in AManager<UnitManager>.Instance.PlayerUnits)
										    if( unit.NextUnitLevelData != null &&
												AManager<ResourceManager>.Instance.UserHasResources(unit.NextUnitLevelData.cost))
												return true;
										
										return false;
									},
								() => {
										// True only when no unit can be hired, so training advice
										// steps aside while hiring is possible.
										foreach(UnitData unit in AManager<UnitManager>.Instance.HireUnits)
											if(AManager<UnitManager>.Instance.CanHireUnit(unit))
												return false;
									
										return true;
									},
								() => {
								AManager<AudioSystem>.Instance.OnClick(0.9f);
								AManager<UIManager>.Instance.CloseCurrentPanel();
								AManager<UIManager>.Instance.OpenTrainingPanel();
									}, 
								dataType);

		case AdviceType.SHOPING:
			return new Advice( () => AManager<ShopManager>.Instance.HasOpenableEntries,
			                  () => true,
								() => {
								AManager<AudioSystem>.Instance.OnClick(0.9f);
								AManager<UIManager>.Instance.CloseCurrentPanel();
								AManager<UIManager>.Instance.OpenShopPanel();
									}, 
								dataType);

		// The first condition checks that the player holds the resources a fight needs. The action
		// sets the PvP hint flag before loading story line scene 0.
		case AdviceType.FIGHTING:
			return new Advice( () => AManager<ResourceManager>.Instance.HasRes(
						                        AManager<ResourceManager>.Instance.GetResForFight(), false),
			                  () => true,
								() => {
								AManager<AudioSystem>.Instance.OnClick(0.9f);
								AManager<UIManager>.Instance.CloseCurrentPanel();
								AManager<StoryLineController>.Instance.showPvPHint = true;
								AManager<GameControl>.Instance.LoadStoryLineScene(0);
	
									}, 
								dataType);

		// Any other type gets conditions that always hold and an action that does nothing.
		default:
			return new Advice( () => true,
			                  () => true,
								() => {}, 
								dataType);
		}
	}

	bool IsVillage() {
		return Application.loadedLevelName.Equals("VillageScene");
	}
}
