/*
 * Chartboost provider that uses the "XPromo" location and reports its own network id.
 */
using ChartboostSDK;

public class ChartboostXPromoProvider : ChartboostProvider {
    public ChartboostXPromoProvider() {
        location = CBLocation.locationFromName("XPromo");
        network = AdNetwork.ChartBoostXPromo;
    }
}
