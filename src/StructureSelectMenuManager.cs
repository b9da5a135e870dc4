/*
 * Drives the replace-structures menu, which is visible while MenuOpen is ReplaceStructures. It
 * follows the lot in BuildingToBeReplaced and that lot's current building. For that building it
 * shows its card and rebuilds an inventory of other buildings in the same category. It also writes
 * an unlocked/total count.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Big;
using Zenject;

public class StructureSelectMenuManager : MonoBehaviour 
{
	[Inject]
	UIState uiState;
	[Inject]
	LocalizationService localization;
	[Inject]
	PlayerData playerData;
	[Inject]
	GameInstantiator instantiator;
	[Inject]
	GameService gameService;
	[Inject]
	Economies economies;

	public GameObject BusinessInventory;
	public Text UnlockedAmount;
	public GameObject ReplacingCardContainer;

	[Inject]
	private void Init()
	{
		var replacingLot = uiState.BuildingToBeReplaced.ToReadOnlyReactiveProperty();
		// Switch follows changes to the selected lot's building, not only to which lot is
		// selected.
		var replacingBuilding = uiState.BuildingToBeReplaced.Select(s=>s.Building.AsObservable()).Switch();
		uiState.MenuOpen.Select(m => m == Menu.ReplaceStructures).SubscribeToActive(gameObject).AddTo(this);

		replacingBuilding.Select( b=>playerData.BuildingStates.Find(bs=>bs.Building == b) ).Subscribe(bs => {
			// The old card is destroyed first, so only one replacing card stays in the container.
			ReplacingCardContainer.DestroyAndNotifyChildren();
			var path = CardPath(bs);
			var card = instantiator.Instantiate(path);
			card.transform.SetParent(ReplacingCardContainer.transform,false);
			var manager = card.GetComponent<CardManager>();
			manager.Init(bs);
		} ).AddTo(this);


		// The inventory is sorted by orderCards.
		var buildings = replacingBuilding.Select( existingBuilding => playerData.BuildingStates.Where( 
		                                          b => b.Building.category == existingBuilding.category && b.Building.id != existingBuilding.id ).OrderBy( c=>orderCards(c) ).ToList() ).ToReadOnlyReactiveProperty();
		buildings.Subscribe( cards => {
			BusinessInventory.DestroyAndNotifyChildren();
			// Each inventory card is bound to the lot selected at the time the list is rebuilt.
			cards.ForEach( b => InitSingle(b,replacingLot.Value));
		}).AddTo(this);
		// Counts cards with level above zero against all cards, for example 3 of 5.
		buildings.Select( cards => localization.Text("Cards.Unlocked.Amount",cards.Where(c=>c.Level.Value > 0).Count(),cards.Count()) ).SubscribeToText(UnlockedAmount).AddTo(this);
	}

	Big.BigDouble orderCards(BuildingState s) {
		// First throws if no building economy has this building's economy ID.
		var env = this.economies.BuildingEconomies.First( e => e.economyID == s.Building.economyID );
		// Locked buildings (level 0) use the create(1, 1000) factor and unlocked ones use
		// create(1, 1). The two groups therefore sort apart by that factor, and within each group
		// by the economy's structureCost.
		var scale = s.Level.Value == 0 ? BigDouble.create( 1, 1000 ) : BigDouble.create(1,1);
		return scale * env.structureCost;
	}

	/// <summary>
	/// Builds the "Card" prefab path used for the replacing card. InitSingle uses the
	/// "StructureCard" prefix for inventory cards.
	/// </summary>
	public static string CardPath(BuildingState state) {
		string rarity = state.Level.Value == 0 ? "Locked" : state.Building.Rarity.ToString();
		return "StructuresUI/Card" + rarity;
	}

	private void InitSingle(BuildingState state, LotState lotState) {
		string rarity = state.Level.Value == 0 ? "Locked" : state.Building.Rarity.ToString();
		var path = "StructuresUI/StructureCard" + rarity;
		var card = instantiator.Instantiate(path);
		card.transform.SetParent(BusinessInventory.transform,false);
		// Inventory cards are set up through ICardManager with the lot as well. The replacing card
		// only gets the building state, through CardManager.
		var manager = card.GetComponent<ICardManager>();
		manager.Init(state,lotState);
	}
}
