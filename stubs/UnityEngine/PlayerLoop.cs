// Stand-in for Unity's player loop (not the real engine; the stand-in's own API): runs frames, lifecycle messages,
// coroutines, deferred Destroy, pause and quit. All game code runs on the thread that calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		// Raised once per frame after all Updates and coroutines.
		public static event Action Updated;
		public static event Action<bool> Paused;
		public static event Action Resetting;

		// True once Quit ran (directly or through Application.Quit); RunRealTime stops then.
		public static bool HasQuit { get; private set; }

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool s_InFrame, s_Loading, s_QuitRequested;
		internal static Action s_PendingSceneLoad;

		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			s_InFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Input.NextFrame();
				for (bool again = true; again;)
				{
					again = false;
					foreach (var b in Live().OfType<MonoBehaviour>())
					{
						if (!b.m_EnabledCalled || b.m_Started) continue;
						b.m_Started = again = true;
						Send(b, "Start");
					}
				}
				foreach (var b in Live().OfType<MonoBehaviour>())
					if (b.m_EnabledCalled && b.m_Started && !b.m_Destroyed) Send(b, "Update");
				foreach (var c in s_Coroutines.ToArray())
					if (!c.m_Done && c.m_Frame != Time.frameCount) Step(c);
				s_Coroutines.RemoveAll(c => c.m_Done);
				Raise(Updated);
				for (int i; (i = s_Destroys.FindIndex(d => d.Value <= Time.time)) >= 0;)
				{
					var o = s_Destroys[i].Key;
					s_Destroys.RemoveAt(i);
					DestroyNow(o);
				}
				if (s_PendingSceneLoad != null) { var load = s_PendingSceneLoad; s_PendingSceneLoad = null; load(); }
				if (s_QuitRequested && !HasQuit) Quit();
			}
			finally { s_InFrame = false; }
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) RunFrame(deltaTime);
		}

		// Frames at about 60 per second of real time, each with the real time elapsed as deltaTime.
		public static void RunRealTime(double seconds)
		{
			var sw = Stopwatch.StartNew();
			double last = 0;
			while (!HasQuit && last + 1.0 / 60 <= seconds)
			{
				var wait = last + 1.0 / 60 - sw.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				var now = sw.Elapsed.TotalSeconds;
				RunFrame((float)(now - last));
				last = now;
			}
		}

		public static void Pause(bool paused)
		{
			foreach (var b in Live().Where(b => b.gameObject.activeInHierarchy)) Send(b, "OnApplicationPause", paused);
			if (Paused != null) foreach (Action<bool> h in Paused.GetInvocationList()) Guard(() => h(paused));
		}

		public static void Quit()
		{
			HasQuit = true;
			foreach (var b in Live().Where(b => b.gameObject.activeInHierarchy)) Send(b, "OnApplicationQuit");
		}

		// Raises Resetting, destroys every object (DontDestroyOnLoad ones too) and starts time again from zero.
		public static void Reset()
		{
			Raise(Resetting);
			foreach (var go in Roots()) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Destroys.Clear();
			s_PendingSceneLoad = null;
			s_Loading = s_QuitRequested = HasQuit = false;
			Time.Reset();
			Input.Reset();
		}

		internal static GameObject[] Roots() { return s_Objects.Where(g => g.m_Transform.m_Parent == null && !g.m_Destroyed).ToArray(); }

		static Behaviour[] Live() { s_Behaviours.RemoveAll(b => b.m_Destroyed); return s_Behaviours.ToArray(); }

		static void Raise(Action a)
		{
			if (a != null) foreach (Action h in a.GetInvocationList()) Guard(h);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Calls a message method (private or public, also declared in a base class); exceptions are logged as Unity does.
		internal static object Send(Behaviour b, string message, params object[] args)
		{
			var key = (b.GetType(), message, args.Length);
			MethodInfo m;
			if (!s_Messages.TryGetValue(key, out m))
			{
				for (var t = b.GetType(); m == null && t != typeof(Behaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				s_Messages[key] = m;
			}
			if (m == null) return null;
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void Refresh(GameObject go)
		{
			if (go.m_Destroyed) return;
			foreach (var c in go.m_Components.ToArray()) (c as Behaviour)?.UpdateState();
			foreach (var child in go.m_Transform.m_Children.ToArray()) Refresh(child.gameObject);
		}

		// After a scene's setup: Awake/OnEnable for everything in it, in hierarchy order sorted by [DefaultExecutionOrder].
		internal static void ActivateScene()
		{
			var all = Roots().SelectMany(g => g.GetComponentsInChildren<Behaviour>(true));
			foreach (var b in all.OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0).ToArray())
				b.UpdateState();
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if ((object)obj != null) s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			var go = obj as GameObject;
			var c = obj as Component;
			if (go != null)
			{
				if (go.m_Dying) return;
				DestroyTree(go);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			}
			else if (c is Transform) return;
			else if (c != null)
			{
				var b = c as Behaviour;
				if (b != null && b.m_EnabledCalled) { b.m_EnabledCalled = false; Send(b, "OnDisable"); }
				if (b != null && b.m_Awoken) Send(b, "OnDestroy");
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			go.m_Dying = true;
			var behaviours = go.m_Components.OfType<Behaviour>().ToArray();
			foreach (var b in behaviours)
				if (b.m_EnabledCalled) { b.m_EnabledCalled = false; Send(b, "OnDisable"); }
			foreach (var child in go.m_Transform.m_Children.ToArray())
				if (!child.gameObject.m_Dying) DestroyTree(child.gameObject);
			foreach (var b in behaviours)
				if (b.m_Awoken && !b.m_Destroyed) Send(b, "OnDestroy");
			foreach (var c in go.m_Components) c.m_Destroyed = true;
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner);
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		// Runs a coroutine until it yields a value that is no IEnumerator, which waits a frame; a yielded IEnumerator
		// (WaitUntil too) runs nested. It ends when its object is destroyed or deactivated.
		static void Step(Coroutine c)
		{
			c.m_Frame = Time.frameCount;
			while (!c.m_Done)
			{
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; return; }
				var top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) c.m_Done = true;
					continue;
				}
				var nested = top.Current as IEnumerator;
				if (nested == null) return;
				c.m_Stack.Push(nested);
			}
		}
	}
}
