/*
 * Public fields with default tuning values, inherited from BaseSettings, that the rest of the game
 * reads. They cover store and sync targets, the prestige formulas, upgrade and suitcase prices,
 * tax-break timing, gifting cooldowns, carnival and bundle-offer pacing, and reminder delays.
 */
using System.Collections.Generic;
using Big;
using UnityEngine;

/// <summary>
/// The game's tuning values. Times are in seconds unless named otherwise.
/// </summary>
public class GameSettings : BaseSettings {
	// Servers and store
	public string CloudSyncUrl = "http://127.0.0.1:8765/";
	public string FacebookAppId = "100000000000001";
	public string AndroidUpdateUrl = "market://details?id=com.selnevan.city";
	public List<string> Segments = new List<string> { "default" };
	public bool DebugBuild = false;

	// Prestige: love = 1337 * (earnings / 10^exp)^root + intersect; keys likewise from love
	public long PrestigePointFormulaDenominatorExp = 6;
	public float PrestigePointFormulaRoot = 0.5f;
	public int PrestigePointFormulaIntersect = 0;
	public long HardPrestigePointFormulaDenominatorExp = 6;
	public float HardPrestigePointFormulaRoot = 0.5f;
	public int HardPrestigePointFormulaIntersect = 0;
	public int PrestigeProfitMultiplierBasePercentage = 1;
	public float PrestigeRequirementUpgradeMultiplier = 1f;
	public int PrestigeRequirementUpgradeMultiplierRateToZero = 10;
	public BigDouble InitialMoneyAfterPrestige = 50;
	public int NumPrestigeLocations = 3;
	public int NumPrestigeThemes = 3;
	public int AvailableCharacterSlots = 2;
	public long CharacterRetireGemCost = 25;
	/// <summary>
	/// A straight line from 100 at 0 to 500 at 4, so evaluating it at 2 gives 300.
	/// </summary>
	public AnimationCurve SlotPrices = AnimationCurve.Linear(0, 100, 4, 500);

	// Town upgrades
	public BigDouble CoinUpgradeInitialCost = 100;
	public float CoinUpgradeCostMultiplier = 2f;
	public BigDouble LoveUpgradeInitialCost = 50;
	public float LoveUpgradeCostMultiplier = 2f;

	// Suitcases and rewards
	public BigDouble NormalSuitcaseInitialCoinCost = 100;
	public float NormalSuitcasePriceMultiplier = 1.5f;
	public long SilverSuitcaseGemCost = 20;
	public long GoldSuitcaseGemCost = 50;
	public long DiamondSuitcaseGemCost = 150;
	public int GemsFromLevelUp = 5;
	public BigDouble GiftMinCoins = 100;
	public BigDouble GiftMinLove = 5;

	// Tax breaks
	public float TaxbreakBonusX = 3f;
	/// <summary>
	/// 7200 seconds is two hours.
	/// </summary>
	public float TaxbreakDuration = 7200f;
	public float TaxbreakExtendTime = 7200f;
	/// <summary>
	/// 14400 seconds caps a tax break at four hours.
	/// </summary>
	public float TaxbreakMaxDuration = 14400f;
	/// <summary>
	/// 28800 seconds is eight hours, double the normal cap.
	/// </summary>
	public float NewsEventTaxbreakMaxDuration = 28800f;

	// Gifting and Facebook
	public int GiftSendCooldown = 120;
	public int GiftingPopupCooldown = 60;
	public float FriendProfitBonus = 0.05f;

	// Tappable elements
	public int ActiveElementCoolDownSeconds = 10;
	public float ActiveElementDisplayChance = 0.5f;
	public float NewsEventActiveElementSpawnIntervalMin = 3f;
	public float NewsEventActiveElementSpawnIntervalMax = 6f;

	// Carnival
	public float CarnivalDuration = 20f;
	public int CarnivalMaxTaps = 20;
	public int CarnivalsPerPrestige = 3;

	// Bundle offers
	public float OfferDelaySecs = 2f;
	public int OfferEveryNthReplace = 3;
	public int OfferEveryNthReplaceLowSpender = 5;
	public int OfferEveryNthSession = 3;

	// Local notifications: reminders, in seconds after the game goes to the background
	public List<int> NotificationTimings = new List<int> { 3600, 28800, 86400 };
}
