/*
 * A load calls Create and then fillBaseData on the parsed save; a save calls fillJson on an empty
 * JSON object, and both sides use the same key names, so a renamed key must change in both.
 * AdsInSession, OriginatorLastSaveCloud and SaveFileVersion are not read back, so after a load
 * they keep what the object from Create set. Subclasses extend both methods with their own keys.
 */
using System;
using System.Linq;
using UniRx;

/// <summary>
/// Maps the BaseData fields to and from the save JSON; a game's loader derives from it for its own
/// fields. Missing keys keep the values the new object already holds.
/// </summary>
public abstract class BaseDataConverterImpl {
	/// <summary>
	/// One day in ticks; fillJson keeps only ads newer than LastSaved minus this.
	/// </summary>
	const long AD_HISTORY_TICKS = TimeSpan.TicksPerDay;

	public abstract BaseData Create();

	/// <summary>
	/// Every fallback lambda reads the target's own field, so data must already hold its defaults,
	/// as the object from Create does, before this runs.
	/// </summary>
	public virtual void fillBaseData(JSONObject json, BaseData data) {
		data.originatorId = JSONExtracting.asString(json, "originatorId", () => data.originatorId);
		data.playerId = JSONExtracting.asString(json, "playerId", () => data.playerId);
		data.DeviceName = JSONExtracting.asString(json, "DeviceName", () => data.DeviceName);
		data.LastSaved = JSONExtracting.asLong(json, "LastSaved", () => data.LastSaved);
		data.LastSavedBy = JSONExtracting.asString(json, "LastSavedBy", () => data.LastSavedBy);
		data.InstallTime = JSONExtracting.asLong(json, "InstallTime", () => data.InstallTime);
		data.TicksPlayed = JSONExtracting.asLong(json, "TicksPlayed", () => data.TicksPlayed);
		data.InUtcTime = JSONExtracting.asBool(json, "InUtcTime", () => data.InUtcTime);
		data.AdsInLifetime = JSONExtracting.asInt(json, "AdsInLifetime", () => data.AdsInLifetime);
		data.PurchasesMade = JSONExtracting.asInt(json, "PurchasesMade", () => data.PurchasesMade);
		data.LastSessionStart.Value = JSONExtracting.asLong(json, "LastSessionStart", () => data.LastSessionStart.Value);
		data.SessionNumber.Value = JSONExtracting.asInt(json, "SessionNumber", () => data.SessionNumber.Value);
		data.DaysRetained.Value = JSONExtracting.asInt(json, "DaysRetained", () => data.DaysRetained.Value);
		data.NotificationDecision.Value = JSONExtracting.asBool(json, "NotificationDecision", () => data.NotificationDecision.Value);
		data.MusicOn.Value = JSONExtracting.asBool(json, "MusicOn", () => data.MusicOn.Value);
		data.SoundsOn.Value = JSONExtracting.asBool(json, "SoundsOn", () => data.SoundsOn.Value);
		data.HasReviewed.Value = JSONExtracting.asBool(json, "HasReviewed", () => data.HasReviewed.Value);
		data.ReviewState.Value = JSONExtracting.asInt(json, "ReviewState", () => data.ReviewState.Value);
		data.Email.Value = JSONExtracting.asString(json, "Email", () => data.Email.Value);
		// Entries are appended to whatever AdsWatched already holds, so filling the same object
		// twice duplicates the history.
		var ads = JSONExtracting.asJSONObject(json, "AdsWatched", JSONObject.Type.ARRAY);
		for (var i = 0; i < ads.Count; i++) {
			// A missing placement reads as none, but a name that is not in AdPlacement makes
			// Enum.Parse throw out of fillBaseData. A missing time reads as 0, which the next
			// fillJson drops because 0 is not above LastSaved minus a day.
			data.AdsWatched.Add(new AdWatchedAt {
				placement = (AdPlacement) Enum.Parse(typeof(AdPlacement), JSONExtracting.asString(ads[i], "placement", () => "none")),
				time = JSONExtracting.asLong(ads[i], "time", () => 0)
			});
		}
	}

	/// <summary>
	/// Always writes the current SaveFileVersion: a loaded save is held in the current format.
	/// Only the last day of the ad history is kept, which is all the caps look at.
	/// </summary>
	public virtual void fillJson(JSONObject json, BaseData data) {
		json.AddField("SaveFileVersion", data.SaveFileVersion);
		json.AddField("originatorId", data.originatorId);
		json.AddField("playerId", data.playerId);
		json.AddField("DeviceName", data.DeviceName);
		json.AddField("LastSaved", data.LastSaved);
		json.AddField("LastSavedBy", data.LastSavedBy);
		json.AddField("InstallTime", data.InstallTime);
		json.AddField("TicksPlayed", data.TicksPlayed);
		json.AddField("InUtcTime", data.InUtcTime);
		json.AddField("AdsInLifetime", data.AdsInLifetime);
		json.AddField("PurchasesMade", data.PurchasesMade);
		json.AddField("LastSessionStart", data.LastSessionStart.Value);
		json.AddField("SessionNumber", data.SessionNumber.Value);
		json.AddField("DaysRetained", data.DaysRetained.Value);
		json.AddField("NotificationDecision", data.NotificationDecision.Value);
		json.AddField("MusicOn", data.MusicOn.Value);
		json.AddField("SoundsOn", data.SoundsOn.Value);
		json.AddField("HasReviewed", data.HasReviewed.Value);
		json.AddField("ReviewState", data.ReviewState.Value);
		json.AddField("Email", data.Email.Value);
		// The cut-off is measured from LastSaved: with LastSaved at T, an ad at T minus one hour
		// is kept, and ads at T minus two days or at exactly T minus one day are dropped, since
		// the test is strict.
		json.AddField("AdsWatched", new JSONObject(data.AdsWatched
			.Where(ad => ad.time > data.LastSaved - AD_HISTORY_TICKS)
			.Select(ad => {
				// The placement is written as the enum's name, the form fillBaseData parses back
				// with Enum.Parse.
				var adJson = new JSONObject(JSONObject.Type.OBJECT);
				adJson.AddField("placement", ad.placement.ToString());
				adJson.AddField("time", ad.time);
				return adJson;
			}).ToArray()));
	}
}
