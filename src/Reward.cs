/*
 * A table reward made of a type and a float amount, with helpers to round, scale and classify it.
 * MultiplyAmount returns a new Reward and leaves this one unchanged.
 */
using System;

public class Reward {
	public RewardType Type;
	public float Amount;

	/// <summary>
	/// Reads the tables' "TypeXamount" form, e.g. "addToGemsX50" or "multiplyCoinsX1.5".
	/// </summary>
	public static Reward parseReward(string raw) {
		// Split breaks at every capital X and is case-sensitive. "multiplyCoinsX1.5" gives
		// "multiplyCoins" and "1.5", and the lowercase x in "addToExp" is not a separator.
		var tk = raw.Split("X".ToCharArray());
		return new Reward() {
			Type = tk.asEnum<RewardType>(0, tk.toError<RewardType>()),
			Amount = tk.asFloat(1, tk.toError<float>())
		};
	}

	public int IntAmount() {
		// Math.Round defaults to banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
		return (int)Math.Round(Amount);
	}

	public Reward MultiplyAmount(float factor) {
		return new Reward() { Type = Type, Amount = Amount * factor };
	}

	/// <summary>
	/// Exactly the types RewardService.AddResourceReward handles.
	/// </summary>
	public bool isResourceReward() {
		switch(Type) {
			case RewardType.addToGems:
			case RewardType.addToKeys:
			case RewardType.multiplyCoins:
			case RewardType.multiplyCoinRate:
			case RewardType.multiplyLove:
			case RewardType.addToSuitcases:
			case RewardType.addToSilverSuitcases:
			case RewardType.addToGoldenSuitcases:
			case RewardType.addToDiamondSuitcases:
			case RewardType.addToExp:
			case RewardType.openBlueprintToGold:
			case RewardType.openAllDailyRewards:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Exactly the types RewardService.AddBoosterReward handles.
	/// </summary>
	public bool isBoosterReward() {
		switch(Type) {
			case RewardType.addToHours:
			case RewardType.addToDays:
			case RewardType.multiplyGlobal:
			case RewardType.deliveriesMultiplier:
			case RewardType.suitcaseFromAdChanceTo:
			case RewardType.addToCarnivalRewards:
				return true;
			default:
				return false;
		}
	}

	public bool isUniqueReward() {
		return Type == RewardType.UniqueBlueprintLegendary;
	}

	public bool isSuitcaseReward() {
		// All four suitcase types also count as resource rewards.
		return Type == RewardType.addToSuitcases || Type == RewardType.addToSilverSuitcases
			|| Type == RewardType.addToGoldenSuitcases || Type == RewardType.addToDiamondSuitcases;
	}
}
