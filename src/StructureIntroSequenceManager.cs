/*
 * Shows a building intro when a new building is found, and on a purchase the first time it is
 * seen. A purchase is a true value from an economy runner's Active stream after its first value is
 * skipped. SetupSequence flags ShowingSequence, puts the building's icon under BuildingNode and
 * activates this object. SequenceComplete clears the flag, hides the object and destroys the
 * icons. Purchases also switch an empty-sequence popup to structure select after one second, and
 * both sources write the found text.
 */
using UniRx;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using Zenject;

public class StructureIntroSequenceManager: MonoBehaviour {
	
	[Inject] 
	GameInstantiator instantiator;

	[Inject] 
	LocalizationService localization;

	[Inject]
	SuitcaseRunner sRunner;

	[Inject]
	BlueprintLevels blueprintlevels;

	[Inject]
	GameService gameService;

	[Inject]
	UIState uiState;

	[Inject]
	NewBuildingFoundRunner FoundRunner;

	public GameObject BuildingNode;
	public Text BusinessFoundText;

	[Inject]
	private void Init() {

		//bought new blueprint
		var bought = gameService.EconomyRunners.Values.Select( runner=>runner.myState.Active.Skip(1).Where(a=>a).Select(_=>runner.BuildingState.Value) ).Merge();
		// Found buildings always start a sequence, while purchases below do so only while
		// HasBeenUsed is false, and then set it.
		FoundRunner.NewBuildingFound.Subscribe( state => SetupSequence(state) ).AddTo( this );
		//first time seen
		bought.Where( state=>!state.HasBeenUsed.Value ).Subscribe( state => { state.HasBeenUsed.Value = true; SetupSequence(state); }).AddTo( this );



		//show structure select screen

		bought.Delay(TimeSpan.FromSeconds(1)).Where( _=>uiState.MenuOpen.Value == Menu.EmptySequencePopup ).Subscribe( _ => uiState.MenuOpen.Value = Menu.StructureSelect ).AddTo( this );


		// Both this line and the next write the same label, so the most recent event sets its
		// text.
		bought.Select(state=>localization.Text("business.Found",localization.Text("businessName."+state.Building.id))).SubscribeToText(BusinessFoundText).AddTo(this);
		FoundRunner.NewBuildingFound.Select(state=>localization.Text("business.CardFound",localization.Text("businessName."+state.Building.id))).SubscribeToText(BusinessFoundText).AddTo(this);
	}

	private void SetupSequence(BuildingState state) {

		uiState.ShowingSequence.Value = true;
		var building = state.Building;
		// The icon variant comes from the building's current level through the blueprint levels.
		var visLevel = blueprintlevels.CurrentLevel(state.Level.Value).CurrentVisualLevel();
		var icon = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(building,visLevel));
		// With worldPositionStays false, the icon keeps its prefab's local layout under
		// BuildingNode.
		icon.transform.SetParent(BuildingNode.transform,false);
		this.gameObject.SetActive(true);
	}

	public void SequenceComplete() {

		uiState.ShowingSequence.Value = false;
		this.gameObject.SetActive(false);
		// Removes the icons that SetupSequence parented to BuildingNode.
		BuildingNode.DestroyAndNotifyChildren();
	}
}
