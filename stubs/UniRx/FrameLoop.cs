// Stand-in for UniRx's MainThreadDispatcher and main-thread scheduler
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
	// Frame and pause subscribers plus the time scheduler, all run inside PlayerLoop.Updated / Paused.
	internal static class FrameLoop
	{
		internal static readonly FrameScheduler Scheduler = new FrameScheduler();

		static FrameLoop()
		{
			PlayerLoop.Updated += Tick;
			PlayerLoop.Paused += Pause;
			PlayerLoop.Resetting += Reset;
		}

		sealed class Hook : IDisposable
		{
			public Action<bool> act;
			public List<Hook> list;
			public void Dispose() { act = null; list.Remove(this); }
		}

		static readonly List<Hook> frames = new List<Hook>(), pauses = new List<Hook>();

		internal static IDisposable OnFrame(Action a) { return Add(frames, _ => a()); }

		internal static IDisposable OnPause(Action<bool> a) { return Add(pauses, a); }

		// Runs a once, at the end of the frame n frames after the current one.
		internal static IDisposable AfterFrames(int n, Action a)
		{
			int target = Time.frameCount + n;
			IDisposable d = null;
			d = OnFrame(() => {
				if (Time.frameCount < target) return;
				d.Dispose();
				a();
			});
			return d;
		}

		static IDisposable Add(List<Hook> list, Action<bool> act)
		{
			var h = new Hook { act = act, list = list };
			list.Add(h);
			return h;
		}

		internal static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Raise(List<Hook> list, bool arg)
		{
			foreach (var h in list.ToArray()) {
				var a = h.act;
				if (a != null) Run(() => a(arg));
			}
		}

		static void Tick() { Raise(frames, false); Scheduler.Advance(); }

		static void Pause(bool paused) { Raise(pauses, paused); }

		static void Reset()
		{
			foreach (var h in frames) h.act = null;
			foreach (var h in pauses) h.act = null;
			frames.Clear();
			pauses.Clear();
			Scheduler.Clear();
		}
	}

	// Virtual clock = Time.time; due work runs in order of due time when the frame loop advances it.
	internal sealed class FrameScheduler : IScheduler, ISchedulerPeriodic, IServiceProvider
	{
		static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		sealed class Item { public DateTimeOffset due; public long seq; public Action run; }

		readonly List<Item> items = new List<Item>();
		long seq;

		/// <summary>
		/// Now is a fixed starting instant plus Time.time, so due times follow game time, while
		/// UniRx's main-thread scheduler reports the wall clock.
		/// </summary>
		public DateTimeOffset Now { get { return Epoch + TimeSpan.FromSeconds(Time.time); } }

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) { return Schedule(state, Now, action); }

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) { return Schedule(state, Now + dueTime, action); }

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			var inner = new SingleAssignmentDisposable();
			var cancel = At(dueTime, () => inner.Disposable = action(this, state));
			return Disposable.Create(() => { cancel(); inner.Dispose(); });
		}

		public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
		{
			var serial = new SerialDisposable();
			Action tick = null;
			var due = Now + period;
			tick = () => {
				due += period;
				serial.Disposable = Disposable.Create(At(due, tick));
				state = action(state);
			};
			serial.Disposable = Disposable.Create(At(due, tick));
			return serial;
		}

		Action At(DateTimeOffset due, Action run)
		{
			var item = new Item { due = due, seq = seq++, run = run };
			items.Add(item);
			return () => items.Remove(item);
		}

		internal void Advance()
		{
			var now = Now;
			while (true) {
				Item next = null;
				foreach (var i in items)
					if (i.due <= now && (next == null || i.due < next.due || (i.due == next.due && i.seq < next.seq))) next = i;
				if (next == null) return;
				items.Remove(next);
				FrameLoop.Run(next.run);
			}
		}

		internal void Clear() { items.Clear(); }

		public object GetService(Type serviceType) { return serviceType == typeof(ISchedulerPeriodic) ? this : null; }
	}
}
