using System;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// One building that can replace a lot's building: its price (the candidate's structure cost) and the love the lot
/// cashes in from the earnings of its current generation. Locked candidates give no love.
/// </summary>
public class BuildingReplacingInfo
{
	[Inject] PlayerData playerData;
	[Inject] Economies economies;
	[Inject] GameService gameService;
	[Inject] UIState uiState;

	public BuildingState Candidate;
	public IObservable<BigDouble> Price;
	public IObservable<BigDouble> LoveGained;
	LotEconomyRunner runner;

	public BuildingReplacingInfo Init(BuildingState candidate, LotEconomyRunner economyRunner) {
		Candidate = candidate;
		runner = economyRunner;
		Price = Observable.Return(economies.BuildingEconomies.Find(e => e.economyID == candidate.Building.economyID).structureCost);
		LoveGained = candidate.Level.Select(l => l > 0 ? (IObservable<BigDouble>)runner.EarnedLovePoints : Observable.Return(BigDouble.ZERO)).Switch();
		return this;
	}

	/// <summary>
	/// Pays the price, adds the generation's love, and puts the candidate on the lot as a fresh building.
	/// </summary>
	public void Replace() {
		var lot = runner.myState;
		Price.Take(1).Subscribe(price => gameService.BuyWithGold(price, () => {
			var love = runner.EarnedLovePoints.Value;
			gameService.AddFundsLove(love);
			runner.BuildingState.Value.LifetimeLove.Value += love;
			lot.GenerationEarnings.Value = BigDouble.ZERO;
			lot.Building.Value = Candidate.Building;
			lot.ConstructionLevel.Value = 1;
			lot.PowerLevel.Value = 0;
			lot.ErectedTimes.Value += 1;
			playerData.BuildingsErected.Value += 1;
			uiState.CloseMenus("BuildingReplaced");
			uiState.BuildingReplaced.OnNext(lot);
		}));
	}
}
