using System;
using UniRx;

/// <summary>
/// A network without an SDK in this build: never ready, and a show fails at once.
/// </summary>
public abstract class AbstractEmptyAdProvider : AdProvider {
	ReactiveProperty<bool> adsReady = new ReactiveProperty<bool> (false);

	public abstract AdNetwork GetId ();

	public void Init () {
	}

	public ReactiveProperty<bool> AdsReady () {
		return adsReady;
	}

	public void TryToCache () {
	}

	public IObservable<AdService.V2PShowResult> Show (AdPlacement placement) {
		return Observable.Return (AdService.V2PShowResult.Failed);
	}
}
