/*
 * Fills the carnival success screen. Coin and gem totals are kept as text. One second after the
 * carnival ends, coin and gem icons slerp from their source objects in staggered bursts.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;
using Big;

public class CarnivalSuccessManager : MonoBehaviour 
{
    [Inject]
    private CarnivalRunner carnivalRunner;

    public SlerpManager CoinSlerps;
    public SlerpManager GemsSlerps;
    public Text CoinsCollected;
    public Text GemsCollected;
    public GameObject CoinsCollectedSource;
    public GameObject GemsCollectedSource;    
    
    [Inject]
    private void Init()
    {
        var carnivalEnds = carnivalRunner.CarnivalEnds
            .Delay(TimeSpan.FromSeconds(1))
            .TakeUntilDestroy(this);

        // The number of coin icons is the int of the numerator of the smaller of 7 and the money
        // collected, so it never exceeds 7. The icons fire 0.05 s apart, e.g. three icons at 0,
        // 0.05 and 0.1 s.
        carnivalEnds
            .SelectMany(_ => Enumerable.Range(0, (int)BigDouble.Min(7, carnivalRunner.MoneyCollected.Value).numerator))
            .SelectMany(i => Observable.Timer(TimeSpan.FromSeconds(i * .05)))
            .Subscribe(_ => CoinSlerps.SlerpFromHud(CoinsCollectedSource.transform.position));

        // One gem icon is sent per claimed gem, 0.1 s apart, so 4 gems fire at 0, 0.1, 0.2 and 0.3
        // s. Zero gems send none.
        carnivalEnds
            .SelectMany(_ => Enumerable.Range(0, carnivalRunner.GemsClaimed.Value))
            .SelectMany(i => Observable.Timer(TimeSpan.FromSeconds(i * .1)))
            .Subscribe(_ => GemsSlerps.SlerpFromHud(GemsCollectedSource.transform.position));

        carnivalRunner.MoneyCollected.Select(m => BigString.ToString(m, 2))
            .SubscribeToText(CoinsCollected)
            .AddTo(this);

        carnivalRunner.GemsClaimed.SubscribeToText(GemsCollected);
    }
}
