using System;
using UniRx;

/// <summary>
/// The part of the save that is not specific to this game: identity, session and time stamps
/// (ticks), settings and the ad history.
/// </summary>
public class BaseData {
	public string originatorId = Guid.NewGuid().ToString();
	public string playerId = Guid.NewGuid().ToString();
	public string DeviceName = Environment.MachineName;
	public long SaveFileVersion = 5;
	public long LastSaved;
	public string LastSavedBy = string.Empty;
	public long InstallTime;
	public long TicksPlayed;
	public long OriginatorLastSaveCloud;
	public bool InUtcTime = true;
	public int AdsInLifetime;
	public int AdsInSession;
	public int PurchasesMade;
	public ReactiveProperty<long> LastSessionStart = new ReactiveProperty<long>();
	public ReactiveProperty<int> SessionNumber = new ReactiveProperty<int>();
	public ReactiveProperty<int> DaysRetained = new ReactiveProperty<int>();
	public ReactiveProperty<bool> NotificationDecision = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> MusicOn = new ReactiveProperty<bool>(true);
	public ReactiveProperty<bool> SoundsOn = new ReactiveProperty<bool>(true);
	public ReactiveProperty<bool> HasReviewed = new ReactiveProperty<bool>();
	public ReactiveProperty<int> ReviewState = new ReactiveProperty<int>();
	public ReactiveProperty<string> Email = new ReactiveProperty<string>(string.Empty);
	public ReactiveCollection<AdWatchedAt> AdsWatched = new ReactiveCollection<AdWatchedAt>();

	public BaseData(long nowTicks) {
		LastSaved = nowTicks;
		InstallTime = nowTicks;
		LastSessionStart.Value = nowTicks;
	}
}

/// <summary>
/// One watched ad, read by FrequencyCaps for the daily caps and cooldowns.
/// </summary>
public class AdWatchedAt {
	public AdPlacement placement;
	public long time;
}
