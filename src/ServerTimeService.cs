using UniRx;
using Zenject;

/// <summary>
/// Whether the clock can be trusted for server-checked rewards: while online, or once a server
/// time has been seen.
/// </summary>
public class ServerTimeService {
	[Inject] UnbiasedTimeService time;
	[Inject] ConnectivityService connectivity;

	public ReadOnlyReactiveProperty<bool> IsSynced;

	[Inject]
	void Init() {
		IsSynced = connectivity.InternetConnectionAvailable
			.Select(online => online || time.HasServerUtcOffset())
			.ToReadOnlyReactiveProperty();
	}
}
