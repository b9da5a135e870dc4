/*
 * A per-lot button, active only while the structure-select menu is open, the lot is active and at
 * least one compatible building is unlocked. Clicking it records the lot for replacement and opens
 * the replace menu. The label shows the lot's highest affordable love.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Big;
using Zenject;

public class StructureSelectManager : LotSpecificManager 
{

	[Inject]
	private UIState uiState;
	[Inject]
	private PlayerData playerData;
	[Inject]
	private LotInfos lotInfos;

	public Button MenuButton;
	public Text MaximumLove;
	private StructureSelectInfo info;

	protected override void bindSubscriptions()
	{
		// Start reads info, so it relies on this having run first.
		info = lotInfos.StructureSelectInfos[myState.BlockSpot];
		bindEnabled();
	}

	private void bindEnabled()
	{
		uiState.MenuOpen.Select( m=>m == Menu.StructureSelect ).And( myState.Active ).And( info.AvailableBuildings.Select(count=>count > 0) ).SubscribeToActive(gameObject).AddTo(this);
	}

	private void Start()
	{
		MenuButton.OnClickAsObservable().Subscribe(_ => {
			// Force-notify re-emits even when the same lot is selected again, so the replace menu
			// refreshes.
			uiState.BuildingToBeReplaced.SetValueAndForceNotify(myState);
			uiState.MenuOpen.Value = Menu.ReplaceStructures;
		}).AddTo(this);
		info.MaxLove.Select(love=>love.ToString(2)).SubscribeToText(MaximumLove).AddTo(this);
	}
}
