using System;
using UnityEngine;
using UniRx;
using Zenject;

/// <summary>
/// Sessions and play time. A session starts with the game (on its first frame, once the scene's
/// services are made and listen) and again when the app comes back after a long break.
/// appComesForeground fires for each subscriber at once (the start) and on every resume; offline
/// earnings (TaxbreakRunner, LotEconomyRunner) are computed then from TicksSinceLastSave, the save
/// being written on pause.
/// </summary>
public class SessionService {
	const long NEW_SESSION_AFTER_TICKS = 5 * TimeSpan.TicksPerMinute;

	[Inject] BaseData data;
	[Inject] TimeService timeService;
	[Inject(Id = "Root")] GameObject root;

	public IObservable<bool> appComesForeground;
	public IObservable<bool> newUser;

	long playingSince;
	long pausedAt;

	[Inject]
	void Init() {
		newUser = Observable.Return(data.SessionNumber.Value == 0);
		appComesForeground = Observable.EveryApplicationPause().Where(paused => !paused).Select(_ => true).StartWith(true);
		playingSince = timeService.NowTicks();
		Observable.NextFrame().Subscribe(_ => startSession()).AddTo(root);

		Observable.EveryApplicationPause().Subscribe(paused => {
			var now = timeService.NowTicks();
			if (paused) {
				data.TicksPlayed += now - playingSince;
				pausedAt = now;
			}
			playingSince = now;
			if (!paused && now - pausedAt >= NEW_SESSION_AFTER_TICKS) {
				startSession();
			}
		}).AddTo(root);
	}

	void startSession() {
		var now = timeService.NowTicks();
		data.LastSessionStart.Value = now;
		data.DaysRetained.Value = (int) TimeSpan.FromTicks(now - data.InstallTime).TotalDays;
		data.AdsInSession = 0;
		data.SessionNumber.Value += 1;
	}

	public long TicksSinceLastSave() {
		return timeService.NowTicks() - data.LastSaved;
	}

	public long TicksInCurrentSession() {
		return timeService.NowTicks() - data.LastSessionStart.Value;
	}

	public long TicksPlayedInLifetime() {
		return data.TicksPlayed + timeService.NowTicks() - playingSince;
	}
}
