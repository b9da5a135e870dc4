using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the scene "Main" as the start does, with its save in a folder of its own; a logged exception fails the test.
/// </summary>
public class GameFixture : IDisposable {
	public readonly string DataPath;
	public DiContainer Container;
	public readonly List<string> Exceptions = new List<string>();

	public GameFixture(string dataPath = null) {
		PlayerLoop.Reset();
		FakeStore.Reset();
		FB.Reset();
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = DataPath;
		Application.logMessageReceived += OnLog;
		MainScene.Register();
		SceneManager.LoadScene("Main");
		Container = MainScene.Context.Container;
		Frames(1);
	}

	void OnLog(string condition, string stackTrace, LogType type) {
		if (type == LogType.Exception) Exceptions.Add(condition + "\n" + stackTrace);
	}

	public T Get<T>() {
		return Container.Resolve<T>();
	}

	public void Frames(int count) {
		PlayerLoop.RunFrames(count);
	}

	public void Seconds(float seconds) {
		PlayerLoop.RunFrames((int)Math.Ceiling(seconds * 60) + 1);
	}

	/// <summary>Moves the game's clock (TimeService) forward.</summary>
	public void Skip(TimeSpan time) {
		Get<TimeService>().Offset += time.Ticks;
	}

	/// <summary>
	/// The scene's part for a screen: an inactive object with the component, its fields set, injected, then activated.
	/// </summary>
	public T Screen<T>(Action<T> setup = null) where T : MonoBehaviour {
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		var screen = go.AddComponent<T>();
		if (setup != null) setup(screen);
		Container.InjectGameObject(go);
		go.SetActive(true);
		return screen;
	}

	/// <summary>The lot's profit screen, as the scene puts one on each lot.</summary>
	public ProfitManager ProfitScreen(int lot) {
		var screen = Screen<ProfitManager>(p => {
			p.ProfitAmount = UI<Text>();
			p.ProfitSlider = UI<Image>();
			p.ProfitSliderBG = new GameObject("SliderBG");
			p.CollectButton = UI<Button>();
			p.CoinParticles = UI<ParticleSystem>();
		});
		screen.Init(lot);
		return screen;
	}

	public static T UI<T>(string name = null) where T : Component {
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	/// <summary>The scene's part: a screen's serialized field, public or private, of its class or a base class.</summary>
	public static FieldInfo FieldOf(object target, string field) {
		for (var t = target.GetType(); ; t = t.BaseType) {
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return f;
		}
	}

	public static void Set(object target, string field, object value) {
		FieldOf(target, field).SetValue(target, value);
	}

	public static T Field<T>(object target, string field) {
		return (T)FieldOf(target, field).GetValue(target);
	}

	/// <summary>A slerp to a counter's animator, with its pool of particles.</summary>
	public SlerpManager Slerp() {
		var particle = new GameObject("Particle");
		particle.SetActive(false);
		particle.AddComponent<SlerpParticle>();
		return Screen<SlerpManager>(s => {
			s.Pool = UI<PoolManager>();
			s.Pool.Prefab = particle;
			s.Target = UI<Animator>();
		});
	}

	/// <summary>The HUD: its coin and gem counters, the notification banner and the gem slerp.</summary>
	public HudManager Hud() {
		return Screen<HudManager>(h => {
			foreach (var name in new[] { "GemText", "CoinText" }) {
				var rolling = UI<RollingTextManager>(name);
				rolling.Target = UI<Text>();
				Set(h, name, rolling);
			}
			h.NotificationBanner = new GameObject("Banner");
			h.NotificationBanner.AddComponent<NotificationItem>().NotificationText = h.NotificationBanner.AddComponent<Text>();
			h.NotificationBannerPoolTransform = new GameObject("Banners").transform;
			Set(h, "GemSlerp", Slerp());
		});
	}

	/// <summary>Quits as the start does (pause, quit, which saves) and loads the scene again from the save.</summary>
	public GameFixture Restart() {
		PlayerLoop.Pause(true);
		PlayerLoop.Quit();
		Application.logMessageReceived -= OnLog;
		return new GameFixture(DataPath);
	}

	public void Dispose() {
		Application.logMessageReceived -= OnLog;
		PlayerLoop.Reset();
		Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
	}
}
