/*
 * Turns game state into audio events queued on the AudioController. Start wires every stream once:
 * screen touches drive a decaying activity level, the share of active economy runners over
 * building spots gives a block-open level, and menu, sound, music, carnival and epic-location
 * state map to volume levels or play/stop events. Each subscription is tied to this component
 * through AddTo, so it is disposed when the component is destroyed.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;
using System.Linq;

public class GameAudioEvents : MonoBehaviour {

    [Inject] private PlayerData playerData;
    [Inject] private GameService gameService;
    [Inject] private Economies economies;
    [Inject] private UIState uiState;
    [Inject] private CarnivalRunner carnivalRunner;
    [Inject] private TouchDetector touchDetector;

    public float ActivityFadeTimeSeconds = 10;
    public string ActivityEventName = "PlayerActivity";
    public string BlocksOpenEventName = "BlocksOpen";
    public string BackToCityEventName = "ReturnToCity";

    void Start () {
        // The leading true makes the level emit 1 at once. The level is then sampled every half
        // fade time. DistinctUntilChanged drops the repeated 1s that come from back-to-back
        // touches.
        IObservable<float> act = ResettableCountDown(Observable.Concat(Observable.Return(true), touchDetector.ScreenTouched),
                TimeSpan.FromSeconds(ActivityFadeTimeSeconds / 2), ActivityFadeTimeSeconds)
            .DistinctUntilChanged();

        publishFloated(act, ActivityEventName);

        float maxBlocks = (float) economies.BuildingSpots.Count();

        // Each runner counts 1 while active and 0 otherwise, and the latest counts are added
        // together into the number of active runners.
        var levels = gameService.EconomyRunners.Values
            .Select(runner => runner.myState.Active.Select(active => active ? 1 : 0))
            .CombineLatest((a, b) => a + b);

        // Share of building spots opened: with 12 spots and 3 active runners this emits 0.25.
        var blocks = levels.Select(lvls => (float)lvls / maxBlocks);

        publishFloated(blocks, BlocksOpenEventName);

        // back to the city from menu
        uiState.MenuOpen
            .Where(m => m == Menu.None)
            .Skip(1)
            .Subscribe(_ => {
                // Skip(1) discards the first Menu.None that arrives, so this plays only on later
                // returns to no menu.
                AudioController.Instance.QueueEvent(new AudioEvent(BackToCityEventName, AUDIOEVENTACTION.Play));
            })
            .AddTo(this);

        // The City level follows menuVolume of the current and parent menu, and is sent only when
        // that level changes.
        uiState.MenuOpen
            .CombineLatest(uiState.ParentMenuOpen, (m, p) => menuVolume(m, p))
            .DistinctUntilChanged()
            .Subscribe(val => AudioController.Instance.QueueEvent(new AudioEvent("City", val)))
            .AddTo(this);

        // Sound and music switches are sent as 0 or 1, one frame after each value arrives, because
        // of DelayFrame(1).
        playerData.SoundsOn
            .Select(isOn => isOn ? 1 : 0)
            .DelayFrame(1)
            .Subscribe(val => AudioController.Instance.QueueEvent(new AudioEvent("Sounds", val)))
            .AddTo(this);

        playerData.MusicOn
            .Select(isOn => isOn ? 1 : 0)
            .DelayFrame(1)
            .Subscribe(val => AudioController.Instance.QueueEvent(new AudioEvent("Music", val)))
            .AddTo(this);

        carnivalRunner.CarnivalEventOn
            .Select(isOn => isOn? AUDIOEVENTACTION.Play : AUDIOEVENTACTION.Stop)
            .Subscribe(action => AudioController.Instance.QueueEvent(new AudioEvent("CarnivalMusic", action)))
            .AddTo(this);

        // Opening Construct or Power plays its own toggle sound. Leaving either of them for
        // Menu.None plays ButtonBasic, which is found by pairing each menu value with the one
        // before it.
        Observable.Merge(
            uiState.MenuOpen
                .Where(m => m == Menu.Construct)
                .Select(_ => "ConstructToggle"),
            uiState.MenuOpen
                .Where(m => m == Menu.Power)
                .Select(_ => "PowerToggle"))
            .Merge(
                uiState.MenuOpen
                    .CombineLatest(uiState.MenuOpen.Previous(), (m, p) => m == Menu.None && (p == Menu.Construct || p == Menu.Power))
                    .Where(back => back)
                    .Select(_ => "ButtonBasic"))
            .Select(e => new AudioEvent(e, AUDIOEVENTACTION.Play))
            .Subscribe(evt => AudioController.Instance.QueueEvent(evt))
            .AddTo(this);

        // epic locations
        foreach(EpicLocation epic in Enum.GetValues(typeof(EpicLocation))) {
            // Each enum value gets its own subscription, so each location has an independent
            // on/off stream.
            bindEpicLocation(epic);
        }

    }

    /// <summary>
    /// Sends 1 to the location whose integer value equals EpicPrestigeIndex and 0 to the rest, only
    /// on change. For example, index 2 turns on the member with value 2 and turns off the one that
    /// matched before.
    /// </summary>
    private void bindEpicLocation(EpicLocation epic) {
        this.playerData.EpicPrestigeIndex
            .Select(i => i == (int) epic)
            .DistinctUntilChanged()
            .Select(enabled => new AudioEvent(epic.ToString(), !enabled ? 0 : 1))
            .Subscribe(evt => AudioController.Instance.QueueEvent(evt))
            .AddTo(this);
    }

    /// <summary>
    /// An open parent menu silences the city (0). Otherwise no menu gives 1, Construct, Power and
    /// StructureSelect give 0.5, and any other menu gives 0.
    /// </summary>
    private float menuVolume(Menu menu, Menu parentMenu) {
        if (parentMenu != Menu.None)
            return 0;

        switch(menu) {
            case Menu.None:
                return 1;
            case Menu.Construct:
            case Menu.Power:
            case Menu.StructureSelect:
                return 0.5f;
            default:
                return 0;
        }
    }


    /// <summary>
    /// Queues one AudioEvent under eventName for each float the stream emits.
    /// </summary>
    private void publishFloated(IObservable<float> stream, string eventName) {
        stream.Select(a => new AudioEvent(eventName, a))
            .Subscribe(evt => AudioController.Instance.QueueEvent(evt))
            .AddTo(this);
    }


    /// <summary>
    /// Level falls linearly from 1 to 0 over timeToZero seconds of Time.time and is checked every
    /// delay. A touch resets it to 1 and emits at once. After it reaches 0, ticks emit nothing
    /// until the next touch. With timeToZero 10 and delay 5 s, ticks give 0.5 then 0. An error on
    /// touched completes the stream.
    /// </summary>
    public static IObservable<float> ResettableCountDown(IObservable<bool> touched, TimeSpan delay, float timeToZero) {
        return Observable.Create<float>((o) => {

            var ts = Time.time;
            float countdown = 1;

            IDisposable d1 = Observable.Interval(delay)
                .Subscribe(
                    _ => {
                        if (countdown > 0) {
                            countdown = Mathf.Max(1 - (Time.time - ts) / timeToZero, 0);
                            o.OnNext(countdown);
                        }
                    });

            IDisposable d2 = touched
                .Subscribe(
                    _ => {
                        ts = Time.time;
                        countdown = 1;
                        o.OnNext(countdown);
                    },
                    e => o.OnCompleted());

            // Disposing stops both the timer and the touch subscription.
            return new CompositeDisposable(d1, d2);
        });
    }


}
