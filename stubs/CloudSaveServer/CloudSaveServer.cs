// Stand-in for the game's cloud-save server and its asset-bundle host: a local HTTP server on 127.0.0.1.
// GET/POST <Url>saved-game/{appId}/{userId}/android keep one envelope per user; the answer adds ServerTimestamp,
// SaveDeviceOffset (saving device's clock minus the server's at save time) and OriginatorDeviceTicks-<originatorId>
// (the device ticks of each originator's last save). Any other path serves the file at <bundleFolder>/<path>
// (e.g. <version>/<platform>/<name>); what is not there answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class CloudSaveServer
{
	class Save
	{
		public string Envelope;
		public long SaveDeviceOffset;
		public Dictionary<string, long> OriginatorTicks = new Dictionary<string, long>();
	}

	public string Url { get; private set; }

	readonly int port;
	readonly string bundleFolder;
	readonly Dictionary<string, Save> saves = new Dictionary<string, Save>();
	HttpListener listener;

	public CloudSaveServer(int port = 0, string bundleFolder = null)
	{
		this.port = port;
		this.bundleFolder = bundleFolder;
	}

	public void Start()
	{
		var p = port;
		if (p == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			p = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + p + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(Loop);
	}

	public void Stop()
	{
		if (listener == null) return;
		listener.Close();
		listener = null;
	}

	/// <summary>Stored envelope of a user as JSON, or null.</summary>
	public string GetEnvelope(string appId, string userId)
	{
		lock (saves) return saves.TryGetValue(appId + "/" + userId, out var s) ? Answer(s) : null;
	}

	/// <summary>Stores an envelope for a user as if a device had posted it.</summary>
	public void PutEnvelope(string appId, string userId, string envelopeJson)
	{
		lock (saves) Store(appId + "/" + userId, envelopeJson);
	}

	async Task Loop()
	{
		var l = listener;
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await l.GetContextAsync(); }
			catch (Exception) { return; }
			try { Handle(ctx); }
			catch (Exception e) { Reply(ctx, 500, Encoding.UTF8.GetBytes(e.Message)); }
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		var req = ctx.Request;
		var path = req.Url.AbsolutePath.Trim('/');
		var segs = path.Split('/');
		if (segs.Length == 4 && segs[0] == "saved-game")
		{
			var key = segs[1] + "/" + segs[2];
			if (req.HttpMethod == "POST")
			{
				string body;
				using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
				lock (saves) Store(key, body);
				Reply(ctx, 200, new byte[0]);
				return;
			}
			string answer;
			lock (saves) answer = saves.TryGetValue(key, out var s) ? Answer(s) : null;
			if (answer != null) { Reply(ctx, 200, Encoding.UTF8.GetBytes(answer)); return; }
		}
		var file = bundleFolder == null ? null : Path.Combine(new[] { bundleFolder }.Concat(segs.Select(Uri.UnescapeDataString)).ToArray());
		if (file != null && File.Exists(file)) Reply(ctx, 200, File.ReadAllBytes(file));
		else Reply(ctx, 404, Encoding.UTF8.GetBytes("not found"));
	}

	static long Now() { return DateTime.UtcNow.Ticks; }

	void Store(string key, string json)
	{
		var env = JsonNode.Parse(json);
		if (!saves.TryGetValue(key, out var s)) saves[key] = s = new Save();
		var deviceTicks = (long)env["SaveDeviceTicks"];
		s.Envelope = json;
		s.SaveDeviceOffset = deviceTicks - Now();
		s.OriginatorTicks[(string)env["OriginatorId"]] = deviceTicks;
	}

	string Answer(Save s)
	{
		var env = JsonNode.Parse(s.Envelope);
		env["ServerTimestamp"] = Now();
		env["SaveDeviceOffset"] = s.SaveDeviceOffset;
		foreach (var o in s.OriginatorTicks) env["OriginatorDeviceTicks-" + o.Key] = o.Value;
		return env.ToJsonString();
	}

	static void Reply(HttpListenerContext ctx, int status, byte[] bytes)
	{
		ctx.Response.StatusCode = status;
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}
}
