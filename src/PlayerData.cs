/*
 * The player's persistent state as reactive properties grouped by value type: BigDouble
 * currencies, long counters and tick stamps, int counters, float timers and multipliers, bool
 * flags and string ids. It also holds the city's lots, the buildings, the characters, Facebook
 * friends and several id collections. Services such as GameService write these fields directly.
 * CloudSaveOffsetAdjuster shifts every positive tick stamp of a cloud copy by one offset, so that
 * times saved on another device line up with this one.
 */
using System.Collections.Generic;
using Big;
using UniRx;

/// <summary>
/// Everything the player owns and has done in this game. PlayerDataLoader maps it to and from the
/// save; the defaults come from its fallbacks.
/// </summary>
public class PlayerData : BaseData {
	/// <summary>
	/// GameService.AddFundsGold credits this together with LifetimeMoney and MoneyUntilPrestige;
	/// BuyWithGold debits only this.
	/// </summary>
	public ReactiveProperty<BigDouble> Money = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> Love = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> PrestigeMoney = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> LifetimeMoney = new ReactiveProperty<BigDouble>();
	/// <summary>
	/// Only ever raised by AddFundsGold in GameService, never lowered there.
	/// </summary>
	public ReactiveProperty<BigDouble> MoneyUntilPrestige = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> LifetimeLove = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> LastPrestigeLifetimeLove = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> KeysRequiredToPrestige = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> LifetimePrestigeMoney = new ReactiveProperty<BigDouble>();
	public ReactiveProperty<BigDouble> SuitcasePrice = new ReactiveProperty<BigDouble>();

	/// <summary>
	/// A long, matching the long cost taken by GameService.BuyWithGems.
	/// </summary>
	public ReactiveProperty<long> Gems = new ReactiveProperty<long>();
	public ReactiveProperty<long> LifetimeGems = new ReactiveProperty<long>();
	public ReactiveProperty<long> FriendsInvited = new ReactiveProperty<long>();
	public ReactiveProperty<long> IAPBundleTimeStamp = new ReactiveProperty<long>();
	/// <summary>
	/// End of the active news event in ticks; NewsEventRunner finds the event by subtracting its
	/// duration, and any end at or before now, including 0, means no active event.
	/// </summary>
	public ReactiveProperty<long> NewsEventEndTime = new ReactiveProperty<long>();
	public ReactiveProperty<long> LifetimePrestiges = new ReactiveProperty<long>();
	public ReactiveProperty<long> CarnivalsUntilPrestige = new ReactiveProperty<long>();
	public ReactiveProperty<long> DailyGiftClaimedTime = new ReactiveProperty<long>();

	public ReactiveProperty<int> LifetimeSuitcasesFound = new ReactiveProperty<int>();
	public ReactiveProperty<int> LifetimeSuitcases = new ReactiveProperty<int>();
	public ReactiveProperty<int> LifetimeInvestments = new ReactiveProperty<int>();
	public ReactiveProperty<int> LifetimePowers = new ReactiveProperty<int>();
	public ReactiveProperty<int> LifetimeTaxbreaks = new ReactiveProperty<int>();
	public ReactiveProperty<int> LifetimeCarnivals = new ReactiveProperty<int>();
	public ReactiveProperty<int> LifetimeConstructed = new ReactiveProperty<int>();
	public ReactiveProperty<int> TutorialStep = new ReactiveProperty<int>();
	public ReactiveProperty<int> CoinUpgrades = new ReactiveProperty<int>();
	public ReactiveProperty<int> LoveUpgrades = new ReactiveProperty<int>();
	public ReactiveProperty<int> BuildingsErected = new ReactiveProperty<int>();
	public ReactiveProperty<int> UnopenedSuitcases = new ReactiveProperty<int>();
	public ReactiveProperty<int> UnopenedSilverSuitcases = new ReactiveProperty<int>();
	public ReactiveProperty<int> UnopenedGoldenSuitcases = new ReactiveProperty<int>();
	public ReactiveProperty<int> UnopenedDiamondSuitcases = new ReactiveProperty<int>();
	public ReactiveProperty<int> CityGlobalMultiplier = new ReactiveProperty<int>();
	public ReactiveProperty<int> ZaltatiaInfoSeen = new ReactiveProperty<int>();
	public ReactiveProperty<int> SubPrestigeIndex = new ReactiveProperty<int>();
	public ReactiveProperty<int> EpicPrestigeIndex = new ReactiveProperty<int>();
	public ReactiveProperty<int> EpicThemesFound = new ReactiveProperty<int>();
	public ReactiveProperty<int> WorldPrestigeCounter = new ReactiveProperty<int>();
	public ReactiveProperty<int> ExtraCharacterSlots = new ReactiveProperty<int>();
	public ReactiveProperty<int> DailyGiftClaimedDay = new ReactiveProperty<int>();
	public ReactiveProperty<int> DailyGiftCycleIndex = new ReactiveProperty<int>();

