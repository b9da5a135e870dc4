// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): a local test user logs in and out; Graph calls answer from
// StubsData/facebook.json (user, friends, incoming app requests; me/friends lists the friends who play, "installed"); app requests the game sends are kept in memory.
// Callbacks run at once on the caller's (frame loop) thread; GetAppLink answers at the next frame, as the native call does.
// While Application.internetReachability is NotReachable, login, Graph calls and app requests answer with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, DELETE }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	/// <summary>Stand-in only: an app request the game sent.</summary>
	public class SentAppRequest
	{
		public string Data;
		public List<string> To;
	}

	public static class FB
	{
		// Stand-in only: the launch URL GetAppLink answers (none by default) and the requests sent so far.
		public static string AppLinkUrl;
		public static readonly List<SentAppRequest> SentRequests = new List<SentAppRequest>();

		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		static Dictionary<string, object> data;
		static int nextId = 800001;

		static Dictionary<string, object> Data => data ?? (data = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StubsData", "facebook.json"))));
		static string UserId => Id(Data["user"]);
		static List<object> Items(string key) => (List<object>)Data[key];
		static string Id(object o) => (string)((Dictionary<string, object>)o)["id"];
		static bool Installed(object f) => (bool)((Dictionary<string, object>)f)["installed"];
		static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;
		const string NoConnection = "The Internet connection appears to be offline.";

		/// <summary>Stand-in only: logs out, forgets sent requests and the app link, and reloads the data file.</summary>
		public static void Reset()
		{
			AccessToken.CurrentAccessToken = null;
			AppLinkUrl = null;
			SentRequests.Clear();
			data = null;
		}

		public static void Init(InitDelegate onInitComplete)
		{
			Debug.Log("[FB] Init");
			onInitComplete();
		}

		public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
		{
			Debug.Log("[FB] LogAppEvent " + logEvent + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (Offline)
			{
				Debug.Log("[FB] LogIn -> " + NoConnection);
				callback(Fail(NoConnection));
				return;
			}
			AccessToken.CurrentAccessToken = new AccessToken { TokenString = "stub-token-" + nextId++, UserId = UserId };
			Debug.Log("[FB] LogIn as " + UserId);
			callback(new FBResult());
		}

		public static void LogOut()
		{
			Debug.Log("[FB] LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			var r = Offline ? Fail(NoConnection) : IsLoggedIn ? Graph(query.Split('?')[0].Trim('/').Split('/'), method) : Fail("An active access token must be used to query information about the current user.");
			Debug.Log("[FB] API " + method + " " + query + " -> " + (r.Error ?? (r.Texture != null ? "picture" : "ok")));
			callback(r);
		}

		static FBResult Graph(string[] path, HttpMethod method)
		{
			var edge = path.Length > 1 ? path[1] : null;
			if (method == HttpMethod.DELETE)
				return Items("apprequests").RemoveAll(o => Id(o) == path[0]) > 0 ? new FBResult() : Fail("Unknown object " + path[0]);
			if (edge == "picture") return new FBResult { Texture = new Texture2D(120, 120) };
			if (path[0] == "me" && edge == "friends") return Page(Items("friends").Where(Installed));
			if (path[0] == "me" && edge == "apprequests") return Page(Items("apprequests"));
			return Fail("Unsupported request " + string.Join("/", path));
		}

		static FBResult Page(IEnumerable<object> items)
		{
			return new FBResult { ResultDictionary = new Dictionary<string, object> { { "data", items.ToList() } } };
		}

		static FBResult Fail(string error) { return new FBResult { Error = error }; }

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			FBResult r;
			List<string> recipients = null;
			if (Offline) r = Fail(NoConnection);
			else if (!IsLoggedIn) r = Fail("An active access token must be used");
			else
			{
				// Without "to", the friend selector offers the friends the filter ("app_users" or "app_non_users") allows.
				recipients = (to ?? Items("friends").Where(f => Installed(f) == filters.Contains("app_users")).Select(Id)).ToList();
				if (recipients.Count == 0) r = new FBResult { Cancelled = true };
				else
				{
					SentRequests.Add(new SentAppRequest { Data = data, To = recipients });
					r = new FBResult { RequestID = (nextId++).ToString(), To = recipients };
				}
			}
			Debug.Log("[FB] AppRequest \"" + title + "\" \"" + message + "\" -> " + (r.Error ?? (r.Cancelled ? "cancelled" : string.Join(",", recipients))));
			callback(r);
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			var r = new FBResult { Url = AppLinkUrl };
			Debug.Log("[FB] GetAppLink -> " + (AppLinkUrl ?? "none"));
			UniRx.FrameLoop.AfterFrames(0, () => callback(r));
		}
	}
}
