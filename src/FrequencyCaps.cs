/*
 * Decides whether each ad placement may show an ad, using per-placement limits loaded from a TSV
 * table. Each row of the table gives the minute of lifetime play from which it applies, plus a
 * cooldown and a daily count for each placement. RangeChanges emits the current lifetime minute
 * and then each later row boundary as it is reached. This lets CurrentCap choose the active row.
 * The daily count is recomputed whenever the watch history changes and at each local midnight.
 * placementEnabledByCapping combines the count limit and the cooldown into one boolean stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class FrequencyCap {
    public TimeSpan coolDown;
    public long capSize;

    public FrequencyCap(TimeSpan _coolDown, long _capSize) {
        coolDown = _coolDown;
        capSize = _capSize;
    }
}

public class FrequencyCapOfStartingMinute {
    public long startingMinute;
    public FrequencyCap frequencyCap;

    public FrequencyCapOfStartingMinute(long _startingMinute, FrequencyCap _frequencyCap) {
        startingMinute = _startingMinute;
        frequencyCap = _frequencyCap;
    }
}

public class FrequencyCaps {

    private const string FILE = "Ads/frequencies";

    [Inject] private BaseData baseData;
    [Inject(Id = "Root")] private GameObject root;
    [Inject] private AdService Ads;
    [Inject] private SessionService sessionService;
    [Inject] private TimeService timeService;

    public IObservable<long> RangeChanges;
    private IObservable<bool> todaysAdsChanges;
    private IObservable<IEnumerable<AdPlacement>> placementsForCapping;

    private Dictionary<AdPlacement, List<FrequencyCapOfStartingMinute>> capData;

    private IEnumerable<long> capStartMinutes;

    [Inject]
    private void Init() {
        capData = parse();

        // Every placement's list is built from the same rows and column 0, so the first entry's
        // starting minutes apply to all placements. First throws if no header column names a
        // placement.
        capStartMinutes = capData.First().Value.Select(c => c.startingMinute);

        // On each session number, one frame later, the played time is converted to whole minutes.
        // Switch drops the boundary timers started for the previous session.
        RangeChanges = baseData.SessionNumber.DelayFrame(1).Select(
            _ => (int) TimeSpan.FromTicks(sessionService.TicksPlayedInLifetime()).TotalMinutes
        ).Select(
            minutes => frequencyTriggers(minutes)
        ).Switch();

        todaysAdsChanges = adWatchedChangesAndDailyResets();

        placementsForCapping = todaysAdsChanges.Select(_ => watchedAdsToday());
    }

    public static Dictionary<AdPlacement, List<FrequencyCapOfStartingMinute>> parse() {
        var capText = TSVParser.parser.parseResource(FILE);
        var dict = new Dictionary<AdPlacement, List<FrequencyCapOfStartingMinute>>();

        // The header row names placements. Columns whose names don't parse to a placement map to
        // none and are dropped.
        var AdPlacements = capText.First().Select(
            (name, i) => new qp<int, AdPlacement>(i, parsePlacement(name))
        ).Where(
            p => p.placement != AdPlacement.none
        ).ToList();

        // The first two rows are skipped; data starts on the third row.
        var data = capText.Skip(2);

        AdPlacements.ForEach(p => {
            // A placement's column holds its cooldown in minutes, and the next column holds its
            // daily count. The fallbacks given are minute 0, zero cooldown and a count of 100.
            var caps = data.Select(
                row => new FrequencyCapOfStartingMinute(
                    TSVExtracting.asLong(row, 0, _ => 0L),
                    new FrequencyCap(
                        TSVExtracting.asCustom(row, p.index,
                            v => TimeSpan.FromMinutes(long.Parse(v)), _ => TimeSpan.FromSeconds(0)),
                        TSVExtracting.asLong(row, p.index + 1, _ => 100)
                    )
                )
            ).ToList();

            dict[p.placement] = caps;
        });

        return dict;
    }

    private static AdPlacement parsePlacement(string placement) {
        try {
            return (AdPlacement) Enum.Parse(typeof(AdPlacement), placement);
        } catch (Exception _) {
            return AdPlacement.none;
        }
    }

    /// <summary>
    /// The rows are assumed to be in ascending order. For example, with starts 0, 10 and 30 and 12
    /// minutes played, the differences are -12, -2 and 18. The first two are skipped, so 12 is
    /// emitted at once and 30 is emitted 18 minutes later.
    /// </summary>
    private IObservable<long> frequencyTriggers(long startingMinutes) {
        var capChangesTime = capStartMinutes.Select(
            minutes => minutes - startingMinutes
        ).SkipWhile(
            m => m <= 0
        ).Select(
            delayMinutes => TimeSpan.FromMinutes(delayMinutes)
        ).Select(
            span => Observable.Return(startingMinutes + (long) span.TotalMinutes).Delay(span)
        );

        return Observable.Return(startingMinutes).Concat(
            capChangesTime.Merge()
        );
    }

    /// <summary>
    /// Emits true immediately, again at the next midnight, every day after that, and on every
    /// change in the count of watched ads.
    /// </summary>
    public IObservable<bool> adWatchedChangesAndDailyResets() {
        var now = new DateTime(timeService.NowTicks());
        var timeUntilTomorrow = now.Date.Add(TimeSpan.FromDays(1)).Subtract(now);

        var resetTriggers = Observable.Return(0L).Concat(
            Observable.Return(timeUntilTomorrow.Ticks).Delay(timeUntilTomorrow)
        ).Concat(
            Observable.Interval(TimeSpan.FromDays(1))
        );

        return resetTriggers.Select(_ => true).Merge(
            baseData.AdsWatched.ObserveCountChanged(true).Select(e => true)
        );
    }

    private IEnumerable<AdPlacement> watchedAdsToday() {
        var now = new DateTime(timeService.NowTicks());
        var startOfToday = now.Date.Ticks;

        // An entry counts toward today if its tick time is at or after midnight of the current
        // day.
        return baseData.AdsWatched.Where(
            h => h.time >= startOfToday
        ).Select(
            h => h.placement
        );
    }

    public IObservable<bool> placementEnabledByCapping(AdPlacement placement) {
        var passedTodayChanges = placementsForCapping.Select(
            l => l.Where(p => p == placement)
        );

        var caps = RangeChanges.Select(t => CurrentCap(t, placement));

        // Stays true until a cap is known; the count is known at once.
        var passedBelowCountable = Observable.StartWith(
            passedTodayChanges.Select(l => l.Count()).CombineLatest(
                caps,
                (amount, cap) => amount < cap.capSize
            ), true
        );

        // If this placement has never been watched, LastOrDefault yields a DateTime of zero ticks.
        // Its cooldown then always lies in the past, so the placement is unlocked.
        var lastWatched = baseData.AdsWatched.ObserveCountChanged(true).Select(
            _ => baseData.AdsWatched.Where(
                h => h.placement == placement
            ).Select(
                h => new DateTime(h.time)
            ).LastOrDefault()
        ).Where(
            t => true
        );

        // If the cooldown has not yet expired, false is emitted, then true when it ends. For
        // example, with a 5-minute cooldown and a watch 2 minutes ago, true follows after 3
        // minutes. Switch cancels that timer when the cap or the last watch changes.
        var passedCooldown = Observable.StartWith(
            caps.CombineLatest(
                lastWatched,
                (cap, watched) => {
                    var expires = watched.Add(cap.coolDown);
                    var timeStillLocked = expires.Subtract(new DateTime(timeService.NowTicks()));
                    var unlockNow = Observable.Return(timeStillLocked.TotalSeconds <= 0);
                    return timeStillLocked.TotalSeconds <= 0
                        ? unlockNow
                        : unlockNow.Concat(Observable.Return(true).Delay(timeStillLocked));
                }
            ).Switch(), true
        );

        // A placement is enabled only while both the count check and the cooldown check pass;
        // repeated values are suppressed.
        var result = passedBelowCountable.CombineLatest(
            passedCooldown, (l, r) => l ? r : false
        ).DistinctUntilChanged();

        return result;
    }

    /// <summary>
    /// This picks the last row whose starting minute is at or below the minutes played, or the
    /// first row if none qualifies. With starts 0, 10 and 30 and 12 minutes played, the row
    /// starting at 10 applies. The dictionary indexer throws for a placement missing from the
    /// table.
    /// </summary>
    public FrequencyCap CurrentCap(long minutesPlayed, AdPlacement placement) {
        return capData[placement].TakeWhile(p => p.startingMinute <= minutesPlayed).LastOr(
            () => capData[placement].First()
        ).frequencyCap;
    }
}
