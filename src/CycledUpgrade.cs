/*
 * Produces an endless price list for upgrades by pairing each item with the next booster and
 * multiplying the price. The first item costs exactly initialCost.
 */
using Big;
using System.Collections.Generic;

public class CycledUpgrade
{
	public BigDouble initialCost;
	public float masterMultiplier;
	public float[] multipliers;
	public Booster[] boosters;

	public IEnumerable<UpgradeItem> upgradeItems() {
		IEnumerator<float> ms = multipliers.InfiniteCycle().GetEnumerator();
		IEnumerator<Booster> bs = boosters.InfiniteCycle().GetEnumerator();
		bs.MoveNext();
		yield return new UpgradeItem { booster = bs.Current, price = initialCost };
		// masterMultiplier is applied once, before the first multiplier. For example, initialCost
		// 10, masterMultiplier 2 and a first multiplier of 3 give the second item a price of 60.
		BigDouble currentPrice = initialCost * masterMultiplier;
		while (true) {
			ms.MoveNext();
			bs.MoveNext();
			currentPrice *= ms.Current;
			yield return new UpgradeItem { booster = bs.Current, price = currentPrice };
		}
	}
}
