/*
 * Defines the character table rows and the math that turns them into upgrade prices and booster
 * strengths. CharacterData prices an upgrade on the curve X·Y^level + C and inverts that curve to
 * find the level a key amount reaches. Each row owns booster rows whose multiplier grows with
 * level, either geometrically or linearly. CharacterBooster ties a booster row to a live
 * CharacterState, and TargetedCharacterBooster adds a predicate choosing the targets it affects.
 */
using System.Collections.Generic;
using Big;
using UnityEngine;
using System;

/// <summary>
/// Holds information loaded from the character_data table.
/// </summary>
[Serializable]
public class CharacterData {
	public int id;
	public float upgradeCostX;
	public float upgradeCostY;
	public BigDouble upgradeCostC;
	public long maxLevel;
	public List<CharacterBoosterData> boosterDatas;
	public Gender gender;

	/// <summary>
	/// Level 0 and any level at or past maxLevel price at positive infinity, so minimum-price
	/// searches pass over them. Example: X=10, Y=2, C=5, level 3 gives 10·8+5 = 85.
	/// </summary>
	public BigDouble upgradeCost(long level) {
		if (level == 0 || level >= maxLevel)
			return BigDouble.PositiveInfinity;
		return (upgradeCostX * BigDouble.Pow(upgradeCostY, level) + upgradeCostC).RoundSmall();
	}

	public long affordsUpgradeToLevel(BigDouble keys) {
		var partBeforePow = (keys - upgradeCostC) / upgradeCostX;
		var denominator = upgradeCostY;
		// Solves keys = X·Y^L + C for L with base-10 logs, taking the BigDouble's log as log10 of
		// its numerator plus its exponent. Example: keys 85, C 5, X 10 gives 8, and 0.903/0.301 =
		// 3.
		var numerator = Mathf.Log((float) partBeforePow.numerator, 10) + partBeforePow.exponent;
		var denominatorLog = Mathf.Log(denominator, 10);
		var numeratorDividedByDenominator = numerator / denominatorLog;
		if (numeratorDividedByDenominator >= maxLevel)
			return maxLevel;
		// The cast truncates, so a fractional level rounds down to the last fully affordable one.
		return (long) numeratorDividedByDenominator;
	}
}

/// <summary>
/// Holds information loaded from the character_data table.
/// </summary>
public class CharacterBoosterData {
	public CharacterBoosterType type;
	public CharacterBoosterLevelUpType levelUpType;
	public float initialAmount;
	public float levelUpAmount;
	public List<RawFilter> filtersRaw;

	/// <summary>
	/// At level 0, cooldown and shortage boosters give 0 and other types give a neutral 1. From
	/// level 1, multiply gives initial·amount^(level−1) and plus gives initial + amount·(level−1).
	/// Example: 1.1 and 1.1 at level 3 multiply to 1.331.
	/// </summary>
	public BigDouble currentMultiplier(long level) {
		if (level == 0)
			switch(type)
			{
				case CharacterBoosterType.minusActiveElementCooldown:
				case CharacterBoosterType.removeShortage:
					return 0;

				default:
					return 1;
			}
		switch (levelUpType) {
		case CharacterBoosterLevelUpType.multiply:
			return initialAmount * BigDouble.Pow(levelUpAmount, level - 1);
		case CharacterBoosterLevelUpType.plus:
			return initialAmount + levelUpAmount * (level - 1);
		default:
			throw new System.Exception("Cannot calculate multiplier for: " + type);
		}
	}

	/// <summary>
	/// Calculates the amount to be shown in the character description.
	/// Calculates n - 1 as percentage.
	/// </summary>
	/// <returns>The amount.</returns>
	/// <param name="level">Level.</param>
	public BigDouble boosterAmount(long level) {
		switch (type) {
		case CharacterBoosterType.multiplyCoins:
		case CharacterBoosterType.multiplyCoinsWhilePlaying:
		case CharacterBoosterType.multiplyCoinsWhileOffline:
		case CharacterBoosterType.multiplyLove:
		case CharacterBoosterType.multiplyActiveReward:
		case CharacterBoosterType.xpMultiplier:
		case CharacterBoosterType.minusProductionTime:
		case CharacterBoosterType.minusUpgradesPrice:
			// Example: a multiplier of 1.25 is shown as 25.
			return ((currentMultiplier(level) - 1) * 100).RoundSmall();
        case CharacterBoosterType.minusActiveElementCooldown:
            return (currentMultiplier(level)).RoundSmall();
        default:
			return 1;
		}
	}
}

public class CharacterBooster {
	public CharacterBoosterData Data;
	public CharacterState Character;
	public UniRx.ReadOnlyReactiveProperty<BigDouble> CurrentMultiplier;
}

public class TargetedCharacterBooster<A> {
	public CharacterBooster Booster;
	public Func<A, bool> AppliesToTarget;
}
