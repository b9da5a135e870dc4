// Stand-in for UniRx's ObservableWWW: real HTTP through HttpClient, answered inside PlayerLoop.Updated
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// Sends requests through HttpClient instead of Unity's WWW and hands each result to the
	/// observer from a frame callback. A failure arrives as a plain Exception holding the error
	/// text and url, where UniRx raises a WWWErrorException.
	/// </summary>
	public static class ObservableWWW
	{
		static readonly HttpClient http = new HttpClient();
		static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

		public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null) { return Fetch(url, null, headers); }

		public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers = null) { return Fetch(url, postData, headers); }

		// Downloaded bundles are kept for the process, per url and version.
		public static IObservable<AssetBundle> LoadFromCacheOrDownload(string url, int version)
		{
			var key = version + " " + url;
			return Observable.Defer(() => {
				AssetBundle cached;
				if (bundles.TryGetValue(key, out cached)) return Observable.Return(cached);
				return Fetch(url, null, null).Select(www => bundles[key] = AssetBundle.LoadFromMemory(www.bytes));
			});
		}

		// The request runs on the pool; its answer is picked up by the first frame after it arrives.
		static IObservable<WWW> Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			return Observable.Create<WWW>(o => {
				var cancel = new CancellationTokenSource();
				var task = Send(url, postData, headers, cancel.Token);
				IDisposable poll = null;
				poll = FrameLoop.OnFrame(() => {
					if (!task.IsCompleted) return;
					poll.Dispose();
					var www = task.Status == TaskStatus.RanToCompletion ? task.Result : new WWW(url, new byte[0], task.Exception.GetBaseException().Message);
					if (www.error != null) {
						o.OnError(new Exception(www.error + " (" + www.url + ")"));
					} else {
						o.OnNext(www);
						o.OnCompleted();
					}
				});
				return Disposable.Create(() => { poll.Dispose(); cancel.Cancel(); });
			});
		}

		static async Task<WWW> Send(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			if (url.StartsWith("file://")) return new WWW(url, await File.ReadAllBytesAsync(new Uri(url).LocalPath, token), null);
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			using (var response = await http.SendAsync(request, token)) {
				var bytes = await response.Content.ReadAsByteArrayAsync(token);
				return new WWW(url, bytes, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
			}
		}
	}
}
