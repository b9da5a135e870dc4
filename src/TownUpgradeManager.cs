/*
 * Shows an upgrade notification when more upgrades are affordable than the lowest count seen since
 * the menu was last closed. It also buys the next coin or love item. The count merges coin and
 * love affordability. A baseline is lowered as the count drops and is reset whenever this object
 * is disabled.
 */
using System;
using System.Linq;
using Big;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class TownUpgradeManager : MonoBehaviour
{
	[Inject] private PlayerUpgrades playerUpgrades;
	[Inject] private PlayerData playerData;
	[Inject] private GameService gameService;

	public GameObject UpgradeNotification;

	
	[Inject]
	private void Init()
	{
		InitializeUpgradeAvailableNotification();
	}

	public void InitializeUpgradeAvailableNotification()
	{
		// Counts the upgrades that can be bought now, from 0 to 2, one point each for coin and
		// love.
		IReactiveProperty<int> availableCounts =
			playerUpgrades.CanAffordNextCoinItem.Select(a => !a ? 0 : 1)
				.CombineLatest(playerUpgrades.IsAllowedToBuyNextLoveItem.Select(a => !a ? 0 : 1), (a, b) => a + b)
				.ToReactiveProperty();

		IReactiveProperty<int> minimumSeen = new ReactiveProperty<int>(0);

		// The baseline only ever drops here. If the count falls to 0 and later rises to 1, the
		// notification shows again.
		availableCounts.Where(a => a < minimumSeen.Value).Subscribe(m => { minimumSeen.Value = m; }).AddTo(this);
		// Closing the menu marks everything currently available as seen. For example, if 1 item is
		// affordable on disable, the notification stays hidden until the count reaches 2.
		gameObject.OnDisableAsObservable().Subscribe(_ => { minimumSeen.Value = availableCounts.Value; }).AddTo(this);

		IObservable<bool> notificationVisible = availableCounts.CombineLatest(minimumSeen, (avail, min) => avail > min).DistinctUntilChanged();

		notificationVisible.SubscribeToActive(UpgradeNotification).AddTo(this);

	}

	// The menu's buttons: the next coin item is paid in coins, the next love item in love.
	public void BuyNextCoinItem()
	{
		// The price is read at click time. CoinUpgrades advances only inside the callback passed
		// to BuyWithGold.
		gameService.BuyWithGold(playerUpgrades.NextCoinItem.Value.price, () => playerData.CoinUpgrades.Value++);
	}

	public void BuyNextLoveItem()
	{
		// Checks only the first value of the permission. If it is false, nothing is spent or
		// counted.
		playerUpgrades.IsAllowedToBuyNextLoveItem.Take(1).Where(allowed => allowed).Subscribe(_ =>
		{
			playerData.Love.Value -= playerUpgrades.NextLoveItem.Value.price;
			playerData.LoveUpgrades.Value++;
		});
	}
}
