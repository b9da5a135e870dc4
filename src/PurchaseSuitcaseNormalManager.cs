/*
 * Sells the normal suitcase for gold at a growing price: after a successful BuyWithGold the stored
 * price is multiplied by the settings multiplier, then the opening sequence starts. The button is
 * interactable only while money covers the current price and the tutorial is past the Suitcase1
 * goal, and the price label follows every price change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenject;
using Big;
using UniRx;

public class PurchaseSuitcaseNormalManager : MonoBehaviour {

    [Inject]
    GameService gameService;
    [Inject]
    PlayerData playerData;
    [Inject]
    GameSettings gameSettings;
    [Inject]
    SuitcaseRunner suitcaseRunner;
    [Inject]
    TutorialRunner tutorialRunner;
    [Inject]
    Economies economies;

    public Button NormalSuitcaseButton;
    public Text NormalPrice;

    [Inject]
    void Init() {

        NormalSuitcaseButton.OnClickAsObservable()
            .Subscribe(_ => {
                gameService.BuyWithGold(playerData.SuitcasePrice.Value, () => {
                    // Raises the price for the next purchase, e.g. 1,000 with a multiplier of 1.5
                    // becomes 1,500.
                    playerData.SuitcasePrice.Value *= gameSettings.NormalSuitcasePriceMultiplier;
                    suitcaseRunner.StartOpeningBoughtNormalSequence();
                });
            }).AddTo(this);

        // disable the button until it is affordable and the suitcase tutorial step has passed
        int tutorialStep = economies.PlayerGoals.FindIndex(goal => goal.ID == "Suitcase1");
        // Recomputed whenever money, price or tutorial step changes; DistinctUntilChanged only
        // pushes actual switches.
        playerData.Money
            .CombineLatest(playerData.SuitcasePrice, (money, price) => money >= price)
            .CombineLatest(playerData.TutorialStep, (affordable, step) => affordable && step > tutorialStep)
            .DistinctUntilChanged()
            .SubscribeToInteractable(NormalSuitcaseButton).AddTo(this);

        // show price
        playerData.SuitcasePrice
            .Select(p => BigString.ToString(p))
            .SubscribeToText(NormalPrice).AddTo(this);
    }
}
