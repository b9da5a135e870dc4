// Stand-in for the Facebook Unity SDK result types (IResult, ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult);
// one class answers all of them.
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { IList<object> ResultList { get; } Texture2D Texture { get; } }
	public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
	public interface IAppLinkResult : IResult { string Url { get; } }

	public class FBResult : ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
		public IDictionary<string, object> ResultDictionary => Json.Deserialize(RawResult ?? "") as Dictionary<string, object>;
		public IList<object> ResultList => Json.Deserialize(RawResult ?? "") as List<object>;
		public AccessToken AccessToken { get; set; }
		public Texture2D Texture { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
		public string Url { get; set; }

		internal static FBResult Ok(object answer) { return new FBResult { RawResult = Json.Serialize(answer) }; }
		internal static FBResult Fail(string error) { return new FBResult { Error = error, RawResult = Json.Serialize(new Dictionary<string, object> { { "error", error } }) }; }
	}
}
