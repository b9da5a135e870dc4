// Stand-in for the AppLovin Unity plugin (static AppLovin): a rewarded interstitial becomes ready the frame after it is asked
// to load; a shown ad reports displayed and began, then hidden, over the next frames. Events reach the listener GameObject's
// onAppLovinEventReceived(string), as the plugin's UnitySendMessage does.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class AppLovin
{
	static string listener;
	static bool ready;

	public static void SetSdkKey(string key) { Debug.Log("[AppLovin] SetSdkKey " + key); }
	public static void InitializeSdk() { Debug.Log("[AppLovin] InitializeSdk"); }
	public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }
	public static bool IsIncentInterstitialReady() { return ready; }

	public static void LoadRewardedInterstitial()
	{
		Debug.Log("[AppLovin] LoadRewardedInterstitial");
		UniRx.FrameLoop.AfterFrames(0, () => { ready = true; Send("LOADEDREWARDED"); });
	}

	public static void ShowRewardedInterstitial(string placement)
	{
		Debug.Log("[AppLovin] ShowRewardedInterstitial " + placement + (ready ? "" : " (no ad loaded)"));
		if (!ready) return;
		ready = false;
		UniRx.FrameLoop.AfterFrames(0, () =>
		{
			Send("DISPLAYEDREWARDED");
			Send("VIDEOBEGAN");
			UniRx.FrameLoop.AfterFrames(0, () => Send("HIDDENREWARDED"));
		});
	}

	static void Send(string ev)
	{
		Debug.Log("[AppLovin] event " + ev);
		foreach (var go in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			var mb = go.name == listener ? go.GetComponent<MonoBehaviour>() : null;
			var m = mb == null ? null : mb.GetType().GetMethod("onAppLovinEventReceived");
			if (m != null) m.Invoke(mb, new object[] { ev });
		}
	}
}
