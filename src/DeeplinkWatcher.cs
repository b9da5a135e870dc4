/*
 * On each foreground event, asks the Facebook SDK for the app link and exposes the raw results and
 * their non-null URLs; querying stops once Root is destroyed.
 */
using System;
using UniRx;
using Facebook.Unity;
using Zenject;
using UnityEngine;

public class DeeplinkWatcher {
	[Inject(Id="Root")]
	GameObject root;
	[Inject]
	SessionService sessionService;
	public IObservable<IAppLinkResult> LaunchUrlResults;
	public ReadOnlyReactiveProperty<string> LaunchUrls;
	
	[Inject]
	void Init() {
		LaunchUrlResults = sessionService.appComesForeground.SelectMany(_ => {
			// Each query gets its own subject, which completes after its single callback, so
			// SelectMany adds one result per foreground event.
			var callback = new Subject<IAppLinkResult>();
			FB.GetAppLink((result) => {
				callback.OnNext(result);
				callback.OnCompleted();
			});
			
			return callback;
		})
		.TakeUntilDestroy(root)
		.ToReadOnlyReactiveProperty();
		
		LaunchUrls = LaunchUrlResults
			.Where(r => r.Url != null)
			.Select(r => r.Url)
			.ToSequentialReadOnlyReactiveProperty();
	}
}
