/*
 * Keeps the object hidden at first, then from the next frame shows it only while the service's
 * current app equals MyApp.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class XPromoActiveForApp : MonoBehaviour {

	[Tooltip("Either \'FA\', \'BA\', \'CA\', \'SA\' or \'FB\'")]
	public string MyApp;

	[Inject]
	XPromoService service;

	[Inject]
	void Init() {

		Observable.Concat<bool>(
			Observable.Return(false),

			Observable.NextFrame(FrameCountType.Update)
				.SelectMany(_ => service.ChangeApp.Select(app=>app==MyApp))
		)
		.SubscribeToActive(gameObject)
		.AddTo(this);

	}
}
