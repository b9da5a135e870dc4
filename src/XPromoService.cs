using System;
using UniRx;

/// <summary>
/// The sister app being promoted; it moves on to the next one each time the player opens one.
/// </summary>
public class XPromoService
{
	static readonly string[] Apps = { "FA", "BA", "CA", "SA" };

	ReactiveProperty<string> promotedApp = new ReactiveProperty<string>(Apps[0]);

	public IObservable<string> ChangeApp { get { return promotedApp; } }

	public void SetNextXPromoApp()
	{
		promotedApp.Value = Apps[(Array.IndexOf(Apps, promotedApp.Value) + 1) % Apps.Length];
	}
}
