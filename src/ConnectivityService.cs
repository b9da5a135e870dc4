/*
 * Publishes whether Unity reports any internet reachability: it checks at once and then every
 * second, and pushes only changes, so the property holds the latest value.
 */
using UnityEngine;
using Zenject;
using System;
using UniRx;
using Facebook.Unity;

public class ConnectivityService	
{
	// Service to track whether an internet connection is currently available
	public ReactiveProperty<bool> InternetConnectionAvailable;
	
	[Inject]
	public void Init() {
		InternetConnectionAvailable = Observable.Concat(Observable.Return(1L), Observable.Interval(TimeSpan.FromSeconds(1)))
			.Select(_ => Application.internetReachability != NetworkReachability.NotReachable)
			.DistinctUntilChanged()
			.ToReactiveProperty()
			;
	}
}
