using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One preload request: the provider asked, those ahead of it in the queue, and when the first
/// provider last ran out of ads.
/// </summary>
public class AdLoadRequest {
	public AdProvider provider;
	public IEnumerable<AdProvider> alreadyTriedProviders;
	public long timeStampSinceNoAds;

	public Dictionary<string, string> asDictionary (long nowTicks) {
		var result = new Dictionary<string, string> ();
		result.Add ("Provider", provider.GetId ().ToString ());
		result.Add ("Already_Tried", string.Join (",", alreadyTriedProviders.Select (p => p.GetId ().ToString ())));
		result.Add ("Seconds_Without_Ads", ((nowTicks - timeStampSinceNoAds) / TimeSpan.TicksPerSecond).ToString ());
		return result;
	}
}
