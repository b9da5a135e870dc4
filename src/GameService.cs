/*
 * Builds one LotEconomyRunner per lot of the player's city when injection finishes. It sums their
 * per-second earnings into TotalEarningsPerSecond and tracks the highest number of lots active at
 * once. It also records every watched ad and completed in-app purchase in PlayerData. The AddFunds
 * methods raise a balance together with its lifetime total. The Buy methods lower only the
 * balance, and only when it covers the price, before calling onSuccess. Only gem and
 * prestige-money changes are published as CurrencyTransaction; gold and love changes are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// The player's wallet and city: a LotEconomyRunner per lot, the currencies with their purchases,
/// the watched-ad history that the frequency caps read and the count of in-app purchases.
/// </summary>
public class GameService {
	[Inject] public PlayerData Player;
	[Inject] public GameSettings settings;
	[Inject] LotEconomyRunner.Factory runnerFactory;
	[Inject] AdService ads;
	[Inject] IAPService iaps;
	[Inject] TimeService timeService;
	[Inject(Id = "Root")] UnityEngine.GameObject root;

	/// <summary>
	/// Keyed by each lot's BlockSpot; ToDictionary throws if two lots in CityState share a spot.
	/// </summary>
	public Dictionary<int, LotEconomyRunner> EconomyRunners;
	public ReactiveProperty<bool> SceneStarted = new ReactiveProperty<bool>();
	/// <summary>
	/// Never lowered here: Init writes it only when the active-lot count exceeds it, so 3 active
	/// lots followed by one closing still leaves 3.
	/// </summary>
	public ReactiveProperty<int> MaxPlotsOpened = new ReactiveProperty<int>();
	/// <summary>
	/// Null until Init has run.
	/// </summary>
	public IObservable<BigDouble> TotalEarningsPerSecond;
	public Subject<CurrencyTransaction> GemTransactions = new Subject<CurrencyTransaction>();
	public Subject<CurrencyTransaction> PrestigeMoneyTransactions = new Subject<CurrencyTransaction>();

	[Inject]
	void Init() {
		// Active lots start their first round as their runner is made (LotEconomyRunner).
		EconomyRunners = Player.CityState.ToDictionary(lot => lot.BlockSpot, lot => runnerFactory.Create(lot));
		TotalEarningsPerSecond = EconomyRunners.Values
			.Select(runner => (IObservable<BigDouble>) runner.EarnigsPerSecond)
			.CombineLatest((a, b) => a + b);
		// Each lot's Active flag becomes 1 or 0 and the flags are summed; with 2 of 4 lots built
		// and the maximum at 1, the maximum becomes 2.
		Player.CityState
			.Select(lot => lot.Active.Select(active => active ? 1 : 0))
			.CombineLatest((a, b) => a + b)
			.Where(open => open > MaxPlotsOpened.Value)
			.Subscribe(open => MaxPlotsOpened.Value = open)
			.AddTo(root);
		// Session and lifetime ad counters rise together with each logged ad.
		ads.AdsWatched.Subscribe(ad => {
			Player.AdsWatched.Add(new AdWatchedAt { placement = ad.placement, time = timeService.NowTicks() });
			Player.AdsInSession++;
			Player.AdsInLifetime++;
		}).AddTo(root);
		iaps.IAPCompleted.Subscribe(_ => Player.PurchasesMade++).AddTo(root);
	}

	/// <summary>
	/// Gold credits also count toward the next prestige: adding 100 with Money at 50 leaves 150,
	/// and LifetimeMoney and MoneyUntilPrestige each rise by 100.
	/// </summary>
	public void AddFundsGold(BigDouble amount) {
		Player.Money.Value += amount;
		Player.LifetimeMoney.Value += amount;
		Player.MoneyUntilPrestige.Value += amount;
	}

	public void AddFundsLove(BigDouble amount) {
		Player.Love.Value += amount;
		Player.LifetimeLove.Value += amount;
	}

	public void AddFundsGems(int amount, string source) {
		Player.Gems.Value += amount;
		Player.LifetimeGems.Value += amount;
		// The amount is positive for credits, and the balance is the value after the change.
		GemTransactions.OnNext(new CurrencyTransaction("Gems", source, amount, Player.Gems.Value));
	}

	public void AddFundsPrestigeMoney(BigDouble amount, string source) {
		Player.PrestigeMoney.Value += amount;
		Player.LifetimePrestigeMoney.Value += amount;
		PrestigeMoneyTransactions.OnNext(new CurrencyTransaction("Keys", source, amount, Player.PrestigeMoney.Value));
	}

	/// <summary>
	/// Pays and runs onSuccess only when the money covers the price.
	/// </summary>
	public void BuyWithGold(BigDouble price, Action onSuccess) {
		// A price equal to the balance is accepted: 100 against 100 pays and leaves 0. A shortfall
		// returns silently, with no callback.
		if (Player.Money.Value < price)
			return;
		Player.Money.Value -= price;
		onSuccess();
	}

	/// <summary>
	/// onFail may be null and is then skipped; onSuccess is invoked without a check.
	/// </summary>
	public void BuyWithGems(long cost, string reason, Action onSuccess, Action onFail) {
		if (Player.Gems.Value < cost) {
			if (onFail != null)
				onFail();
			return;
		}
		Player.Gems.Value -= cost;
		// Spending is reported as a negative amount with the remaining balance.
		GemTransactions.OnNext(new CurrencyTransaction("Gems", reason, -cost, Player.Gems.Value));
		onSuccess();
	}

	public void BuyWithPrestigeMoney(BigDouble price, string reason, Action onSuccess) {
		// A shortfall leaves the balance untouched, publishes nothing and calls nothing.
		if (Player.PrestigeMoney.Value < price)
			return;
		Player.PrestigeMoney.Value -= price;
		PrestigeMoneyTransactions.OnNext(new CurrencyTransaction("Keys", reason, -price, Player.PrestigeMoney.Value));
		onSuccess();
	}

	public void AddNormalSuitcase(int amount) { Player.UnopenedSuitcases.Value += amount; }
	public void AddSilverSuitcase(int amount) { Player.UnopenedSilverSuitcases.Value += amount; }
	public void AddGoldenSuitcase(int amount) { Player.UnopenedGoldenSuitcases.Value += amount; }
	public void AddDiamondSuitcase(int amount) { Player.UnopenedDiamondSuitcases.Value += amount; }

	public void AddXP(int amount) {
		Player.Experience.Value += amount;
	}

	// The boosters bought in bundles only ever rise.
	public void IncreaseDurableTaxbreaksTo(int multiplier) {
		Player.DurableTaxbreakMultiplier.Value = Math.Max(Player.DurableTaxbreakMultiplier.Value, multiplier);
	}

	public void IncreaseAdChanceTo(float chance) {
		Player.IAPBundleSuitcaseAdChance.Value = Math.Max(Player.IAPBundleSuitcaseAdChance.Value, chance);
	}

	public void SetBetterCarnival(bool better) {
		Player.IAPBetterCarnivalBoosters.Value = better;
	}
}

/// <summary>
/// One change of a currency, reported to analytics.
/// </summary>
public class CurrencyTransaction {
	/// <summary>
	/// asDictionary returns this same instance, so a caller's edits change it.
	/// </summary>
	readonly Dictionary<string, string> data;

	/// <summary>
	/// The amount and balance are stored as strings; long gem counts pass in as BigDouble.
	/// </summary>
	public CurrencyTransaction(string currency, string source, BigDouble amount, BigDouble balance) {
		data = new Dictionary<string, string> {
			{ "Currency", currency },
			{ "Source", source },
			{ "Amount", amount.ToString() },
			{ "Balance", balance.ToString() }
		};
	}

	public Dictionary<string, string> asDictionary() {
		return data;
	}
}
