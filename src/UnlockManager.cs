/*
 * Runs the unlock button for a locked lot. It shows the structure cost, buys the unlock with gold
 * on click, and stays visible only while the lot is inactive. The button is interactable only when
 * the player can afford it and nothing blocks the purchase.
 */
using System;
using System.Linq;
using Big;
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class UnlockManager : LotSpecificManager
{
    public Text UnlockPrice;

    [Inject] protected PlayerData player;
    [Inject] private CarnivalRunner carnivalRunner;
    [Inject] private UIState uiState;

    /// <summary>
    /// Visibility is bound through the base class hook, while price, click and enabled bindings
    /// wait until Start.
    /// </summary>
    protected override void bindSubscriptions()
    {
        bindUnlockVisibility();
    }

    void Start()
    {
        economy.Select(e => BigString.ToString(e.structureCost, 2)).SubscribeToText(UnlockPrice).AddTo(this);

        bindUnlocking();
        bindUnlockEnabled();
    }

    private void bindUnlocking()
    {
        gameObject.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
        {
            // The cost is read at click time, and UnlockLot runs only through the BuyWithGold
            // callback.
            gameService.BuyWithGold(economy.Value.structureCost, () => economyRunner.UnlockLot());
        }).AddTo(this);
    }

    private void bindUnlockVisibility()
    {
        myState.Active.Select(a => !a).SubscribeToActive(gameObject).AddTo(this);
    }

    private void bindUnlockEnabled()
    {
	    // Enabled only with enough money, no carnival event and the empty-sequence popup closed.
	    // For example, 50 money against a cost of 100 disables the button.
	    player.Money
		    .CombineLatest(economy, (m, e) => m >= e.structureCost)
		    .And(carnivalRunner.CarnivalEventOn.Select(isOn => !isOn))
		    .And(uiState.MenuOpen.Select(menu => menu != Menu.EmptySequencePopup))
		    .DistinctUntilChanged()
		    .SubscribeToInteractable(gameObject.GetComponent<Button>())
		    .AddTo(this);
    }
}
