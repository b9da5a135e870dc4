/*
 * Base for per-lot behaviours that bind themselves to one lot's economy runner once Init is given
 * the lot id.
 */
using UnityEngine;
using Zenject;
using UniRx;

public abstract class LotSpecificManager : MonoBehaviour {

    [Inject]
    protected GameService gameService;
    [Inject]
    protected Economies economies;
    protected LotState myState;
    protected ReactiveProperty<BuildingEconomy> economy;

    protected LotEconomyRunner economyRunner;


    /// <summary>
    /// Caches the runner, state and economy first and calls bindSubscriptions last, so overrides
    /// can use those fields.
    /// </summary>
    public void Init(int id) {
        this.economyRunner = this.gameService.EconomyRunners[id];
        this.myState = this.economyRunner.myState;
        this.economy = this.economyRunner.Economy;
        this.bindSubscriptions();
    }
    protected virtual void bindSubscriptions() {

    }

}
