/*
 * Chartboost provider that uses the "Direct" location and reports its own network id.
 */
using ChartboostSDK;

public class ChartboostDirectProvider : ChartboostProvider {
    public ChartboostDirectProvider() {
        location = CBLocation.locationFromName("Direct");
        network = AdNetwork.ChartBoostDirect;
    }
}
