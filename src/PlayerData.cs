using System.Collections.Generic;
using Big;
using UniRx;

/// <summary>
/// Everything the player owns and has done in this game. PlayerDataLoader maps it to and from the
/// save; the defaults come from its fallbacks.
/// </summary>
public class PlayerData : BaseData {
	public ReactiveProperty<BigDouble> Money = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> Love = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> PrestigeMoney = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> LifetimeMoney = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> MoneyUntilPrestige = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> LifetimeLove = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> LastPrestigeLifetimeLove = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> KeysRequiredToPrestige = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> LifetimePrestigeMoney = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> SuitcasePrice = new ReactiveProperty<BigDouble>(BigDouble.ZERO);

	public ReactiveProperty<long> Gems = new ReactiveProperty<long>();
	public ReactiveProperty<long> LifetimeGems = new ReactiveProperty<long>();
	public ReactiveProperty<long> FriendsInvited = new ReactiveProperty<long>();
	public ReactiveProperty<long> IAPBundleTimeStamp = new ReactiveProperty<long>();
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
	public ReactiveProperty<int> CityGlobalMultiplier = new ReactiveProperty<int>(1);
	public ReactiveProperty<int> ZaltatiaInfoSeen = new ReactiveProperty<int>();
	public ReactiveProperty<int> SubPrestigeIndex = new ReactiveProperty<int>();
	public ReactiveProperty<int> EpicPrestigeIndex = new ReactiveProperty<int>();
	public ReactiveProperty<int> EpicThemesFound = new ReactiveProperty<int>();
	public ReactiveProperty<int> WorldPrestigeCounter = new ReactiveProperty<int>();
	public ReactiveProperty<int> ExtraCharacterSlots = new ReactiveProperty<int>();
	public ReactiveProperty<int> DailyGiftClaimedDay = new ReactiveProperty<int>();
	public ReactiveProperty<int> DailyGiftCycleIndex = new ReactiveProperty<int>();

	public ReactiveProperty<float> Experience = new ReactiveProperty<float>();
	public ReactiveProperty<float> TaxbreakTimer = new ReactiveProperty<float>();
	public ReactiveProperty<float> DurableTaxbreakMultiplier = new ReactiveProperty<float>(1);
	public ReactiveProperty<float> IAPBundleSuitcaseAdChance = new ReactiveProperty<float>();

	public ReactiveProperty<bool> LastIAPBundlePurchased = new ReactiveProperty<bool>(true);
	public ReactiveProperty<bool> IAPBundleHasBeenShown = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> IAPBetterCarnivalBoosters = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> PrestigeHappened = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> HasOpenedFarmAwayFromXPromo = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> HasOpenedCraftAwayFromXPromo = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> CloudSyncConflict = new ReactiveProperty<bool>();

	public ReactiveProperty<string> NextIAPBundleID = new ReactiveProperty<string>(string.Empty);
	public ReactiveProperty<string> NewsEventUnusedBuilding = new ReactiveProperty<string>(string.Empty);
	public ReactiveProperty<string> LastSeenGameVersion = new ReactiveProperty<string>(string.Empty);

	public List<LotState> CityState = new List<LotState>();
	public List<BuildingState> BuildingStates = new List<BuildingState>();
	public List<CharacterState> CharacterStates = new List<CharacterState>();
	public Dictionary<string, FBPlayer> FBPlayers = new Dictionary<string, FBPlayer>();
	public ReactiveCollection<string> UnlockedAchievementIDs = new ReactiveCollection<string>();
	public ReactiveCollection<string> PurchasedIAPBundleIDs = new ReactiveCollection<string>();
	public List<string> DevGiftsOpened = new List<string>();
	public ReactiveCollection<ZaltatiaPlayer> ZaltatiaPlayers = new ReactiveCollection<ZaltatiaPlayer>();

	public bool AchievementServicePermissionState;
	public string AchievementPermissionAskedVersion;
	public int LifeTimeGiftsSent;
	public int LifeTimeGiftsOpened;
	public long GiftsPopUpTimeStamp;

	public PlayerData(long nowTicks) : base(nowTicks) {}

	/// <summary>
	/// Moves the game's own tick stamps of a cloud save into the local clock, the way
	/// CloudSaveManager.ApplyTimeOffset does for the BaseData ones.
	/// </summary>
	public static BaseData CloudSaveOffsetAdjuster(long offset, BaseData data) {
		var player = (PlayerData) data;
		player.GiftsPopUpTimeStamp = shift(player.GiftsPopUpTimeStamp, offset);
		player.IAPBundleTimeStamp.Value = shift(player.IAPBundleTimeStamp.Value, offset);
		player.NewsEventEndTime.Value = shift(player.NewsEventEndTime.Value, offset);
		player.DailyGiftClaimedTime.Value = shift(player.DailyGiftClaimedTime.Value, offset);
		foreach (var fbPlayer in player.FBPlayers.Values)
			fbPlayer.GiftTimeStamp = shift(fbPlayer.GiftTimeStamp, offset);
		player.CityState.ForEach(lot => lot.Started.Value = shift(lot.Started.Value, offset));
		return player;
	}

	static long shift(long ticks, long offset) {
		// 0 stands for "never" and stays so.
		return ticks > 0 && ticks > offset ? ticks - offset : ticks;
	}
}