	/// <summary>
	/// AddXP's int amounts are added to this float.
	/// </summary>
	public ReactiveProperty<float> Experience = new ReactiveProperty<float>();
	public ReactiveProperty<float> TaxbreakTimer = new ReactiveProperty<float>();
	/// <summary>
	/// IncreaseDurableTaxbreaksTo keeps the larger of this and its argument, so it never lowers the
	/// value.
	/// </summary>
	public ReactiveProperty<float> DurableTaxbreakMultiplier = new ReactiveProperty<float>();
	public ReactiveProperty<float> IAPBundleSuitcaseAdChance = new ReactiveProperty<float>();

	public ReactiveProperty<bool> LastIAPBundlePurchased = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> IAPBundleHasBeenShown = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> IAPBetterCarnivalBoosters = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> PrestigeHappened = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> HasOpenedFarmAwayFromXPromo = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> HasOpenedCraftAwayFromXPromo = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> CloudSyncConflict = new ReactiveProperty<bool>();

	public ReactiveProperty<string> NextIAPBundleID = new ReactiveProperty<string>();
	public ReactiveProperty<string> NewsEventUnusedBuilding = new ReactiveProperty<string>();
	public ReactiveProperty<string> LastSeenGameVersion = new ReactiveProperty<string>();

	/// <summary>
	/// One LotState per lot; GameService builds a runner per entry keyed by BlockSpot, so spots
	/// must be unique.
	/// </summary>
	public List<LotState> CityState;
	public List<BuildingState> BuildingStates;
	public List<CharacterState> CharacterStates;
	public Dictionary<string, FBPlayer> FBPlayers;
	public ReactiveCollection<string> UnlockedAchievementIDs;
	public ReactiveCollection<string> PurchasedIAPBundleIDs;
	public List<string> DevGiftsOpened;
	public ReactiveCollection<ZaltatiaPlayer> ZaltatiaPlayers;

	public bool AchievementServicePermissionState;
	public string AchievementPermissionAskedVersion;
	public int LifeTimeGiftsSent;
	public int LifeTimeGiftsOpened;
	public long GiftsPopUpTimeStamp;

	/// <summary>
	/// The tick time is handed on to BaseData.
	/// </summary>
	public PlayerData(long nowTicks) : base(nowTicks) {}

	/// <summary>
	/// Moves the game's own tick stamps of a cloud save into the local clock, the way
	/// CloudSaveManager.ApplyTimeOffset does for the BaseData ones.
	/// </summary>
	public static BaseData CloudSaveOffsetAdjuster(long offset, BaseData data) {
		// The cast throws if data is not a PlayerData.
		var player = (PlayerData) data;
		// Every game-owned stamp goes through shift, so stamps at or below the offset are kept as
		// they are.
		player.GiftsPopUpTimeStamp = shift(player.GiftsPopUpTimeStamp, offset);
		player.IAPBundleTimeStamp.Value = shift(player.IAPBundleTimeStamp.Value, offset);
		player.NewsEventEndTime.Value = shift(player.NewsEventEndTime.Value, offset);
		player.DailyGiftClaimedTime.Value = shift(player.DailyGiftClaimedTime.Value, offset);
		// FBPlayers and CityState must be set before this runs; a null collection throws here.
		foreach (var fbPlayer in player.FBPlayers.Values)
			fbPlayer.GiftTimeStamp = shift(fbPlayer.GiftTimeStamp, offset);
		// Each lot's round start moves with the clock, so rounds in progress keep their elapsed
		// time.
		player.CityState.ForEach(lot => lot.Started.Value = shift(lot.Started.Value, offset));
		return player;
	}

	/// <summary>
	/// With offset 500, a stamp of 2000 becomes 1500 and a stamp of 300 stays 300. With offset
	/// -200, a stamp of 1000 becomes 1200. A shifted stamp therefore never drops to 0 or below.
	/// </summary>
	static long shift(long ticks, long offset) {
		// 0 stands for "never" and stays so.
		return ticks > 0 && ticks > offset ? ticks - offset : ticks;
	}
}
