using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Runs the news events ("scoops") of the economy table. The table's schedule repeats; an event can
/// be activated (with an ad or without) while its window is open, and then stays active for its
/// duration. Only the end time is saved: the active event is found again as the scheduled event
/// whose window holds the activation time (end minus duration).
/// </summary>
public class NewsEventRunner
{
	[Inject] Economies economies;
	[Inject] PlayerData playerData;
	[Inject] TimeService timeService;
	[Inject] AdService ads;
	[Inject(Id = "Root")] GameObject root;

	static readonly NewsEvent NoEvent = new NewsEvent(NewsEventType.None, 0, 0, 0, null);

	public ReactiveProperty<NewsEvent> ActiveNewsEvent = new ReactiveProperty<NewsEvent>(NoEvent);
	public ReactiveProperty<NewsEvent> AvailableNewsEvent = new ReactiveProperty<NewsEvent>(NoEvent);
	public ReactiveProperty<long> SecondsToNextEvent = new ReactiveProperty<long>(0);
	public ReactiveProperty<bool> ActivateWithoutAd = new ReactiveProperty<bool>(false);
	public ReadOnlyReactiveProperty<string> BonusBuildingOrUnusedBuilding;

	[Inject]
	void Init()
	{
		// The event's own building, or the player's unused building when the event names none.
		BonusBuildingOrUnusedBuilding = ActiveNewsEvent.CombineLatest(AvailableNewsEvent, playerData.NewsEventUnusedBuilding, (active, available, unused) =>
		{
			var e = active.NewsType == NewsEventType.BonusBuilding ? active : available;
			return string.IsNullOrEmpty(e.BonusBuilding) ? unused : e.BonusBuilding;
		}).ToReadOnlyReactiveProperty();

		Observable.Merge(
			ads.AdsWatched.Where(w => w.placement == AdPlacement.NewsEvent).Select(_ => true),
			ActivateWithoutAd.Where(a => a))
			.Subscribe(_ => Activate())
			.AddTo(root);

		Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(0L)
			.Subscribe(_ => Refresh())
			.AddTo(root);
	}

	public void Activate()
	{
		var e = AvailableNewsEvent.Value;
		if (e.NewsType == NewsEventType.None)
			return;
		playerData.NewsEventEndTime.Value = timeService.NowTicks() + e.DurationTicks();
		Refresh();
	}

	void Refresh()
	{
		var now = timeService.NowTicks();
		var end = playerData.NewsEventEndTime.Value;
		var events = Scheduled(now / TimeSpan.TicksPerMinute);

		var active = now >= end ? NoEvent : events.FirstOrDefault(e => end - e.DurationTicks() >= e.StartTicks() && end - e.DurationTicks() < e.EndTicks()) ?? NoEvent;
		// An event whose window already saw an activation is not offered again.
		var available = active != NoEvent ? NoEvent
			: events.FirstOrDefault(e => now >= e.StartTicks() && now < e.EndTicks() && end <= e.StartTicks()) ?? NoEvent;

		if (!Same(active, ActiveNewsEvent.Value))
			ActiveNewsEvent.Value = active;
		if (!Same(available, AvailableNewsEvent.Value))
		{
			if (available.NewsType == NewsEventType.BonusBuilding && string.IsNullOrEmpty(available.BonusBuilding))
				PickUnusedBuilding();
			AvailableNewsEvent.Value = available;
		}

		var next = events.Where(e => e.StartTicks() > now).Select(e => e.StartTicks()).DefaultIfEmpty(now).Min();
		SecondsToNextEvent.Value = active == NoEvent && available == NoEvent ? (next - now) / TimeSpan.TicksPerSecond : 0;
	}

	/// <summary>
	/// The table's rows placed in the previous, current and next repetition of the schedule; a
	/// repetition lasts until the last row's window closes.
	/// </summary>
	List<NewsEvent> Scheduled(long nowMinute)
	{
		var rows = economies.NewsEvents;
		var period = rows.Max(r => r.StartMinute + r.MinutesActivatable);
		var cycle = nowMinute / period;
		return (from k in new[] { cycle - 1, cycle, cycle + 1 }
			from r in rows
			select new NewsEvent(r.NewsType, r.DurationMinutes, k * period + r.StartMinute, r.MinutesActivatable, r.Parameters)).ToList();
	}

	/// <summary>
	/// A building the player has found but placed on no lot, so the bonus asks for a swap.
	/// </summary>
	void PickUnusedBuilding()
	{
		var placed = playerData.CityState.Select(l => l.Building.Value).ToList();
		var unused = playerData.BuildingStates.Where(b => b.Level.Value > 0 && !placed.Contains(b.Building)).ToList();
		if (unused.Count > 0)
			playerData.NewsEventUnusedBuilding.Value = unused[UnityEngine.Random.Range(0, unused.Count)].Building.id;
	}

	static bool Same(NewsEvent a, NewsEvent b)
	{
		return a.NewsType == b.NewsType && a.StartMinute == b.StartMinute;
	}
}
