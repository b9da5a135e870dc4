using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Firebase.Analytics;
using Zenject;

/// <summary>
/// Sends each game event to Firebase and to Facebook app events, with the global parameters of
/// each added. The caller's dictionary is copied, not changed.
/// </summary>
public class AnalyticsService
{
	[Inject] GameAnalyticsParameters globals;

	public void trackEvent(string name, Dictionary<string, string> parameters)
	{
		var firebase = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
		var facebook = firebase.ToDictionary(p => p.Key, p => (object)p.Value);

		globals.AddFirebaseParameters(firebase);
		FirebaseAnalytics.LogEvent(name, firebase.Select(p => new Parameter(p.Key, p.Value)).ToArray());

		globals.AddFacebookParameters(facebook);
		FB.LogAppEvent(name, null, facebook);
	}
}
