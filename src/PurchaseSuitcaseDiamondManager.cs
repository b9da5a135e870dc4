/*
 * Sells a diamond suitcase for gems: each click records whether the player holds enough gems,
 * BuyWithGems is asked to make the purchase, and a click without enough gems also plays a basic
 * sound and reports the shortfall. The button is non-interactable until the tutorial passes the
 * Suitcase1 goal.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenject;
using Big;
using UniRx;

public class PurchaseSuitcaseDiamondManager : MonoBehaviour {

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

    public Button DiamondSuitcaseButton;
    public Text DiamondPrice;

    [Inject]
    void Init() {

        // ToSequentialReadOnlyReactiveProperty emits on every click even when the flag repeats,
        // and TakeUntilDestroy ends the stream with this object.
        var buy = DiamondSuitcaseButton
        .OnClickAsObservable().Select(_ => playerData.Gems.Value >= gameSettings.DiamondSuitcaseGemCost)
        .TakeUntilDestroy(this)
        .ToSequentialReadOnlyReactiveProperty();

        buy.Subscribe(_ => {
            gameService.BuyWithGems(gameSettings.DiamondSuitcaseGemCost, "DiamondSuitcaseBought", () => {
                AudioController.Instance.QueueEvent(new AudioEvent("SuitcaseDiamondBought", AUDIOEVENTACTION.Play));
                suitcaseRunner.StartOpeningBoughtDiamondSequence();
            }, null);
        }).AddTo(this);

        buy.Where(c => !c)
        .Subscribe(_ => {
            AudioController.Instance.QueueEvent(new AudioEvent("ButtonBasic", AUDIOEVENTACTION.Play));
            // Shortfall, e.g. cost 50 with 30 gems reports 20.
            GemsRunner.NotEnoughGems(gameSettings.DiamondSuitcaseGemCost - playerData.Gems.Value);
        }).AddTo(this);

        DiamondPrice.text = gameSettings.DiamondSuitcaseGemCost.ToString();

        // disable the button until the suitcase tutorial step has passed
        int tutorialStep = economies.PlayerGoals.FindIndex(goal => goal.ID == "Suitcase1");
        playerData.TutorialStep
        .Select(step => step > tutorialStep)
        .DistinctUntilChanged()
        .SubscribeToInteractable(DiamondSuitcaseButton)
        .AddTo(this);
    }

}
