// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics, Parameter): every call is printed through Debug.Log.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public readonly string Name;
		public readonly object Value;
		public Parameter(string name, string value) { Name = name; Value = value; }
		public Parameter(string name, double value) { Name = name; Value = value; }
		public override string ToString() { return Name + "=" + Value; }
	}

	public static class FirebaseAnalytics
	{
		public static void SetUserId(string userId) { Debug.Log("[Firebase] SetUserId " + userId); }
		public static void SetUserProperty(string name, string value) { Debug.Log("[Firebase] SetUserProperty " + name + "=" + value); }
		public static void LogEvent(string name) { Debug.Log("[Firebase] LogEvent " + name); }
		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Debug.Log("[Firebase] LogEvent " + name + " " + string.Join(", ", parameters.Select(p => p.ToString())));
		}
	}
}
