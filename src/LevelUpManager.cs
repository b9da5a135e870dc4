/*
 * Reacts to each change in the player's level with a level-up celebration: it shows an effect,
 * flies gem particles, grants a gem reward three seconds later and hides the effect at that same
 * moment. Start sets up every reaction as its own subscription to the injected level streams. Each
 * subscription is bound to this object's lifetime through AddTo. The level-number and title texts
 * follow the streams continuously.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LevelUpManager : MonoBehaviour
{
    [Inject]
    GameService Game;

    [Inject]
    PlayerData Player;

    [Inject]
    LocalizationService Localization;

    [Inject]
    PlayerXpRunner PlayerXp;

    [Inject]
    RewardService rewardService;

    [SerializeField]
    Text NewLevelNumberText;

    [SerializeField]
    private GameObject LevelUpEffect;

    [SerializeField]
    Text NewTitleText;

    [SerializeField]
    private SlerpManager GemSlerp;

    [SerializeField]
    private GameObject GemLocation;

    [SerializeField]
    Text AmountOfGemsText;

    protected void Start()
    {
        AmountOfGemsText.text = Game.settings.GemsFromLevelUp.ToString();

        // display animation
        PlayerXp.PlayerLevel.Skip(1)
            .Subscribe(_ => { LevelUpEffect.SetActive(true); } )
            .AddTo(this);

        // spawn gems
        PlayerXp.PlayerLevel.Skip(1)
            .Subscribe(_ => { GemParticles(5); })
            .AddTo(this);

        // give reward
        PlayerXp.PlayerLevel.Skip(1)
            .Delay(TimeSpan.FromSeconds(3))
            .Subscribe(_ =>
            {
                // This runs three seconds after each level change, and the amount is read from
                // settings at that moment.
                rewardService.AddResourceReward(new Reward()
                {
                    Type = RewardType.addToGems,
                    Amount = Game.settings.GemsFromLevelUp
                }, IncomeType.GAMEPLAY);
            })
            .AddTo(this);

        // hide animation
        PlayerXp.PlayerLevel.Skip(1).Delay(TimeSpan.FromSeconds(3))
            .Subscribe(_ =>
            {
                LevelUpEffect.SetActive(false);
            } )
            .AddTo(this);

        // There is no Skip here, so the first value the stream emits also fills the text.
        PlayerXp.PlayerLevel.Subscribe(lvl =>
        {
            NewLevelNumberText.text = lvl.ToString();
        }).AddTo(this);
        PlayerXp.CurrentLevel.Subscribe(lvl =>
        {
            NewTitleText.text = Localization.Text(lvl.titleKey);
        }).AddTo(this);
    }

    void GemParticles(int amount)
    {
        // This fires on every second frame and stops after the given number of ticks. With 5, the
        // gems launch over about ten frames, each one aimed at GemLocation's position as read on
        // that tick.
        Observable.IntervalFrame(2).Take(amount)
            .Subscribe(_ =>
            {
                GemSlerp.SlerpFromHud(GemLocation.transform.position);
            })
            .AddTo(this);
    }
}
