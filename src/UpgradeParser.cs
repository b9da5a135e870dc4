/*
 * Builds a CycledUpgrade from a named TSV resource. Boosters and cost multipliers come from its
 * rows, and the starting cost and overall multiplier come from GameSettings. The coin and love
 * methods differ only in the resource and the settings they pass.
 */
using Zenject;
using System.Linq;

public class UpgradeParser {

	[Inject]
	GameSettings gameSettings;

    public UpgradeParser() {}

    CycledUpgrade parseCycledUpgrades(string name, Big.BigDouble initialCost, float costUpgradeMultiplier) {
        // Skips the first two rows of the resource.
        var rows = TSVParser.parser.parseResource(name).Skip(2);
        var bs = rows.Select(r => r.asCustom(0, Booster.parseBooster, TSVExtracting.toError<Booster>(r))).ToArray();
        // Only rows with a value in column 1 count, so multipliers can be shorter than boosters
        // and their indexes need not match. A value that does not parse as a float becomes 1.
        var ms = rows
            .Where(r=>r.nonEmpty(1))
            .Select(r => r.asFloat(1, _=> 1f))
            .ToArray();
        return new CycledUpgrade {
            initialCost = initialCost,
            masterMultiplier = costUpgradeMultiplier,
            boosters = bs,
            multipliers = ms
        };
    }

    public CycledUpgrade parseCoinUpgrades() {
        return parseCycledUpgrades(
            "coin_priced_upgrades",
            gameSettings.CoinUpgradeInitialCost,
            gameSettings.CoinUpgradeCostMultiplier
        );
    }

    public CycledUpgrade parseLoveUpgrades() {
        return parseCycledUpgrades(
            "love_priced_upgrades",
            gameSettings.LoveUpgradeInitialCost,
            gameSettings.LoveUpgradeCostMultiplier
        );
    }
}
