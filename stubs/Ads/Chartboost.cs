// Stand-in for the Chartboost SDK (ChartboostSDK.Chartboost, CBLocation, CBImpressionError): an interstitial is cached the
// frame after cacheInterstitial; a shown one asks shouldDisplayInterstitial, then reports closed the next frame. Nothing is
// cached unless asked (the game turns auto-caching off).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound }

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

		/// <summary>
		/// The argument is ignored here, unlike the Chartboost SDK, where true makes it fetch a new
		/// ad after each show; this stub never caches on its own.
		/// </summary>
		public static void setAutoCacheAds(bool autoCacheAds) { }

		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost] cacheInterstitial " + location);
			UniRx.FrameLoop.AfterFrames(0, () => { cached.Add(location.ToString()); if (didCacheInterstitial != null) didCacheInterstitial(location); });
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost] showInterstitial " + location);
			if (!cached.Remove(location.ToString()))
			{
				UniRx.FrameLoop.AfterFrames(0, () => { if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound); });
				return;
			}
			if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) return;
			UniRx.FrameLoop.AfterFrames(0, () =>
			{
				Debug.Log("[Chartboost] interstitial closed " + location);
				if (didCloseInterstitial != null) didCloseInterstitial(location);
			});
		}
	}
}
