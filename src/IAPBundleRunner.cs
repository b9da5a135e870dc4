/*
 * Decides when a bundle offer is assigned, how long it lasts and when its popup opens. Init sets
 * all of this up once as subscriptions tied to Root. Triggers from buildings, prestige, tutorial
 * completion and sessions call AssignNewIAPBundle only while no bundle is pending. That method
 * writes the ID, expiry and shown flag into PlayerData, which in turn drives CurrentOffer, the
 * countdown, expiry clearing and the popup.
 */
using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class IAPBundleRunner
{
	[Inject(Id = "Root")]
	private GameObject Root;

	[Inject]
	private PlayerData Player;

	[Inject]
	private Economies Economy;

	[Inject]
	private TimeService TimeServ;

	[Inject]
	private UIState UI;

	[Inject]
	private IAPService IAPs;

	[Inject]
	private GameSettings Settings;

	[Inject]
	private RewardService Rewards;

	public ReadOnlyReactiveProperty<IAPItem> CurrentOffer;
	public ReadOnlyReactiveProperty<long> OfferTimeLeft;

	[Inject]
	void Init()
	{
		// pick bundle offer every nth building upgrade or prestige

		// every n-th building or prestige but only if none is shown currently
		long tutorialStep_bundles = Economy.PlayerGoals.FindIndex(goal => goal.ID == "LoveUpgrade1");
		// show bundle after tutorial complete
		var showBundleAfterTutorial = from step in Player.TutorialStep
			where step == tutorialStep_bundles + 1
			select true;

		// The interval depends on LastIAPBundlePurchased, and .Value is read at each building
		// event, so changes apply to the next count checked.
		var everyNth = Player.LastIAPBundlePurchased.Select(purchased => purchased ? Settings.OfferEveryNthReplace : Settings.OfferEveryNthReplaceLowSpender).ToReactiveProperty();

		// Skip(1) drops the first emitted count. For example, with everyNth at 5, a count of 10
		// triggers and a count of 11 does not.
		IObservable<bool> higherRoundOffer = from buildings in Player.BuildingsErected.Skip(1)
			where buildings % everyNth.Value == 0
			select true;

		IObservable<bool> prestigeOffer = from prestige in Player.PrestigeHappened
			where prestige
			select true;

		// This works like the building trigger, with sessions counted against
		// OfferEveryNthSession.
		IObservable<bool> sessionOffer = from session in Player.SessionNumber.Skip(1)
			where session % Settings.OfferEveryNthSession == 0
			select true;

		// The tutorial trigger fires at step bundles+1, which also passes the step-greater-than
		// gate.
		var offerTrigger = from offer in higherRoundOffer.Merge(prestigeOffer)
			.Merge(showBundleAfterTutorial)
			.Merge(sessionOffer)
			where offer
			where Player.TutorialStep.Value > tutorialStep_bundles
			select offer;

		// An offer already pending is never replaced by a new trigger.
		offerTrigger.Where(_ => string.IsNullOrEmpty(Player.NextIAPBundleID.Value)).Subscribe(_ => AssignNewIAPBundle())
			.AddTo(Root);

		// An empty ID passes the null filter but is not in the catalog, so it maps to null, as
		// unknown IDs do.
		CurrentOffer = Player.NextIAPBundleID.Where(bundle => bundle != null)
			.Select(bundle => IAPService.Items.ContainsKey(Player.NextIAPBundleID.Value)
				? IAPService.Items[Player.NextIAPBundleID.Value]
				: null)
			.ToReadOnlyReactiveProperty();
		// The countdown is recomputed every second from the stored expiry, so it keeps running
		// across sessions.
		OfferTimeLeft = Observable.Interval(TimeSpan.FromSeconds(1))
			.Select(_ => Player.IAPBundleTimeStamp.Value - TimeServ.NowTicks())
			.ToReadOnlyReactiveProperty();

		// On expiry the flag is reset to false, which switches everyNth to the low-spender
		// interval.
		OfferTimeLeft.Where(_ => !string.IsNullOrEmpty(Player.NextIAPBundleID.Value))
			.Where(time => time <= 0)
			.Subscribe(_ =>
			{
				Player.NextIAPBundleID.Value = null;
				Player.LastIAPBundlePurchased.Value = false;
			}).AddTo(Root);

		// Buying the pending bundle clears it, so the next trigger can assign another.
		IAPs.IAPCompleted.Where(iap => iap.Item.ProductID == Player.NextIAPBundleID.Value).Subscribe(_ =>
		{
			Player.NextIAPBundleID.Value = null;
		}).AddTo(Root);

		// Durable bundles are recorded here, which removes them from later picks and updates
		// IAPBundleSetActive objects.
		IAPs.IAPCompleted.Where(iap => iap.Item.IAPType == IAPItemType.BundleDurable).Select(bundle => bundle.Item.ProductID).Subscribe(bundle =>
			Player.PurchasedIAPBundleIDs.Add(bundle)).AddTo(Root);

		// Every completed purchase opens the thank-you popup, except products whose names start
		// with "city.daily".
		IAPs.IAPCompleted
			.Where(i => !i.Item.Name.StartsWith("city.daily"))
			.Subscribe(_ => UI.MenuOpen.Value = Menu.GemPurchaseThankYouPopup)
			.AddTo(Root);

		// The And chain recomputes when any condition changes. Switch cancels a pending 120-frame
		// delay whenever a new value arrives, so a true that turns false within 120 frames never
		// opens the popup.
		var showBundleTrigger = UI.MenuOpen.Select(m => m == Menu.None)
			.And(UI.ParentMenuOpen.Select(m => m == Menu.None))
			.And(Player.IAPBundleHasBeenShown.Select(shown => !shown))
			.And(Player.PrestigeHappened.Select(hpn => !hpn))
			.And(Player.NextIAPBundleID.Select(id => !string.IsNullOrEmpty(id)))
			// extra delay before showing the bundle
			.Select(shouldShow => Observable.Return(shouldShow).DelayFrame(120))
			.Switch();

		// bundle trigger: tutorial done + no menus open + bundle wasnt shown yet + has a next id
		var openOfferTrigger = showBundleTrigger
			.Where(shouldShow => shouldShow);

		openOfferTrigger.Subscribe(_ =>
		{
			UI.MenuOpen.Value = Menu.BundlePopup;
		}).AddTo(Root);

		// Setting the shown flag makes showBundleTrigger false, which stops the popup from
		// reopening for the same bundle.
		UI.MenuOpen.Where(m => m == Menu.BundlePopup).Subscribe(_ =>
		{
			Player.IAPBundleHasBeenShown.Value = true;
		}).AddTo(Root);
	}

	void AssignNewIAPBundle()
	{
		IAPBundleData bundle = null;
		// if bundle 1 not bought, this goes forever
		if (!Player.PurchasedIAPBundleIDs.Contains("com.selnevan.city.bundle1"))
		{
			bundle = Economy.IAPBundles.Find(b => b.ID == "com.selnevan.city.bundle1");
		}
		else
		{
			// The candidate IDs are bundle2 up to bundleN, where N is the number of bundles; five
			// bundles give 2 to 5. Each must be in the catalog, durables must not yet be bought,
			// and unique rewards need an available legendary.
			var availableResults = Enumerable.Range(2, Economy.IAPBundles.Count - 1)
				.Select(i => "com.selnevan.city.bundle" + i)
				.Where(id => IAPService.Items.ContainsKey(id))
				.Select(id => IAPService.Items[id])
				// not bought
				.Where(iap => iap.IAPType != IAPItemType.BundleDurable || !Player.PurchasedIAPBundleIDs.Contains(iap.ProductID))
				// not legendary or available legendary
				.Where(iap => !iap.Reward.isUniqueReward() || UniqueAvailable()).ToArray();
			if (availableResults.Length > 0)
			{
				// Random.Range with integers excludes the maximum, so each candidate is equally
				// likely.
				var selected = availableResults[Random.Range(0, availableResults.Length)];
				bundle = Economy.IAPBundles.Find(b => b.ID == selected.ProductID);
			}
		}
		// With no candidate or no matching data, the player state is left unchanged.
		if (bundle == null) return;

		// Set offer bundle ID and set timeout
		Player.LastIAPBundlePurchased.Value = true;
		Player.NextIAPBundleID.Value = bundle.ID;
		// The expiry is the current time plus Duration seconds in ticks; 3600 seconds adds
		// 36,000,000,000 ticks.
		Player.IAPBundleTimeStamp.Value = TimeServ.NowTicks() + TimeSpan.FromSeconds(bundle.Duration).Ticks;
		// Clearing the shown flag lets the popup trigger fire for the new bundle.
		Player.IAPBundleHasBeenShown.Value = false;
	}

	bool UniqueAvailable()
	{
		bool willDropLegendary;
		// Only the out flag is used, and the returned building is discarded.
		Rewards.UniqueLegendaryBuildingOrRandom(out willDropLegendary);
		return willDropLegendary;
	}
}
