/*
 * Syncs a player's BaseData save with a cloud service over HTTP, using the current Facebook access
 * token. AutoCloudSync loads the cloud envelope through GetCloudSavedGame, which rejects save
 * versions above 5 and shifts stored times by the server clock offset. MaybeSelectCloudProgress
 * then adopts the cloud copy only when it came from another originator and local progress is not
 * past the threshold. Adopting writes the save to disk, uploads it again and publishes on
 * cloudSyncEvents. Setting reloadScene to true then resyncs the time service from
 * LastServerTimestamp and loads the Main scene.
 */
using UniRx;
using Facebook.Unity;
using UnityEngine;
using System;
using System.Text;
using System.Net;
using System.Collections.Generic;
using Zenject;

public class CloudSaveManager
{
	/// <summary>
	/// An HTTP load or save fails with a timeout error after this many seconds; AutoCloudSync wraps
	/// the load in a 10 second timeout, which fires first.
	/// </summary>
	public const int CLOUD_TIMEOUT_S = 15;
	public delegate int PlayerLevelDelegate(BaseData player);
	public delegate BaseData TimeOffsetAdjuster(long offset, BaseData baseData);
	public const string PLATFORM = "android";
	[Inject]
	SaveLoad saveLoad;
	[Inject]
	LocalizationService loc;
	[Inject]
	UnbiasedTimeService timeService;
	[Inject]
	GameSettings settings;

	public ReactiveProperty<bool> reloadScene = new ReactiveProperty<bool>(false);
	public Subject<SyncConflictResolved> cloudSyncEvents;
	/// <summary>
	/// Holds -1 until a load succeeds, and UpdateTimeFromLatestSeenTimestamp ignores any value that
	/// is not above zero.
	/// </summary>
	public long LastServerTimestamp = -1;
	
	/// <summary>
	/// Runs after Zenject fills the injected fields; cloudSyncEvents is null until then, so
	/// SyncConflictResolved must not be called earlier.
	/// </summary>
	[Inject]
	void Init() {
		cloudSyncEvents = new Subject<SyncConflictResolved>();
		// The synced save is already on disk: the scene reloads from it without saving over it.
		reloadScene.Where(reload => reload).Subscribe(_ => {
			UpdateTimeFromLatestSeenTimestamp();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
		});
	}

	/// <summary>
	/// Attempt to load a cloud gamestate and take it over when there is no newer local progress. Can return:
	/// WONT_UPDATE (cloud save came from this device)
	/// AUTOSYNCED_FROM_CLOUD
	/// LOCAL_PROGRESS_CONFLICT
	/// SAVE_ERROR
	/// </summary>
	public IObservable<AutoSyncResult> AutoCloudSync(BaseData localGame, PlayerLevelDelegate playerLevelDelegate, TimeOffsetAdjuster cloudSaveOffsetAdjuster, Action versionConflictCallback) {
		int localPlayerXp = playerLevelDelegate(localGame);
		
		// Without a token the load completes empty, so no result is emitted; a timeout or other
		// load error arrives as OnError.
		return GetCloudSavedGame(localGame, cloudSaveOffsetAdjuster)
			.Timeout(TimeSpan.FromSeconds(10))
			.CatchIgnore<BaseData, SaveFileVersionException> ((SaveFileVersionException dve) => {
				ShowForceUpdateDialog();
				versionConflictCallback();
			})
			.SelectMany(cloudGame => MaybeSelectCloudProgress(localGame, cloudGame, localPlayerXp, playerLevelDelegate(cloudGame))
			);
	}

