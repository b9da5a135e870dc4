// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): a local test user logs in and out; Graph calls answer from
// StubsData/facebook.json (user, friends, incoming app requests; me/friends lists the friends who play, "installed"); app requests the game sends are kept in memory.
// Callbacks run at once on the caller's (frame loop) thread; GetAppLink answers at the next frame, as the native call does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
		public DateTime ExpirationTime { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	/// <summary>Stand-in only: an app request the game sent.</summary>
	public class SentAppRequest
	{
		public string RequestID, Message, Data, Title;
		public List<string> To;
	}

	public static class FB
	{
		// Stand-in only: the data file, the launch URL GetAppLink answers (none by default), a switch that makes the
		// next login or request dialog answer Cancelled, and the requests sent so far.
		public static string DataFile = Path.Combine(AppContext.BaseDirectory, "StubsData", "facebook.json");
		public static string AppLinkUrl;
		public static bool CancelNextDialog;
		public static readonly List<SentAppRequest> SentRequests = new List<SentAppRequest>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		static Dictionary<string, object> data;
		static int nextId = 800001;

		static Dictionary<string, object> Data => data ?? (data = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(DataFile)));
		static Dictionary<string, object> User => (Dictionary<string, object>)Data["user"];
		static List<Dictionary<string, object>> Items(string key) => ((List<object>)Data[key]).Cast<Dictionary<string, object>>().ToList();
		static string Id(object o) => (string)((Dictionary<string, object>)o)["id"];

		/// <summary>Stand-in only: logs out, forgets sent requests and the app link, and reloads the data file.</summary>
		public static void Reset()
		{
			AccessToken.CurrentAccessToken = null;
			IsInitialized = false;
			CancelNextDialog = false;
			AppLinkUrl = null;
			SentRequests.Clear();
			data = null;
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			Debug.Log("[FB] Init");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("[FB] ActivateApp"); }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("[FB] LogAppEvent " + logEvent + " " + valueToSum + " " + Json.Serialize(parameters));
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions, callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions, callback); }

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			FBResult r;
			if (!IsInitialized) r = FBResult.Fail("FB.Init() has not been called");
			else if (TakeCancel()) r = new FBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
			else
			{
				var perms = (permissions ?? new string[0]).ToList();
				AccessToken.CurrentAccessToken = new AccessToken
				{
					TokenString = "stub-token-" + nextId++, UserId = Id(User), ExpirationTime = DateTime.UtcNow.AddDays(60),
					Permissions = perms.Union(AccessToken.CurrentAccessToken?.Permissions ?? new string[0]).ToList()
				};
				r = new FBResult
				{
					AccessToken = AccessToken.CurrentAccessToken,
					RawResult = Json.Serialize(new Dictionary<string, object> { { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", Id(User) }, { "permissions", string.Join(",", AccessToken.CurrentAccessToken.Permissions) } })
				};
			}
			Debug.Log("[FB] LogIn " + (r.Error ?? (r.Cancelled ? "cancelled" : "as " + Id(User))));
			if (callback != null) callback(r);
		}

		public static void LogOut()
		{
			Debug.Log("[FB] LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var r = IsLoggedIn ? Graph(query, method) : FBResult.Fail("An active access token must be used to query information about the current user.");
			Debug.Log("[FB] API " + method + " " + query + " -> " + (r.Error ?? (r.Texture != null ? "picture" : r.RawResult)));
			if (callback != null) callback(r);
		}

		static FBResult Graph(string query, HttpMethod method)
		{
			var parts = query.Split('?');
			var args = parts.Length > 1 ? parts[1].Split('&').Select(a => a.Split('=')).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "") : new Dictionary<string, string>();
			var segs = parts[0].Trim('/').Split('/');
			var id = segs[0] == "me" ? Id(User) : segs[0];
			var edge = segs.Length > 1 ? segs[1] : null;
			var friends = Items("friends");
			var requests = Items("apprequests");

			if (method == HttpMethod.DELETE)
			{
				var reqId = id.Split('_')[0];
				var list = (List<object>)Data["apprequests"];
				return list.RemoveAll(o => Id(o) == reqId) > 0 ? FBResult.Ok(new Dictionary<string, object> { { "success", true } }) : FBResult.Fail("Unknown object " + id);
			}
			if (edge == "picture")
			{
				string w, h;
				return new FBResult { Texture = new Texture2D(args.TryGetValue("width", out w) ? int.Parse(w) : 120, args.TryGetValue("height", out h) ? int.Parse(h) : 120), RawResult = "" };
			}
			if (method != HttpMethod.GET) return FBResult.Fail("Unsupported post request: " + query);
			if (edge == null)
			{
				var o = id == Id(User) ? User : friends.Concat(requests).FirstOrDefault(f => Id(f) == id);
				return o != null ? FBResult.Ok(o) : FBResult.Fail("Unknown object " + id);
			}
			if (id != Id(User)) return FBResult.Fail("Unsupported edge " + query);
			switch (edge)
			{
				case "friends": return FBResult.Ok(Page(friends.Where(Installed).Cast<object>(), true));
				case "invitable_friends": return FBResult.Ok(Page(friends.Where(f => !Installed(f)).Cast<object>(), false));
				case "apprequests": return FBResult.Ok(Page(requests.Cast<object>(), false));
				default: return FBResult.Fail("Unsupported edge " + query);
			}
		}

		static bool Installed(Dictionary<string, object> f) => f.ContainsKey("installed") && (bool)f["installed"];

		static Dictionary<string, object> Page(IEnumerable<object> items, bool summary)
		{
			var list = items.ToList();
			var d = new Dictionary<string, object> { { "data", list } };
			if (summary) d["summary"] = new Dictionary<string, object> { { "total_count", (long)list.Count } };
			return d;
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			FBResult r;
			List<string> recipients = null;
			if (!IsLoggedIn) r = FBResult.Fail("An active access token must be used");
			else
			{
				// Without "to", the friend selector picks every friend the filters allow.
				var filter = filters == null ? null : filters.FirstOrDefault() as string;
				recipients = to != null ? to.ToList() : Items("friends")
					.Where(f => filter == "app_users" ? Installed(f) : filter == "app_non_users" ? !Installed(f) : true)
					.Select(f => Id(f)).Except(excludeIds ?? new string[0]).Take(maxRecipients ?? int.MaxValue).ToList();
				if (TakeCancel() || recipients.Count == 0) r = new FBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
				else
				{
					var sent = new SentAppRequest { RequestID = (nextId++).ToString(), Message = message, Data = data, Title = title, To = recipients };
					SentRequests.Add(sent);
					r = FBResult.Ok(new Dictionary<string, object> { { "request", sent.RequestID }, { "to", recipients.Cast<object>().ToList() } });
					r.RequestID = sent.RequestID;
					r.To = recipients;
				}
			}
			Debug.Log("[FB] AppRequest \"" + title + "\" \"" + message + "\" -> " + (r.Error ?? (r.Cancelled ? "cancelled" : string.Join(",", recipients))));
			if (callback != null) callback(r);
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			var r = FBResult.Ok(AppLinkUrl == null ? new Dictionary<string, object>() : new Dictionary<string, object> { { "url", AppLinkUrl } });
			r.Url = AppLinkUrl;
			Debug.Log("[FB] GetAppLink -> " + (AppLinkUrl ?? "none"));
			StandInFrames.Next(() => callback(r));
		}

		static bool TakeCancel()
		{
			var c = CancelNextDialog;
			CancelNextDialog = false;
			return c;
		}
	}
}
