// Stand-in for the Chartboost SDK (ChartboostSDK.Chartboost, CBLocation, CBImpressionError): an interstitial is cached the
// frame after cacheInterstitial; a shown one asks shouldDisplayInterstitial, then reports closed the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { Internal, InternetUnavailable, NoAdFound, SessionNotStarted, UserCancellation }

	public class CBLocation
	{
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public static readonly CBLocation Default = new CBLocation("Default");
		public static CBLocation locationFromName(string name) { return new CBLocation(name); }
		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		static readonly HashSet<string> cached = new HashSet<string>();
		static bool autoCache = true;

		public static void setAutoCacheAds(bool autoCacheAds) { autoCache = autoCacheAds; }

		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost] cacheInterstitial " + location);
			StandInFrames.Next(() => { cached.Add(location.ToString()); if (didCacheInterstitial != null) didCacheInterstitial(location); });
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost] showInterstitial " + location);
			if (!cached.Remove(location.ToString()))
			{
				StandInFrames.Next(() => { if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound); });
				return;
			}
			var show = shouldDisplayInterstitial == null || shouldDisplayInterstitial.GetInvocationList().Cast<Func<CBLocation, bool>>().All(f => f(location));
			if (!show) return;
			StandInFrames.Next(() =>
			{
				Debug.Log("[Chartboost] interstitial closed " + location);
				if (didCloseInterstitial != null) didCloseInterstitial(location);
				if (autoCache) cacheInterstitial(location);
			});
		}
	}
}
