// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): src only imports the namespace, so it holds one empty type.
namespace GameAnalyticsSDK
{
	public static class GameAnalytics { }
}
