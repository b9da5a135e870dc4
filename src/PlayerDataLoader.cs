/*
 * Converts a PlayerData object to and from its JSONObject save record. fillBaseData reads each
 * known key through JSONExtracting with a fallback factory, so a missing key yields a default
 * instead of failing. Create builds a fresh PlayerData and runs that same reader on an empty
 * JSONObject, so a new player gets exactly those defaults. fillJson writes the fields back,
 * leaving several out when they are not above their default, and the reader's defaults restore
 * them on load. Both directions call the base class first, and lot, building and character lists
 * go through the injected BuildingStateLoader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// Keys written in fillJson must match the keys read in fillBaseData, and the condition for
/// omitting a key must match the default the reader supplies, or a round trip changes the value.
/// </summary>
public class PlayerDataLoader : BaseDataConverterImpl
{
    /// <summary>
    /// Supplies the lot, building and character state lists in fillBaseData, both for saved arrays
    /// and for the empty-array fallback.
    /// </summary>
    [Inject] private BuildingStateLoader buildingLoader;
    [Inject] private SaveLoad saveLoad;
    /// <summary>
    /// Its NormalSuitcaseInitialCoinCost is both the reader's default SuitcasePrice and the
    /// writer's threshold for saving that price.
    /// </summary>
    [Inject] private GameSettings gameSettings;
    /// <summary>
    /// Only Create uses this, to stamp a new PlayerData with the current tick count.
    /// </summary>
    [Inject] private TimeService timeService;
    
    /// <summary>
    /// Passing an empty JSONObject makes every key miss, so each field takes its fallback: for
    /// example Money 0, LifetimeConstructed 1, KeysRequiredToPrestige -1 and SuitcasePrice the
    /// setting's initial coin cost.
    /// </summary>
    public override BaseData Create()
    {
        var newPD = new PlayerData(timeService.NowTicks());
        
        fillBaseData(new JSONObject(), newPD);
        
        return newPD;
    }

    /// <summary>
    /// The cast below throws InvalidCastException if baseData is not a PlayerData. Each
    /// JSONExtracting call gets a lambda for the default, so defaults that need work, such as the
    /// loader calls, only run when the key is absent.
    /// </summary>
    public override void fillBaseData(JSONObject json, BaseData baseData)
    {
        base.fillBaseData(json, baseData);
        
        PlayerData Player = (PlayerData) baseData;
        
        // fillJson saves the BigDouble fields as their ToString text, so asBigDouble has to accept
        // that text form for values to survive a reload.
        Player.Money.Value = JSONExtracting.asBigDouble(json, "Money", ()=>(BigDouble)0);
        Player.Gems.Value = JSONExtracting.asLong(json, "Gems", ()=>0);
        Player.Love.Value = JSONExtracting.asBigDouble(json, "Love", ()=> (BigDouble)0);
        // fillJson skips PrestigeMoney unless it is above zero, which this zero default then
        // restores.
        Player.PrestigeMoney.Value = JSONExtracting.asBigDouble(json, "PrestigeMoney", () => (BigDouble)0);
        Player.LifetimeMoney.Value = JSONExtracting.asBigDouble(json, "LifetimeMoney", () => (BigDouble)0);
        Player.MoneyUntilPrestige.Value = JSONExtracting.asBigDouble(json, "MoneyUntilPrestige",() => (BigDouble)0);
        Player.LifetimeGems.Value = JSONExtracting.asLong(json, "LifetimeGems", () => 0);
        Player.LifetimeLove.Value = JSONExtracting.asBigDouble(json, "LifetimeLove", () => (BigDouble)0);
        Player.LastPrestigeLifetimeLove.Value =
            JSONExtracting.asBigDouble(json, "LastPrestigeLifetimeLove", () => (BigDouble) 0);
        // fillJson always writes this key, so the -1 default only appears for records lacking it,
        // such as the one Create builds.
        Player.KeysRequiredToPrestige.Value = JSONExtracting.asBigDouble(json, "KeysRequiredToPrestige", () => (BigDouble)(-1));
        Player.LifetimePrestigeMoney.Value = JSONExtracting.asBigDouble(json, "LifetimePrestigeMoney", () => (BigDouble)0);
        Player.LifetimeSuitcasesFound.Value = JSONExtracting.asInt(json, "LifetimeSuitcasesFound", () => 0);
        Player.LifetimeSuitcases.Value = JSONExtracting.asInt(json, "LifetimeSuitcases", () => 0);
        Player.LifetimeInvestments.Value = JSONExtracting.asInt(json, "LifetimeInvestments", () => 0);
        Player.LifetimePowers.Value = JSONExtracting.asInt(json, "LifetimePowers", () => 0);
        Player.LifetimeTaxbreaks.Value = JSONExtracting.asInt(json, "LifetimeTaxbreaks", () => 0);
        Player.LifetimeCarnivals.Value = JSONExtracting.asInt(json, "LifetimeCarnivals", () => 0);
        // Unlike the other lifetime counters, this one defaults to 1, not 0.
        Player.LifetimeConstructed.Value = JSONExtracting.asInt(json, "LifetimeConstructed", () => 1);
        Player.TutorialStep.Value = JSONExtracting.asInt(json, "TutorialStep", () => 0);
        Player.Experience.Value = JSONExtracting.asFloat(json, "Experience", () => 0);
        // The dictionary comes from FBPlayer.JSONToFBPlayers, which must read the per-player field
        // names FBPlayersToJSON writes; an absent key gives an empty dictionary.
        Player.FBPlayers = JSONExtracting.asCustom(json, "FBPlayers",
            f => new Dictionary<string, FBPlayer>(FBPlayer.JSONToFBPlayers(f)),
            () => new Dictionary<string, FBPlayer>());
        Player.FriendsInvited.Value = JSONExtracting.asLong(json, "FriendsInvited", () => 0);
        // JSONToStringList reads each element's str, matching the string objects CollectionToJSON
        // adds.
        Player.UnlockedAchievementIDs = JSONExtracting.asCustom(json, "UnlockedAchievementIDs",
            jobj => new ReactiveCollection<string>(JSONToStringList(jobj)),
            () => new ReactiveCollection<string>());
        Player.AchievementServicePermissionState = JSONExtracting.asBool(json, "AchievementServicePermissionState", () => false);
        Player.AchievementPermissionAskedVersion = JSONExtracting.asString(json, "AchievementPermissionAskedVersion", () => "none");
        Player.CoinUpgrades.Value = JSONExtracting.asInt(json, "CoinUpgrades", () => 0);
        Player.LoveUpgrades.Value = JSONExtracting.asInt(json, "LoveUpgrades", () => 0);
        Player.BuildingsErected.Value = JSONExtracting.asInt(json, "BuildingsErected", () => 0);
        Player.TaxbreakTimer.Value = JSONExtracting.asFloat(json, "TaxbreakTimer", () => 0);
        Player.DurableTaxbreakMultiplier.Value = JSONExtracting.asFloat(json, "DurableTaxbreakMultiplier", () => 1);
        // fillJson does not write AdsInSession, so each load sets it to 0 whatever it held before
        // saving.
        Player.AdsInSession = JSONExtracting.asInt(json, "AdsInSession", () => 0);
        Player.UnopenedSuitcases.Value = JSONExtracting.asInt(json, "UnopenedSuitcases", () => 0);
        Player.UnopenedSilverSuitcases.Value = JSONExtracting.asInt(json, "UnopenedSilverSuitcases", () => 0);
        Player.UnopenedGoldenSuitcases.Value = JSONExtracting.asInt(json, "UnopenedGoldenSuitcases", () => 0);
        Player.UnopenedDiamondSuitcases.Value = JSONExtracting.asInt(json, "UnopenedDiamondSuitcases", () => 0);
        // Paired with the writer's check against the same setting: a price equal to that cost is
        // not saved and comes back here as the cost.
        Player.SuitcasePrice.Value = JSONExtracting.asBigDouble(json, "SuitcasePrice", () => gameSettings.NormalSuitcaseInitialCoinCost);
        Player.CityGlobalMultiplier.Value = JSONExtracting.asInt(json, "CityGlobalMultiplier", () => 1);
        // When the key is absent the loader still runs, on an empty ARRAY, so whatever it builds
        // for an empty list becomes the state. fillJson saves only lots with ErectedTimes above
        // zero.
        Player.CityState = JSONExtracting.asCustom(json, "CityState", f =>  buildingLoader.LoadLotStates(f), ()=> buildingLoader.LoadLotStates(JSONObject.Create(JSONObject.Type.ARRAY)));
        // Same pattern as CityState; the writer keeps only entries with Level above zero.
        Player.BuildingStates = JSONExtracting.asCustom(json, "BuildingStates",
            f =>  buildingLoader.LoadBuildingStates(f),
            ()=> buildingLoader.LoadBuildingStates(JSONObject.Create(JSONObject.Type.ARRAY)));
        // The JSON key is "Characters", not the property name; both directions use that key.
        Player.CharacterStates = JSONExtracting.asCustom(json, "Characters",
            f =>  buildingLoader.LoadCharacterStates(f), 
            ()=> buildingLoader.LoadCharacterStates(JSONObject.Create(JSONObject.Type.ARRAY)));
        Player.LifeTimeGiftsSent = JSONExtracting.asInt(json, "LifeTimeGiftsSent", () => 0);
        Player.LifeTimeGiftsOpened = JSONExtracting.asInt(json, "LifeTimeGiftsOpened", () => 0);
        Player.GiftsPopUpTimeStamp = JSONExtracting.asLong(json, "GiftsPopUpTimeStamp", () => 0);
        // Plain List, not reactive; read back through GiftingService.JSONToDevGiftIDs from the
        // string array DevGiftIDsToJSON writes.
        Player.DevGiftsOpened = JSONExtracting.asCustom(json, "DevGiftsOpened",
            f => new List<string>(GiftingService.JSONToDevGiftIDs(f)), ()=> new List<string>());
        // Defaults to -1 rather than 0 when the key is absent.
        Player.ZaltatiaInfoSeen.Value = JSONExtracting.asInt(json, "ZaltatiaInfoSeen", () => -1);
        // asCustom yields a plain List that is then wrapped in a ReactiveCollection. fillJson
        // omits the key when there are no players, and the empty-list fallback covers that case.
        Player.ZaltatiaPlayers = new ReactiveCollection<ZaltatiaPlayer>(JSONExtracting.asCustom(json, "ZaltatiaPlayers",
            ZaltatiaRunner.JSONToZaltatiaPlayers, () => new List<ZaltatiaPlayer>()));
        Player.NextIAPBundleID.Value = JSONExtracting.asString(json, "NextIAPBundleID", () => string.Empty);
        // Defaults to true, unlike the other IAP bundle flags.
        Player.LastIAPBundlePurchased.Value = JSONExtracting.asBool(json, "LastIAPBundlePurchased", () => true);
        Player.IAPBundleHasBeenShown.Value = JSONExtracting.asBool(json, "IAPBundleHasBeenShown", () => false);
        Player.IAPBundleTimeStamp.Value = JSONExtracting.asLong(json, "IAPBundleTimeStamp", () => 0);
        Player.PurchasedIAPBundleIDs = JSONExtracting.asCustom(json, "PurchasedIAPBundleIDs",
            jobj => new ReactiveCollection<string>(JSONToStringList(jobj)),
            () => new ReactiveCollection<string>());
        Player.IAPBundleSuitcaseAdChance.Value = JSONExtracting.asFloat(json, "IAPBundleSuitcaseAdChance", () => 0);
        Player.IAPBetterCarnivalBoosters.Value = JSONExtracting.asBool(json, "IAPBetterCarnivalBoosters", () => false);
        Player.NewsEventEndTime.Value = JSONExtracting.asLong(json, "NewsEventEndTime", () => 0);
        // A missing key falls back to the fixed building name "TownHall01".
        Player.NewsEventUnusedBuilding.Value = JSONExtracting.asString(json, "NewsEventUnusedBuilding", () => "TownHall01");
        Player.LastSeenGameVersion.Value = JSONExtracting.asString(json, "LastSeenGameVersion", () => "0.0.0");
        Player.PrestigeHappened.Value = JSONExtracting.asBool(json, "PrestigeHappened", () => false);
        Player.LifetimePrestiges.Value = JSONExtracting.asLong(json, "LifetimePrestiges", () => 0);
        Player.SubPrestigeIndex.Value = JSONExtracting.asInt(json, "SubPrestigeIndex", () => 0);
        Player.EpicPrestigeIndex.Value = JSONExtracting.asInt(json, "EpicPrestigeIndex", () => 0);
        Player.EpicThemesFound.Value = JSONExtracting.asInt(json, "EpicThemesFound", () => 0);
        Player.WorldPrestigeCounter.Value = JSONExtracting.asInt(json, "WorldPrestigeCounter", () => 0);
        Player.ExtraCharacterSlots.Value = JSONExtracting.asInt(json, "ExtraCharacterSlots", () => 0);
        Player.CarnivalsUntilPrestige.Value = JSONExtracting.asLong(json, "CarnivalsUntilPrestige", () => 0);
        // Defaults to -1, while the cycle index and claim time default to 0.
        Player.DailyGiftClaimedDay.Value = JSONExtracting.asInt(json, "DailyGiftClaimedDay", () => -1);
        Player.DailyGiftClaimedTime.Value = JSONExtracting.asLong(json, "DailyGiftClaimedTime", () => 0);
        Player.DailyGiftCycleIndex.Value = JSONExtracting.asInt(json, "DailyGiftCycleIndex", () => 0);
        // The writer stores these two flags only when true, and a missing key reads as false.
        Player.HasOpenedFarmAwayFromXPromo.Value = JSONExtracting.asBool(json, "HasOpenedFarmAwayFromXPromo", () => false);
        Player.HasOpenedCraftAwayFromXPromo.Value = JSONExtracting.asBool(json, "HasOpenedCraftAwayFromXPromo", () => false);
    }

    /// <summary>
    /// The base fields are written first, then this class's fields. A key left out here is rebuilt
    /// from fillBaseData's default on load, so any new conditional write needs a default equal to
    /// the omitted value.
    /// </summary>
    public override void fillJson(JSONObject json, BaseData baseData)
    {
        base.fillJson(json, baseData);
        
        PlayerData Player = (PlayerData)baseData;
        
        // BigDouble values go in as their ToString text, not as JSON numbers.
        json.AddField("Money", Player.Money.Value.ToString());
        
        // Gems is left out unless above zero, and reading restores 0.
        if(Player.Gems.Value > 0)
            json.AddField("Gems", Player.Gems.Value);
        json.AddField("Love", Player.Love.Value.ToString());
        json.AddField("LifetimeMoney", Player.LifetimeMoney.Value.ToString());
        json.AddField("MoneyUntilPrestige", Player.MoneyUntilPrestige.Value.ToString());
        if(Player.LifetimeGems.Value > 0)
            json.AddField("LifetimeGems", Player.LifetimeGems.Value);
        json.AddField("LifetimeLove", Player.LifetimeLove.Value.ToString());
        // Omitted unless above zero; the reader's zero default restores it.
        if (Player.LastPrestigeLifetimeLove.Value > 0)
            json.AddField("LastPrestigeLifetimeLove", Player.LastPrestigeLifetimeLove.Value.ToString());
        json.AddField("KeysRequiredToPrestige", Player.KeysRequiredToPrestige.Value.ToString());
        if(Player.PrestigeMoney.Value > 0)
            json.AddField("PrestigeMoney", Player.PrestigeMoney.Value.ToString());
        if(Player.LifetimePrestigeMoney.Value > 0)
            json.AddField("LifetimePrestigeMoney", Player.LifetimePrestigeMoney.Value.ToString());
        json.AddField("LifetimeSuitcasesFound", Player.LifetimeSuitcasesFound.Value);
        json.AddField("LifetimeSuitcases", Player.LifetimeSuitcases.Value);
        json.AddField("LifetimeInvestments", Player.LifetimeInvestments.Value);
        json.AddField("LifetimePowers", Player.LifetimePowers.Value);
        json.AddField("LifetimeTaxbreaks", Player.LifetimeTaxbreaks.Value);
        json.AddField("LifetimeCarnivals", Player.LifetimeCarnivals.Value);
        json.AddField("LifetimeConstructed", Player.LifetimeConstructed.Value);
        json.AddField("TutorialStep", Player.TutorialStep.Value);
        json.AddField("Experience", Player.Experience.Value);
        json.AddField("FBPlayers", FBPlayersToJSON(Player));
        json.AddField("FriendsInvited", Player.FriendsInvited.Value);
        json.AddField("UnlockedAchievementIDs", CollectionToJSON(Player.UnlockedAchievementIDs));
        json.AddField("AchievementServicePermissionState", Player.AchievementServicePermissionState);
        json.AddField("AchievementPermissionAskedVersion", Player.AchievementPermissionAskedVersion);
        // Both upgrade counters and BuildingsErected are saved only when above zero and default to
        // 0 on load.
        if(Player.CoinUpgrades.Value > 0)
            json.AddField("CoinUpgrades", Player.CoinUpgrades.Value);
        if(Player.LoveUpgrades.Value > 0)
            json.AddField("LoveUpgrades", Player.LoveUpgrades.Value);
        if(Player.BuildingsErected.Value > 0)
            json.AddField("BuildingsErected", Player.BuildingsErected.Value);
        json.AddField("TaxbreakTimer", Player.TaxbreakTimer.Value);
        json.AddField("DurableTaxbreakMultiplier", Player.DurableTaxbreakMultiplier.Value);
        json.AddField("UnopenedSuitcases", Player.UnopenedSuitcases.Value);
        json.AddField("UnopenedSilverSuitcases", Player.UnopenedSilverSuitcases.Value);
        json.AddField("UnopenedGoldenSuitcases", Player.UnopenedGoldenSuitcases.Value);
        json.AddField("UnopenedDiamondSuitcases", Player.UnopenedDiamondSuitcases.Value);
        // Saved only when above the setting's initial coin cost. With a cost of 100, a price of
        // 100 is left out and reloads as 100, while a price of 250 is written as text.
        if (Player.SuitcasePrice.Value > gameSettings.NormalSuitcaseInitialCoinCost)
            json.AddField("SuitcasePrice", Player.SuitcasePrice.Value.ToString());
        json.AddField("CityGlobalMultiplier", Player.CityGlobalMultiplier.Value);
        // Only lots with ErectedTimes above zero are saved, so a lot whose count is zero reappears
        // on load only if LoadLotStates creates it from the shorter array.
        json.AddField("CityState", new JSONObject(Player.CityState.Where(s=> s.ErectedTimes.Value > 0).Select(bs => bs.toJSON()).ToArray()));
        // Buildings and characters with Level zero or below are dropped; each kept entry is
        // serialized by its own toJSON.
        json.AddField("BuildingStates", new JSONObject(Player.BuildingStates.Where(s=> s.Level.Value > 0).Select(bs => bs.toJSON()).ToArray()));
        json.AddField("Characters", new JSONObject(Player.CharacterStates.Where(s=> s.Level.Value > 0).Select(bs => bs.toJSON()).ToArray()));
        // These gift counters and the timestamp are plain fields rather than reactive properties,
        // so they are written without .Value.
        json.AddField("LifeTimeGiftsSent", Player.LifeTimeGiftsSent);
        json.AddField("LifeTimeGiftsOpened", Player.LifeTimeGiftsOpened);
        json.AddField("GiftsPopUpTimeStamp", Player.GiftsPopUpTimeStamp);
        json.AddField("DevGiftsOpened", DevGiftIDsToJSON(Player));
        json.AddField("ZaltatiaInfoSeen", Player.ZaltatiaInfoSeen.Value);
        // Each player is saved as its ToString() text, and the field is omitted when empty;
        // ZaltatiaRunner.JSONToZaltatiaPlayers must parse that same text form.
        if (Player.ZaltatiaPlayers.Count() > 0)
            json.AddField("ZaltatiaPlayers",
                new JSONObject(Player.ZaltatiaPlayers.Select(pl => JSONObject.CreateStringObject(pl.ToString()))
                    .ToArray()));
        json.AddField("NextIAPBundleID", Player.NextIAPBundleID.Value);
        json.AddField("LastIAPBundlePurchased", Player.LastIAPBundlePurchased.Value);
        json.AddField("IAPBundleHasBeenShown", Player.IAPBundleHasBeenShown.Value);
        json.AddField("IAPBundleTimeStamp", Player.IAPBundleTimeStamp.Value);
        // Same string array form as the achievement IDs; JSONToStringList reads it back.
        json.AddField("PurchasedIAPBundleIDs", CollectionToJSON(Player.PurchasedIAPBundleIDs));
        json.AddField("IAPBundleSuitcaseAdChance", Player.IAPBundleSuitcaseAdChance.Value);
        json.AddField("IAPBetterCarnivalBoosters", Player.IAPBetterCarnivalBoosters.Value);
        json.AddField("NewsEventEndTime", Player.NewsEventEndTime.Value);
        json.AddField("NewsEventUnusedBuilding", Player.NewsEventUnusedBuilding.Value);
        json.AddField("LastSeenGameVersion", Player.LastSeenGameVersion.Value);
        json.AddField("PrestigeHappened", Player.PrestigeHappened.Value);
        json.AddField("LifetimePrestiges", Player.LifetimePrestiges.Value);
        json.AddField("SubPrestigeIndex", Player.SubPrestigeIndex.Value);
        json.AddField("EpicPrestigeIndex", Player.EpicPrestigeIndex.Value);
        json.AddField("EpicThemesFound", Player.EpicThemesFound.Value);
        json.AddField("WorldPrestigeCounter", Player.WorldPrestigeCounter.Value);
        // Omitted unless above zero; the reader's default is 0.
        if(Player.ExtraCharacterSlots.Value > 0)
            json.AddField("ExtraCharacterSlots", Player.ExtraCharacterSlots.Value);
        json.AddField("CarnivalsUntilPrestige", Player.CarnivalsUntilPrestige.Value);
        json.AddField("DailyGiftClaimedDay", Player.DailyGiftClaimedDay.Value);
        json.AddField("DailyGiftClaimedTime", Player.DailyGiftClaimedTime.Value);
        json.AddField("DailyGiftCycleIndex", Player.DailyGiftCycleIndex.Value);
        // Stored only when true; an absent key reads back as false.
        if (Player.HasOpenedFarmAwayFromXPromo.Value)
            json.AddField("HasOpenedFarmAwayFromXPromo", Player.HasOpenedFarmAwayFromXPromo.Value);
        if (Player.HasOpenedCraftAwayFromXPromo.Value)
            json.AddField("HasOpenedCraftAwayFromXPromo", Player.HasOpenedCraftAwayFromXPromo.Value);
    }
    
    /// <summary>
    /// Each string is added as an element with Add, so JSONToStringList can read it back by index;
    /// an empty collection produces an object with no elements.
    /// </summary>
    private JSONObject CollectionToJSON(ReactiveCollection<string> listString)
    {
        var jsonListString = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var name in listString)
        {
            jsonListString.Add(JSONObject.CreateStringObject(name));
        }

        return jsonListString;
    }

    /// <summary>
    /// A null input yields an empty list rather than an exception. Every element is read through
    /// str, so a non-string element contributes whatever str holds for it.
    /// </summary>
    private List<string> JSONToStringList(JSONObject jobj)
    {
        var names = new List<string>();
        if(jobj == null)
            return names;

        for (var i = 0; i < jobj.Count; i++)
        {
            names.Add(jobj[i].str);
        }

        return names;
    }
    
    /// <summary>
    /// Produces an object keyed by each dictionary key, each value holding Id, Name, Playing,
    /// Invited and GiftTimeStamp; FBPlayer.JSONToFBPlayers has to read those same names.
    /// </summary>
    private JSONObject FBPlayersToJSON(PlayerData Player)
    {
        var jsonFBPlayers = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var player in Player.FBPlayers)
        {
            var jsonPlayer = new JSONObject(JSONObject.Type.OBJECT);
            jsonPlayer.AddField("Id", player.Value.Id);
            jsonPlayer.AddField("Name", player.Value.Name);
            jsonPlayer.AddField("Playing", player.Value.Playing);
            jsonPlayer.AddField("Invited", player.Value.Invited);
            jsonPlayer.AddField("GiftTimeStamp", player.Value.GiftTimeStamp);
            jsonFBPlayers.AddField(player.Key, jsonPlayer);
        }

        return jsonFBPlayers;
    }
    
    /// <summary>
    /// Same element-by-element form as CollectionToJSON, but for the plain List of opened gift IDs.
    /// </summary>
    private JSONObject DevGiftIDsToJSON(PlayerData Player)
    {
        var jsonDevGiftIDs = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var gift in Player.DevGiftsOpened)
        {
           jsonDevGiftIDs.Add(JSONObject.CreateStringObject(gift));
        }

        return jsonDevGiftIDs;
    }
}
