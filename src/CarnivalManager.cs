/*
 * Binds the carnival screen's widgets to the reactive state of the injected carnival runner: the
 * timer, collected coins and gems, tap progress, whether a carnival can start, and its end.
 * Zenject calls Init after injection, and each subscription is tied to this object's lifetime.
 * Whenever the runner publishes a new booster list, the milestone markers are rebuilt with one
 * prefab per booster. Each marker gets the booster and this manager, so it can reach
 * GemsToCollected. When the carnival ends, the UI state switches to the success menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Big;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using MiniJSON;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Analytics;
using GameAnalyticsSDK;

public class CarnivalManager : MonoBehaviour 
{
    [Inject]
    private CarnivalRunner carnivalRunner;
    [Inject]
    private GameSettings gameSettings;
    [Inject]
    private UIState uiState;
    [Inject]
    private GameInstantiator instantiator;

    public Text TimeLeft;
    public Slider TapSlider;
    public Text CoinsCollected;
    public Text GemsCollected;
    public GameObject RewardContainer;
    public SlerpManager GemsToCollected;
    public GameObject CarnivalNotAvailable;
    public GameObject CarnivalReady;
    public Button CarnivalEntry;

    [Inject]
    private void Init()
    {
        // The remaining time is shown in whole seconds, so 12.6 displays as "13".
        carnivalRunner.CarnivalTimer
            .Select(t => Mathf.Round(t).ToString())
            .SubscribeToText(TimeLeft)
            .AddTo(this);

        // In debug builds the timer label becomes a button that halves the remaining time on each
        // click and rounds it, e.g. 30 becomes 15, then 8, since Mathf.Round(7.5) gives 8.
        if (gameSettings.DebugBuild)
        {
            var b = TimeLeft.gameObject.GetComponent<Button>();
            b.enabled = true;
            b.OnClickAsObservable()
                .Subscribe(_ => carnivalRunner.CarnivalTimer.Value = Mathf.Round(carnivalRunner.CarnivalTimer.Value / 2))
                .AddTo(this);
        }

        // The coin label is formatted by BigString with 2 as its second argument, and it trails
        // the value by half a second.
        carnivalRunner.MoneyCollected
            .Select(m => Big.BigString.ToString(m, 2))
            .Delay(TimeSpan.FromSeconds(.5))
            .SubscribeToText(CoinsCollected)
            .AddTo(this);

        carnivalRunner.Taps
            .Subscribe(t => { TapSlider.value = t; })
            .AddTo(this);

        carnivalRunner.MaxTaps
            .Subscribe(t => { TapSlider.maxValue = t; })
            .AddTo(this);

        carnivalRunner.GemsClaimed.SubscribeToText(GemsCollected).AddTo(this);

        carnivalRunner.CarnivalBoosters
            .Subscribe(boosters =>
            {
                SetupCarnivaRewardMilestones(boosters);
            })
           .AddTo(this);

        // The start controls are enabled only when a carnival is available and none is running.
        // Both bindings below use this one stream, which TakeUntilDestroy ends instead of AddTo.
        var carnivalReadyToBegin = carnivalRunner.CarnivalAvailable
            .CombineLatest(carnivalRunner.CarnivalEventOn, (available, isOn) => available && !isOn)
            .TakeUntilDestroy(this);

        carnivalReadyToBegin
            .SubscribeToActive(CarnivalReady);

        carnivalReadyToBegin
            .SubscribeToInteractable(CarnivalEntry);
        CarnivalEntry.OnClickAsObservable().Subscribe(_ => carnivalRunner.StartCarnival()).AddTo(this);

        // The not-available panel shows only when a carnival is neither available nor running, so
        // while a carnival runs both panels are off.
        carnivalRunner.CarnivalAvailable
            .CombineLatest(carnivalRunner.CarnivalEventOn, (available, isOn) => !available && !isOn)
            .SubscribeToActive(CarnivalNotAvailable)
            .AddTo(this);

        carnivalRunner.CarnivalEnds
            .Subscribe(_ =>
            {
                uiState.MenuOpen.Value = Menu.CarnivalSuccessfull;
            })
            .AddTo(this);
    }

    /// <summary>
    /// Children are destroyed from the last index down so that each removal leaves the remaining
    /// indices valid. DestroyImmediate takes them out at once, before the new markers are added.
    /// The prefab path appends the booster's Type, so a Type that prints as X loads
    /// "Carnival/RewardX".
    /// </summary>
    private void SetupCarnivaRewardMilestones(List<CarnivalBooster> boosters)
    {
        //Clean the container
        for (var i = RewardContainer.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(RewardContainer.transform.GetChild(i).gameObject);
        }

        foreach (var booster in boosters)
        {            
            var reward = instantiator.Instantiate("Carnival/Reward" + booster.Type);
            reward.transform.SetParent(RewardContainer.transform, false);
            // The prefab must carry a CarnivalRewardManager subclass, whose Init positions the
            // marker and binds it.
            reward.GetComponent<CarnivalRewardManager>().Init(booster, this);
        }
    }    
}
