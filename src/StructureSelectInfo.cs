/*
 * Builds reactive views for one lot's structure selection. These are the buildings in the same
 * category as the lot's current building, excluding that building, with a replacement info for
 * each. Derived from them are the count that has been unlocked and the highest love gain the
 * player can afford right now.
 */
using System.Collections.Generic;
using UniRx;
using Big;
using System.Linq;
using Zenject;
using System;

public class StructureSelectInfo 
{
	[Inject]
	private PlayerData playerData;
	[Inject]
	private DiContainer Container;
	[Inject]
	private GameSettings gameSettings;

	public ReadOnlyReactiveProperty<List<BuildingReplacingInfo>> ReplaceableInfos;
	
	public IObservable<BigDouble> MaxLove;

	public IObservable<int> AvailableBuildings;
	
	[Inject]
	public StructureSelectInfo Init(LotState lotState, LotEconomyRunner economyRunner)
	{
		//get all buildings compatible with our lot.
		var compatibleBuildings = lotState.Building.Select(existingBuilding=>playerData.BuildingStates.Where(b=>b.Building.category == existingBuilding.category && b.Building.id != existingBuilding.id)).ToReadOnlyReactiveProperty();
		//map all compatible buildings to business cards.  this list is used to replace the building.
		ReplaceableInfos = compatibleBuildings.Select( compatible => compatible.Select( b=>Container.Instantiate<BuildingReplacingInfo>().Init(b,economyRunner)).ToList() ).ToReadOnlyReactiveProperty();
		// Each level is clamped to 0 or 1 and summed, so levels 0, 3 and 1 give 2. Switch drops
		// the previous set's subscriptions when the lot's building changes.
		AvailableBuildings = compatibleBuildings.Select( compatible=>RXExt.CombineLatest( compatible.Select( s=>s.Level.Select(l=>Math.Min(l,1)) ), (a,b)=>a+b ) ).Switch();
		MaxLove = ReplaceableInfos.Select(infos => {
			// An option contributes its love only while its price is at most the current money,
			// and zero otherwise.
			var affordableLove = infos.Select(i=>i.Price.CombineLatest(playerData.Money, (price,money)=> price <= money ).CombineLatest(i.LoveGained, (canAfford,love)=>canAfford?love:BigDouble.ZERO));
			// Takes the maximum, so options of 5 and 8 love where only the first is affordable
			// give 5.
			return RXExt.CombineLatest(affordableLove, BigDouble.Max);
		} ).Switch();
		// Returns itself so the factory caller receives the initialized instance.
		return this;
	}

	public class Factory : Factory<LotState,LotEconomyRunner,StructureSelectInfo>
	{
	}
}
