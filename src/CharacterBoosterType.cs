/// <summary>
/// Parsed by name from the character_data table.
/// </summary>
public enum CharacterBoosterType {
	multiplyCoins,
	multiplyCoinsWhilePlaying,
	multiplyCoinsWhileOffline,
	multiplyLove,
	multiplyActiveReward,
	xpMultiplier,
	minusProductionTime,
	minusUpgradesPrice,
	minusActiveElementCooldown,
	removeShortage
}

public enum CharacterBoosterLevelUpType {
	multiply,
	plus
}
