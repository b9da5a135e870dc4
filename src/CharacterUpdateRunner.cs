using System;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// Upgrades the character of one card (bound by CharacterStateInstaller), paid with prestige money (keys).
/// </summary>
public class CharacterUpdateRunner
{
	[Inject] ReactiveProperty<CharacterState> CharacterStates;
	[Inject] PlayerData playerData;
	[Inject] GameService gameService;

	public IObservable<BigDouble> NextUpgradePrice;
	public IObservable<bool> Upgradeable;
	public IObservable<bool> MaxLevelReached;

	[Inject]
	void Init() {
		// upgradeCost is infinite for a locked character and at max level, so neither is upgradeable.
		NextUpgradePrice = CharacterStates.Select(cs => cs.Level.Select(l => cs.data.upgradeCost(l))).Switch();
		Upgradeable = NextUpgradePrice.CombineLatest(playerData.PrestigeMoney, (price, keys) => keys >= price);
		MaxLevelReached = CharacterStates.Select(cs => cs.Level.Select(l => l >= cs.data.maxLevel)).Switch();
	}

	public void UpgradeCharacter() {
		var cs = CharacterStates.Value;
		gameService.BuyWithPrestigeMoney(cs.data.upgradeCost(cs.Level.Value), "upgrade_character", () => cs.Level.Value += 1);
	}
}
