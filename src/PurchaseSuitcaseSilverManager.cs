/*
 * Sells a silver suitcase for gems: each click yields an affordability flag, every click goes to
 * BuyWithGems, whose success callback plays the silver sound and opens the suitcase, and a click
 * without enough gems also sends the shortfall to the not-enough-gems flow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenject;
using Big;
using UniRx;

public class PurchaseSuitcaseSilverManager : MonoBehaviour {
    [Inject]
    GameService gameService;
    [Inject]
    PlayerData playerData;
    [Inject]
    GameSettings gameSettings;
    [Inject]
    SuitcaseRunner suitcaseRunner;
    [Inject]
    UIState uiState;
    [Inject]
    NotEnoughGemsRunner GemsRunner;
    [Inject]
    Economies economies;

    public Button SilverSuitcaseButton;
    public Text SilverPrice;

    /// <summary>
    /// Zenject calls this after field injection, so the injected fields are set here.
    /// </summary>
    [Inject]
    void Init() {


        // Sequential conversion keeps every click, even with an unchanged flag; TakeUntilDestroy
        // ends it with the object.
        var buy = SilverSuitcaseButton
        .OnClickAsObservable().Select(_ => playerData.Gems.Value >= gameSettings.SilverSuitcaseGemCost)
        .TakeUntilDestroy(this)
        .ToSequentialReadOnlyReactiveProperty();

        buy.Subscribe(_ => {
            gameService.BuyWithGems(gameSettings.SilverSuitcaseGemCost, "SilverSuitcaseBought", () => {
                AudioController.Instance.QueueEvent(new AudioEvent("SuitcaseSilverBought", AUDIOEVENTACTION.Play));
                suitcaseRunner.StartOpeningBoughtSilverSequence();
            }, null);
        }).AddTo(this);

        buy.Where(c => !c)
        .Subscribe(_ => {
            AudioController.Instance.QueueEvent(new AudioEvent("ButtonBasic", AUDIOEVENTACTION.Play));
            // E.g. cost 80 with 75 gems reports a shortfall of 5.
            GemsRunner.NotEnoughGems(gameSettings.SilverSuitcaseGemCost - playerData.Gems.Value);
        }).AddTo(this);

        SilverPrice.text = gameSettings.SilverSuitcaseGemCost.ToString();

        // disable the button until the suitcase tutorial step has passed
        int tutorialStep = economies.PlayerGoals.FindIndex(goal => goal.ID == "Suitcase1");
        // Interactable only after the tutorial step passes the Suitcase1 goal's index.
        playerData.TutorialStep
        .Select(step => step > tutorialStep)
        .DistinctUntilChanged()
        .SubscribeToInteractable(SilverSuitcaseButton)
        .AddTo(this);
    }
}