	public IObservable<AutoSyncResult> MaybeSelectCloudProgress(BaseData localGame, BaseData cloudGame, int localPlayerXpLevel, int cloudPlayerXpLevel) {
		// This value is only reported in the sync event; the decision below goes by originatorId
		// and save times.
		bool localMatchesCloud = cloudGame.DeviceName == localGame.DeviceName;
		
		if (cloudGame.originatorId == localGame.originatorId) {
			Debug.Log("Will not autosync from cloud, continuing with local progress");
			return Observable.Return(AutoSyncResult.WONT_UPDATE);
		}
		else if (!HasLocalProgress(localGame, cloudGame)) {

			// Returns cloudGame itself, with the local originatorId, DeviceName and
			// NotificationDecision copied into it.
			var newAutoSyncGame = FillInLocalBaseData(localGame, cloudGame);
			
			if (timeService.HasServerUtcOffset()) {
				newAutoSyncGame.InUtcTime = true;
			}
			
			// Save auto sync immediately to disk
			saveLoad.SaveWithPreadjustedTime(newAutoSyncGame, "select_cloud_progress_auto_init");
			// The disk save has already copied the old id, so only the in-memory localGame gets
			// the new Guid; the saved and uploaded game keep the previous originatorId.
			localGame.originatorId = System.Guid.NewGuid().ToString();

			// Forced upload; on success the sync event is published and AUTOSYNCED_FROM_CLOUD
			// returned, while any upload error or timeout becomes SAVE_ERROR instead of OnError.
			return SaveToCloud(newAutoSyncGame, forceSave: true)
				.Do(save => SyncConflictResolved(SyncSource.CLOUD, localPlayerXpLevel, cloudPlayerXpLevel, localMatchesCloud))
				.Select(save => AutoSyncResult.AUTOSYNCED_FROM_CLOUD)
				.Catch((Exception e) => Observable.Return(AutoSyncResult.SAVE_ERROR))
				;
		}
		Debug.Log("Cloud autosync local progress conflict");
		return Observable.Return(AutoSyncResult.LOCAL_PROGRESS_CONFLICT);
	}
	
	/// <summary>
	/// After loading cloud game, update the time service from latest server time.
	/// Timer will continue from current time instead of jumping around based on cloud server time.
	/// </summary>
	public void UpdateTimeFromLatestSeenTimestamp() {
		if (LastServerTimestamp > 0) {
			timeService.SyncFromServerTime(LastServerTimestamp);
		}
	}

	public IObservable<HttpStatusCode> SaveToCloud(BaseData player, bool forceSave = false) {
		if (AccessToken.CurrentAccessToken != null) {
			var extra = forceSave ? "&forceSave=true" : string.Empty;
			// Stamps the passed object itself, so the caller's save also carries the upload time.
			player.LastSaved = timeService.NowTicks();
			var o = BaseDataToCloudJSON(player);
			var url = GetSavedGameURL() + extra;
			
			var headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/json";

			return ObservableWWW.PostWWW(url, Encoding.UTF8.GetBytes(o.ToString()), headers)
				.Timeout(TimeSpan.FromSeconds(CLOUD_TIMEOUT_S))
				.Select(www => {
					Debug.Log("Saved to cloud for player " + player.LastSaved);
					return HttpStatusCode.OK;
				});
		} else {
			Debug.Log("Can't save to cloud, not logged on to facebook");
			return Observable.Return(HttpStatusCode.PreconditionFailed);
		}
	}
	
	public JSONObject BaseDataToCloudJSON(BaseData baseData) {
		var body = saveLoad.BaseDataToJSON(baseData);
		var cloudJSON = new JSONObject(JSONObject.Type.OBJECT);
		cloudJSON.AddField("Body", body);
		cloudJSON.AddField("OriginatorId", baseData.originatorId);
		cloudJSON.AddField("SaveDeviceTicks", timeService.NowTicks());
		cloudJSON.AddField("SaveFileVersion", baseData.SaveFileVersion);
		
		return cloudJSON;
	}
	
	/// <summary>
	/// Mutates cloudData in place and returns the same object.
	/// </summary>
	public BaseData FillInLocalBaseData(BaseData localData, BaseData cloudData) {
		// We don't want our local state to clobber the cloud saves originator state...
		cloudData.originatorId = localData.originatorId;
		cloudData.DeviceName = localData.DeviceName;
		cloudData.NotificationDecision = localData.NotificationDecision;
		
		return cloudData;
	}

