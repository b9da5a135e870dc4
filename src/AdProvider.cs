/*
 * Contract for one ad network: identify, initialise, report readiness, cache, show.
 */
using System;
using UniRx;

public interface AdProvider {
	AdNetwork GetId ();
	void Init ();
	ReactiveProperty<bool> AdsReady ();
	void TryToCache ();
	IObservable<AdService.V2PShowResult> Show (AdPlacement placement);
}
