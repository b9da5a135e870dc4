/*
 * Drives one lot's profit widget: the accumulated profit label, a round-progress slider and a
 * collect button, plus the coins, XP, particles, sound, floating text and gold that follow each
 * collection. The base Init binds only the lot's Active flag; the other streams are bound in
 * Start, which relies on Init having already cached economyRunner and myState. Every subscription
 * is tied to this component with AddTo, so each one ends when the component is destroyed.
 */
using System;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

public class ProfitManager : LotSpecificManager {

    [Inject]
    private GameInstantiator instantiator;
    [Inject]
    private UIState uiState;
    [Inject]
    CarnivalRunner carnival;
    [Inject]
    PlayerData playerData;
    [Inject]
    GameSettings gameSettings;
    [Inject]
    GameService Game;
    [Inject]
    PlayerXpRunner PlayerXp;

    /// <summary>
    /// Rounds whose fullRoundLength is at or below this value keep the slider hidden and the fill
    /// pinned at 1.
    /// </summary>
    public long HideSliderAtTicks = 4000000;

    [Inject(Id = "PlusTexts")]
    protected PoolManager plusTexts;
    [Inject(Id="UiCamera")]
    protected Camera uiCamera;

    public Text ProfitAmount;
    public Image ProfitSlider;
    public GameObject ProfitSliderBG;
    public Button CollectButton;
    public ParticleSystem CoinParticles;



    /// <summary>
    /// Runs during Init, so the lot's visibility is bound before Start binds the rest.
    /// </summary>
    protected override void bindSubscriptions() {
        this.bindEnabled();
    }

    void Start() {
        bindProfitsVisibility();
        bindProfitText();
        bindSlider();
        bindCollecting();

        // After a 0.5 s delay, 15 timers at i × 0.05 s send hearts at 0, 0.05, … 0.7 s past that
        // delay.
        this.uiState.BuildingReplaced
            .Where(s => s.BlockSpot == myState.BlockSpot)
            .Delay(TimeSpan.FromSeconds(0.5f))
            .SelectMany(_ => Enumerable.Range(0, 15)).SelectMany(i => Observable.Timer(TimeSpan.FromSeconds(i * 0.05f)))
            .Subscribe(_ => {
                uiState.FlyingHearts.OnNext(new FlyingResource(transform.position,"Coinhit"));
            }).AddTo(this);

        this.uiState.BuildingReplaced
        .Where(s => s.BlockSpot == myState.BlockSpot)
        .Delay(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_ => {
            PlayerXp.XpCollects.OnNext(new PlayerXpCollect(transform.position, PlayerXpSource.StructureReplaced));
        }).AddTo(this);

        // Skip(1) ignores the first emission, so only milestones gained after binding award XP.
        this.economyRunner.AquiredPowerMilestones
        .Skip(1)
        .Subscribe(_ => {
            PlayerXp.XpCollects.OnNext(new PlayerXpCollect(transform.position, PlayerXpSource.PowerMilestone));
        }).AddTo(this);

        this.economyRunner.AquiredConstructionMilestones
        .Skip(1)
        .Subscribe(_ => {
            PlayerXp.XpCollects.OnNext(new PlayerXpCollect(transform.position, PlayerXpSource.ConstructMilestone));
        }).AddTo(this);

    }

    void bindCollecting() {
        IObservable<bool> collectTriggers = CollectButton.ButtonDownsOrEnters();
        // Collect presses pass only while accumulated profit is positive; Switch drops the button
        // stream when profit falls to zero and resubscribes when it rises, and
        // DistinctUntilChanged stops a resubscription on every profit change.
        IObservable<bool> tryingToCollect =
            this.myState.AccumulatedProfit
            .Select(a => a > 0)
            .DistinctUntilChanged()
            .Select(enabled => enabled ? collectTriggers : Observable.Empty<bool>())
            .Switch();
        tryingToCollect.Subscribe(
            _ => {
                economyRunner.collectProfits();
            }).AddTo(this);

        // Each MoneyCollects emission reaches several independent subscribers, one effect each.
        economyRunner.MoneyCollects.Subscribe(_ => {
            uiState.FlyingCoins.OnNext(new FlyingResource(gameObject.transform.position,"Coinhit"));
        }).AddTo(this);


        economyRunner.MoneyCollects.Subscribe(_ => {
            PlayerXp.XpCollects.OnNext(new PlayerXpCollect(transform.position, PlayerXpSource.ProfitsCollected));
        }).AddTo(this);
        economyRunner.MoneyCollects.Subscribe(_ => {
            this.CoinParticles.Emit(1);
        }).AddTo(this);
        economyRunner.MoneyCollects.Subscribe(
            _ => {
                AudioController.Instance.QueueEvent(new AudioEvent("Swipe", AUDIOEVENTACTION.Play));
            }).AddTo(this);
        // Gold is withheld while the carnival event is on, but GenerationEarnings below still
        // grows by the same amount.
        economyRunner.MoneyCollects
            .Where(_ => !carnival.CarnivalEventOn.Value)
            .Subscribe(money => {
                gameService.AddFundsGold(money);
            }).AddTo(this);
        economyRunner.MoneyCollects.Subscribe(money => {
            this.myState.GenerationEarnings.Value += money;
        }).AddTo(this);

        economyRunner.MoneyCollects
        .Select(m => "+" + BigString.ToString(m))
        .Subscribe(plusText => {
            var go = plusTexts.GetPooledComponent<FloatingText>();
            // Maps the button's world position through the main camera's viewport into the UI
            // camera's world space, so the text appears over the button.
            var worldPos = uiCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(CollectButton.transform.position));
            go.transform.position = worldPos;
            go.FloatText(plusText);
        }).AddTo(this);

    }

    void bindSlider() {
        IObservable<bool> fillUsed = economyRunner.fullRoundLength
            .Select(l => l > HideSliderAtTicks)
            .DistinctUntilChanged();
        // Slider and background are shown only when time is left, combined through And with
        // fillUsed.
        IObservable<bool> showSlider =
            economyRunner.timeLeft
            .Select(tl => tl > 0)
            .And(fillUsed)
            .DistinctUntilChanged();

        showSlider.SubscribeToActive(this.ProfitSlider.gameObject).AddTo(this);
        showSlider.SubscribeToActive(this.ProfitSliderBG).AddTo(this);

        // With fill in use, progress is elapsed over length, e.g. length 8,000,000 and timeLeft
        // 2,000,000 give 6,000,000 / 8,000,000 = 0.75; otherwise it stays at 1.
        IObservable<float> progressValues = fillUsed
            .Select(useFill => !useFill
            ? Observable.Return(1f)
            : economyRunner.fullRoundLength
            .CombineLatest(economyRunner.timeLeft, (length, left) => ((float) (length - left)) / length) )
            .Switch();

        progressValues.Subscribe(progress => {
            this.ProfitSlider.fillAmount = progress;
        }).AddTo(this);
    }

    void bindProfitText() {
        this.myState.AccumulatedProfit
            .Select(p => BigString.ToString(p))
            .DistinctUntilChanged()
            .SubscribeToText(ProfitAmount)
            .AddTo(this);
    }

    void bindProfitsVisibility() {
        economyRunner.hasProfits
            .SubscribeToActive(this.ProfitAmount.gameObject)
            .AddTo(this);
    }

    /// <summary>
    /// The whole widget's GameObject follows the lot's Active flag.
    /// </summary>
    void bindEnabled() {
        this.myState.Active
            .SubscribeToActive(this.gameObject)
            .AddTo(this);
    }
}
