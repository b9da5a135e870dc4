// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics, Parameter): every call is printed through Debug.Log.
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		readonly string text;
		public Parameter(string name, string value) { text = name + "=" + value; }
		public override string ToString() { return text; }
	}

	public static class FirebaseAnalytics
	{
		public static void SetUserId(string userId) { Debug.Log("[Firebase] SetUserId " + userId); }
		public static void SetUserProperty(string name, string value) { Debug.Log("[Firebase] SetUserProperty " + name + "=" + value); }
		/// <summary>
		/// Nothing is uploaded here, unlike the Firebase SDK, which queues the event for sending.
		/// </summary>
		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Debug.Log("[Firebase] LogEvent " + name + " " + string.Join<Parameter>(", ", parameters));
		}
	}
}