	public IObservable<BaseData> GetCloudSavedGame(BaseData localData, TimeOffsetAdjuster adjuster) {
		if (AccessToken.CurrentAccessToken != null) {
			var startTime = Time.time;
			var url = GetSavedGameURL();
			return ObservableWWW.GetWWW(url, null)
				.Timeout(TimeSpan.FromSeconds(CLOUD_TIMEOUT_S))
				.Select(www => {
					var envelope = JSONObject.Create(www.text);
					// Falls back to local now when the envelope has no ServerTimestamp.
					LastServerTimestamp = JSONExtracting.asLong(envelope, "ServerTimestamp", () => timeService.NowTicks());
					
					// The version is read from inside Body and defaults to 0, so a save without
					// the field passes the check below.
					var saveFileVersion = SaveFileVersionFromJSON(JSONExtracting.asJSONObject(envelope, "Body", JSONObject.Type.OBJECT));

					Debug.Log("LOADED GAME WITH VERSION:" + saveFileVersion);
					if (saveFileVersion > 5) {
						// Thrown inside Select, so it surfaces as OnError, and AutoCloudSync's
						// CatchIgnore turns it into the update dialog.
						throw new SaveFileVersionException("Received too new version: " + saveFileVersion + ", only support up to " + 5L);
					}
					var csd = CloudJSONToBaseData(envelope, localData, adjuster);
					Debug.Log("Loaded cloud save in " + (Time.time - startTime));
					return csd;
				});
		} else {
			Debug.Log("Can't load from cloud, not logged on to facebook");
			return Observable.Empty<BaseData>();
		}
	}
	
	public long SaveFileVersionFromJSON(JSONObject BaseDataJSON) {
		return JSONExtracting.asLong(BaseDataJSON, "SaveFileVersion", () => 0);
	}
	
	public BaseData CloudJSONToBaseData(JSONObject envelope, BaseData localData, TimeOffsetAdjuster offsetAdjuster) {
		
		// The key is per originator; HasLocalProgress later compares this value, or 0 when it is
		// absent, with the local LastSaved.
		var cloudOriginatorTicks = JSONExtracting.asLong(envelope, "OriginatorDeviceTicks-" + localData.originatorId, () => 0);
		var baseData = saveLoad.JSONToBaseData(JSONExtracting.asJSONObject(envelope, "Body", JSONObject.Type.OBJECT));
		baseData.OriginatorLastSaveCloud = cloudOriginatorTicks;
		
		var now = timeService.NowTicks();
		var serverTimestamp = JSONExtracting.asLong(envelope, "ServerTimestamp", () => now);
		var saveDeviceOffset = JSONExtracting.asLong(envelope, "SaveDeviceOffset", () => 0);

		// Trace: now 1,000, serverTimestamp 900 and SaveDeviceOffset 50 give timediff 100 and
		// finalOffset -50, so ApplyTimeOffset then adds 50 to each stored time.
		var timediff = now - serverTimestamp;
		var finalOffset = saveDeviceOffset - timediff;
		
		ApplyTimeOffset(baseData, finalOffset);
		
		return offsetAdjuster(finalOffset, baseData);
	}

	/// <summary>
	/// Changes the object in place, and only values greater than finalOffset: with finalOffset 50,
	/// a LastSaved of 30 stays 30 instead of becoming -20.
	/// </summary>
	public static BaseData ApplyTimeOffset(BaseData bd, long finalOffset) {
		if (bd.LastSaved > finalOffset) {
			bd.LastSaved -= finalOffset;
		}
		if (bd.LastSessionStart.Value > finalOffset) {
			bd.LastSessionStart.Value -= finalOffset;
		}
		if (bd.InstallTime > finalOffset) {
			bd.InstallTime -= finalOffset;
		}

		foreach(var ad in bd.AdsWatched) {
			if (ad.time > finalOffset) {
				ad.time -= finalOffset;
			}
		}

		return bd;
	}

