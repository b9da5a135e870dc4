// Stand-in for the Facebook Unity SDK result types (IResult, ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult);
// one class answers all of them.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// The SDK's IResult also exposes RawResult, the unparsed response text; this stub has no such
	/// member.
	/// </summary>
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }
	public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
	public interface IAppLinkResult : IResult { string Url { get; } }

	public class FBResult : ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public Texture2D Texture { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
		public string Url { get; set; }
	}
}
