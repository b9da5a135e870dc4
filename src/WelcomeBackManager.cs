/*
 * Drives a welcome-back popup that shows the profit gathered across all economy runners and offers
 * an ad to multiply it. Start wires the ad callback, the button visibility, the amount label and
 * the double or triple caption. Once the ad pays out, RollEarnings and Update animate the label
 * upward, and then it returns to the live total.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;
using UniRx;
using System;

public class WelcomeBackManager : MonoBehaviour {

    [Inject] UIState uiState;
    [Inject] GameService game;
    [Inject] AdService Ads;
    [Inject] BaseData Data;
    [Inject] LocalizationService localization;
    [Inject] FrequencyCaps AdCaps;
    [Inject] NewsEventRunner NewsRunner;

    [SerializeField] Text GoldEarnedText;
    [SerializeField] GameObject DoubleButton;
    [SerializeField] GameObject LetsGoButton;

    [SerializeField]
    Text m_doubleText;

    bool m_rollText = false;
    ReactiveProperty<Big.BigDouble> m_profitRollValue;
    Big.BigDouble m_textRollSpeed = 1;
    Big.BigDouble m_maxProfitRollValue = 0;
    ReactiveProperty<bool> DailyAdReady;
    ReactiveProperty<Big.BigDouble> m_notCollected;
    protected void Start(){
        Ads.AdsWatched.Where(adWatched => adWatched.placement == AdPlacement.dailydouble).Subscribe(_ =>
        {
            DoubleEarningsAdWatched();
        }).AddTo(this);

        // Shows the double button only when an ad is ready and the frequency cap allows this
        // placement.
        DailyAdReady = Ads.AdReady.CombineLatest(AdCaps.placementEnabledByCapping(AdPlacement.dailydouble), (l, r)=> l? r : false).ToReactiveProperty();

        m_notCollected = game.EconomyRunners.Select(m=>m.Value.myState.AccumulatedProfit).CombineLatest((a,b)=>a+b).ToReactiveProperty();

        m_profitRollValue = new ReactiveProperty<Big.BigDouble>(0L);
        // While the roll value is zero or less, the label tracks the live total; a positive roll
        // value switches it to the animation.
        Observable.Switch(m_profitRollValue.Select(r=>r<=0).DistinctUntilChanged().Select<bool, IObservable<Big.BigDouble>>(regular => regular ? m_notCollected : m_profitRollValue))
            .Select(value => Big.BigString.ToString(value, 2))
            .SubscribeToText(GoldEarnedText)
            .AddTo(this);

        DailyAdReady.Subscribe(showAd =>
        {
            DoubleButton.SetActive(showAd);
            LetsGoButton.SetActive(!showAd);
        }).AddTo(this);

		this.NewsRunner.ActiveNewsEvent
			.Select(newsEvent => newsEvent.NewsType == NewsEventType.DailyTriple).DistinctUntilChanged()
			.Select(tripleUp => tripleUp ? localization.Text("WelcomebackPopup.TripleUp.Text") : localization.Text("WelcomebackPopup.doubleUp.Text"))
			.SubscribeToText(m_doubleText).AddTo(this);
    }


    protected void Update() {
        if (m_rollText) {
            m_profitRollValue.Value += m_textRollSpeed * Time.deltaTime;
            // Resetting to 0 ends the roll and hands the label back to the live total.
            if (m_profitRollValue.Value >= m_maxProfitRollValue) {
                m_rollText = false;
                m_profitRollValue.Value = 0;
            }
        }
	}

    public void DoubleButtonClicked() {
        Ads.ShowAd(AdPlacement.dailydouble);
    }

    public void DoubleEarningsAdWatched() {
        AudioController.Instance.QueueEvent(new AudioEvent("DoubleUpSequence", AUDIOEVENTACTION.Play));
        // Triples during a DailyTriple news event and doubles otherwise.
        var mult = NewsRunner.ActiveNewsEvent.Value.NewsType != NewsEventType.DailyTriple ? 2f : 3f;
        // The roll starts before the profits are multiplied, so the animation runs from the old
        // total to the new one.
        this.RollEarnings(mult);
        game.EconomyRunners.ToList().ForEach((m) => m.Value.myState.AccumulatedProfit.Value *= mult);
    }

    public void RollEarnings(float multiplier = 1f) {
        // display double earnings (animation)
        m_profitRollValue.Value = m_notCollected.Value;
        // The speed works out to half the start value per second, so the roll lasts 2 ×
        // (multiplier − 1) seconds. From 100 with multiplier 2 it climbs to 200 at 50 per second
        // over 2 seconds. A total of 0 gives a maximum of 0, and the roll stops on the next
        // Update.
        m_maxProfitRollValue = multiplier * m_profitRollValue.Value;
        m_textRollSpeed = m_maxProfitRollValue / (2f * multiplier);

        m_rollText = true;
    }
}
