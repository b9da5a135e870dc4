/*
 * Shows this object only while PlayerData holds Zaltatia players, and shows the regular helicopter
 * otherwise. Once players first appear, it polls the traffic index every half second. On each
 * change to index 1, it shows one randomly chosen player object and triggers the profile picture
 * animation on the next frame.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class ZaltatiaHelicopterManager : MonoBehaviour
{
    public TrafficMove traffic;
    public GameObject[] Players;
    public Animator ProfilePictureAnimator;
    public GameObject RegularHelicopter;

    [Zenject.Inject] PlayerData playerData;
    System.Random random = new System.Random();

    [Zenject.Inject]
    void Init()
    {
        var hasPlayers = playerData.ZaltatiaPlayers.ObserveCountChanged(true)
            .Select(c => c > 0)
            .DistinctUntilChanged();
        hasPlayers.SubscribeToActive(gameObject)
            .AddTo(this);
        hasPlayers.Select(has => !has).SubscribeToActive(RegularHelicopter)
            .AddTo(this);

        // Take(1) starts polling only once, the first time players exist. Polling goes on even if
        // the list later empties, which is why a count check follows.
        var trafficTick = hasPlayers
            .Where(h => h == true)
            .Take(1)
            .SelectMany(_ => Observable.Interval(TimeSpan.FromSeconds(0.5)))
            .Select(_ => traffic.CurrentIndex())
            .DistinctUntilChanged()
            .Where(i => i == 1);
        // Player enum values map to array slots by subtracting one, so value 1 picks Players[0]
        // and value 3 picks Players[2].
        trafficTick
            .Where(_ => playerData.ZaltatiaPlayers.Count > 0)
            .Select(_ => random.Next(0, playerData.ZaltatiaPlayers.Count))
            .Select(i => playerData.ZaltatiaPlayers[i])
            .Select(p => (int)p - 1)
            .Subscribe(playerIndex => activatePlayer(playerIndex))
            .AddTo(this);
    }

    /// <summary>
    /// Every player object is hidden before the chosen one is shown, so only one stays active, and
    /// the animator trigger fires one frame later.
    /// </summary>
    void activatePlayer(int index)
    {
        foreach (var p in Players.ToList())
        {
            p.SetActive(false);
        }

        Players[index].SetActive(true);

        Observable.NextFrame()
            .Subscribe(_ => ProfilePictureAnimator.SetTrigger("ShowProfilePicture"))
            .AddTo(this);
    }
}
