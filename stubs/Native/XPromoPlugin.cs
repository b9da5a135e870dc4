// Stand-in for the cross-promotion native plugin (XPromoPlugin): no app is installed unless a test adds its code to
// XPromoPlugin.Installed (stand-in only); opening an app or a URL is printed and reported on XPromoActions.
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;

public class XPromoAction
{
	public string Action, App, Campaign, Url;
	public Dictionary<string, string> asDictionary()
	{
		return new Dictionary<string, string> { { "Action", Action }, { "App", App ?? "" }, { "Campaign", Campaign ?? "" }, { "Url", Url ?? "" } };
	}
}

public static class XPromoPlugin
{
	public static readonly HashSet<string> Installed = new HashSet<string>();
	static readonly Subject<XPromoAction> actions = new Subject<XPromoAction>();
	public static System.IObservable<XPromoAction> XPromoActions => actions;

	public static bool checkForExternalApp(string app) { return Installed.Contains(app); }
	public static string installedApps() { return string.Join(",", Installed); }

	public static void openAppOnDevice(string app, string campaign = "")
	{
		var installed = Installed.Contains(app);
		Debug.Log("[XPromo] " + (installed ? "open app " : "open store page of ") + app + " campaign " + campaign);
		actions.OnNext(new XPromoAction { Action = installed ? "OpenApp" : "OpenStore", App = app, Campaign = campaign });
	}

	public static void OpenURL(string url)
	{
		Debug.Log("[XPromo] open URL " + url);
		actions.OnNext(new XPromoAction { Action = "OpenURL", Url = url });
	}
}
