/// <summary>
/// Pairs a booster with its price; MultiplyPrice returns a new item sharing the booster.
/// </summary>
public class UpgradeItem {

    public Booster booster;
    public Big.BigDouble price;

    public UpgradeItem() {}

    public UpgradeItem MultiplyPrice(Big.BigDouble multiplier) {
        return new UpgradeItem {
            booster = booster,
            price = price * multiplier
        };
    }

}
