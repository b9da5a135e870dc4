/*
 * Holds the string keys the game uses to look up localized text, kept as public constants grouped
 * by feature. Keys gathers every constant's value through reflection. DumpToConsole prints that
 * list to the Unity log so the whole set can be checked at run time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LocalizeKey {
    // CODE
    public const string BoosterPlotProfitTitle = "CODE.Booster.Plot.Profit.Title";
    /// <summary>
    /// Each plot booster has a Title key here and a matching Text key in the next block, and both
    /// blocks list the same five boosters in the same order.
    /// </summary>
    public const string BoosterPlotAddToStackTitle = "CODE.Booster.Plot.AddToStack.Title";
    public const string BoosterPlotUnlockAutomatorTitle = "CODE.Booster.Plot.UnlockAutomator.Title";
    public const string BoosterPlotCutPriceTitle = "CODE.Booster.Plot.CutPrice.Title";
    public const string BoosterPlotCutTimeTitle = "CODE.Booster.Plot.CutTime.Title";

    public const string BoosterPlotProfitText = "CODE.Booster.Plot.Profit.Text";
    public const string BoosterPlotAddToStackText = "CODE.Booster.Plot.AddToStack.Text";
    public const string BoosterPlotUnlockAutomatorText = "CODE.Booster.Plot.UnlockAutomator.Text";
    public const string BoosterPlotCutPriceText = "CODE.Booster.Plot.CutPrice.Text";
    public const string BoosterPlotCutTimeText = "CODE.Booster.Plot.CutTime.Text";


    /// <summary>
    /// Global boosters use the same Title and Text pairing as the plot boosters, with three entries
    /// in each block.
    /// </summary>
    public const string BoosterGlobalProfitTitle = "CODE.Booster.Global.Profit.Title";
    public const string BoosterGlobalCutTimeTitle = "CODE.Booster.Global.CutTime.Title";
    public const string BoosterGlobalSeedBoostTitle = "CODE.Booster.Global.SeedBoost.Title";

    public const string BoosterGlobalProfitText = "CODE.Booster.Global.Profit.Text";
    public const string BoosterGlobalCutTimeText = "CODE.Booster.Global.CutTime.Text";
    public const string BoosterGlobalSeedBoostText = "CODE.Booster.Global.SeedBoost.Text";

    public const string BoosterBannerGoldBought = "CODE.Booster.Banner.GoldBought.Text";
    public const string BoosterBannerSeedBought = "CODE.Booster.Banner.SeedBought.Text";

    /// <summary>
    /// Each of these Facebook keys uses the CODE.Facebook prefix and ends in .Text, like most keys
    /// in this section.
    /// </summary>
    public const string FacebookAddedFarmer = "CODE.Facebook.AddedFarmerForPlot.Text";
    public const string FacebookLoginFailed = "CODE.Facebook.LoginFailed.Text";
    public const string FacebookLoggedIn = "CODE.Facebook.LoggedIn.Text";
    public const string FacebookLoggedOut = "CODE.Facebook.LoggedOut.Text";
    public const string FacebookSelectFarmers = "CODE.Facebook.SelectFarmersForPlot.Text";

    public const string IAPItemBuy = "CODE.IapItem.Price.Text";
    public const string IAPItemAmountOfGems = "CODE.IapItem.AmountOfGems.Text";

    public const string MilestoneLevelUpProfit = "CODE.Milestones.Profit.Text";
    public const string MilestoneLevelUpCuttime = "CODE.Milestones.Cuttime.Text";

    public const string WelcomeBackButtonAdAvailable = "CODE.WelcomeBack.AdAvailable.Button.Text";
    public const string WelcomeBackButtonNoAdAvailable = "CODE.WelcomeBack.NoAdAvailable.Button.Text";

    public const string HarvestNewHarvestText = "CODE.Harvest.NewHarvest.Text";

    // CSV
    public const string purchaseWarningText01 = "boots.purchaseWarningText01";
    public const string purchaseWarningText02 = "boots.purchaseWarningText02";

    /// <summary>
    /// Tutorial goal keys follow numeric order, with tutorialgoal032 placed between the 03 and 04
    /// entries; its value keeps the same spelling as its name.
    /// </summary>
    public const string tutorialgoal01 = "tutorial.goal.01";
    public const string tutorialgoal02 = "tutorial.goal.02";
    public const string tutorialgoal03 = "tutorial.goal.03";
    public const string tutorialgoal032 = "tutorial.goal.032";
    public const string tutorialgoal04 = "tutorial.goal.04";
    public const string tutorialgoal05 = "tutorial.goal.05";
    public const string tutorialgoal06 = "tutorial.goal.06";
    public const string tutorialgoal07 = "tutorial.goal.07";
    public const string tutorialgoal08 = "tutorial.goal.08";

    /// <summary>
    /// The failure key extends the friendFarmerAdded key with a .Failed segment, so the two differ
    /// only in that part.
    /// </summary>
    public const string friendFarmerAdded = "Main.notification.friendFarmerAdded.Text";
    public const string gemsBought = "Main.notification.gemsBought";
    public const string checkConnection = "Main.notification.checkConnection";
    public const string addingFriendFarmerFailed = "Main.notification.friendFarmerAdded.Failed.Text";

    public const string forceUpdateBody = "ForceUpdate.Body";
    public const string forceUpdateButton = "ForceUpdate.Button";
    public const string forceUpdateTitle = "ForceUpdate.Title";
    public const string ShoeboxFoundText = "CODE.ShoeboxFound.Text";
    public const string CropNameLevelUp = "CODE.FarmMastery.CropNameLevelUp.text";
    public const string CropNameDiscovered = "CODE.FarmMastery.CropNameDiscovered.text";
    public const string CropNameFound = "CODE.FarmMastery.CropNameFound.text";

    /// <summary>
    /// The constant's name and the key it holds differ here. Code refers to the constant, while the
    /// text is looked up by the key value.
    /// </summary>
    public const string GemShoeboxBuy = "boots.purchaseThankYou07";

    /// <summary>
    /// This value is a full dotted path rather than one of the short forms used elsewhere, and
    /// lookups compare the string as written.
    /// </summary>
    public const string RudolfTimer = "Main.harvestMenuEntry.contentPanel.popupTable.watchToStartButton.eventTimer.eventTimer";

    /// <summary>
    /// GetFields with no arguments returns the public fields. IsLiteral keeps only const ones, so a
    /// public field that is not const would be skipped. GetValue(null) works because const fields
    /// are static. Reflection does not promise declaration order, so the sequence may differ from
    /// the source layout.
    /// </summary>
    public static IEnumerable<string> Keys()
    {
        var fi = typeof(LocalizeKey).GetFields();
        return fi.Where(p => p.IsLiteral).Select(p => p.GetValue(null) as string);
    }

    public static void DumpToConsole()
    {
        // The header comes first, then each key on its own line, and the whole dump is written as
        // one log entry.
        Debug.Log("LOCALIZE KEYS\n" + string.Join("\n", Keys().ToArray()));
    }
}