	public void SyncConflictResolved(SyncSource loadedFrom, int localLevel, int cloudLevel, bool localMatchesCloud, bool justConnected = false) {
		cloudSyncEvents.OnNext(new SyncConflictResolved(loadedFrom, localLevel, cloudLevel, localMatchesCloud, justConnected));
	}

	/// <summary>
	/// Reads CurrentAccessToken without a null check, so callers check it first; the trailing t
	/// parameter makes each request URL different.
	/// </summary>
	string GetSavedGameURL()
	{
		return settings.CloudSyncUrl + "saved-game/" + settings.FacebookAppId + "/" + AccessToken.CurrentAccessToken.UserId + "/android?access_token=" + AccessToken.CurrentAccessToken.TokenString + "&t=" + timeService.NowTicks().ToString();
	}
	
	/// <summary>
	/// Example: a local LastSaved of 250,000,000 against an OriginatorLastSaveCloud of 100,000,000
	/// gives 150,000,000, above the limit, so MaybeSelectCloudProgress reports a conflict.
	/// </summary>
	public bool HasLocalProgress(BaseData local, BaseData cloud) {
		// test that it's 10s past last known cloud save...
		return (local.LastSaved - cloud.OriginatorLastSaveCloud) > 100000000;
	}
	
	/// <summary>
	/// The button and dismissal both lead to OnForceUpdateDialogClose, which opens the update page
	/// and shows this dialog again, so the popup keeps coming back.
	/// </summary>
	public void ShowForceUpdateDialog() {
		//Uses force update and native message plugin
		var dialog = new MNPopup(loc.Text("ForceUpdate.Title"), loc.Text("ForceUpdate.Body"));
		dialog.AddAction(loc.Text("ForceUpdate.Button"), () => OnForceUpdateDialogClose());
		dialog.AddDismissListener(new MNPopup.MNPopupAction(() => OnForceUpdateDialogClose()));
		dialog.Show();
		
		// A holder object that survives scene loads keeps a reference to the popup.
		var go = new GameObject("ForceUpdateDialog");
		go.AddComponent<NativeMessageHolder>();
		go.GetComponent<NativeMessageHolder>().msg = dialog;
		GameObject.DontDestroyOnLoad(go);
	}

	private void OnForceUpdateDialogClose() {
		this.debug("Update button was pressed. Sending player to " + settings.AndroidUpdateUrl);
		Application.OpenURL(settings.AndroidUpdateUrl);
		ShowForceUpdateDialog();
	}
}

public class SaveFileVersionException: Exception {
	public SaveFileVersionException(string message): base(message) {}
}

public class SyncConflictResolved {
	public SyncSource loadedFrom;
	public int localLevel;
	public int cloudLevel;
	public bool localMatchesCloud;
	public bool justConnected;

	public SyncConflictResolved(SyncSource loadedFrom, int localLevel, int cloudLevel, bool localMatchesCloud, bool justConnected) {
		this.loadedFrom = loadedFrom;
		this.localLevel = localLevel;
		this.cloudLevel = cloudLevel;
		this.localMatchesCloud = localMatchesCloud;
		this.justConnected = justConnected;
	}

	/// <summary>
	/// Flattens the event into string pairs under fixed keys, one per field.
	/// </summary>
	public Dictionary<string, string> asDictionary() {
		var properties = new Dictionary<string, string>();
		properties.Add("LoadedFrom", loadedFrom.ToString());
		properties.Add("LocalLevel", localLevel.ToString());
		properties.Add("CloudLevel", cloudLevel.ToString());
		properties.Add("LocalMatchesCloud", localMatchesCloud.ToString());
		properties.Add("JustConnected", justConnected.ToString());
		return properties;
	}
}

public class NativeMessageHolder : MonoBehaviour
{
	public MNPopup msg;
}
