/*
 * Binds the character detail panel to the injected character and its update runner. It shows the
 * next upgrade price, enables the upgrade button when an upgrade is possible, and shows the level.
 * At max level the button is hidden and the MaxLevelReached object is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;
using Zenject;
using Big;

public class CharacterInfoManager : MonoBehaviour 
{
    [Inject]
    private GameService gameService;
    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;
    [Inject]
    private CharacterUpdateRunner updater;
    [Inject]
    private UIState uiState;

    public Button UpgradeButton;
    public Text LevelText;
    public Text UpgradePriceText;
    public GameObject MaxLevelReached;

    [Inject]
    public void Init()
    {
        updater.NextUpgradePrice
            .Select(k => BigString.ToString(k, 2))
            .SubscribeToText(UpgradePriceText)
            .AddTo(this);

        updater.Upgradeable
            .SubscribeToInteractable(UpgradeButton)
            .AddTo(this);

        // Switch follows only the current character's Level, so changing character rebinds the
        // level text.
        CharacterStates
            .Select(cs => cs.Level.AsObservable())
            .Switch()
            .SubscribeToText(LevelText)
            .AddTo(this);

        updater.MaxLevelReached.SubscribeToActive(MaxLevelReached).AddTo(this);

        updater.MaxLevelReached
            .Select(r => !r)
            .SubscribeToActive(UpgradeButton.gameObject)
            .AddTo(this);

        // A ReactiveProperty emits its current value on subscribe, so the gendered emote plays
        // once on open and again on each character change.
        CharacterStates
            .Select(s => s.data.gender == Gender.man ? "vip_male_emote" : "vip_female_emote")
            .Subscribe(e => AudioController.Instance.QueueEvent(new AudioEvent(e, AUDIOEVENTACTION.Play)))
            .AddTo(this);
    }

    public void UpgradeCharacter()
    {
        updater.UpgradeCharacter();    
    }

    /// <summary>
    /// Retire pushes the current character onto uiState.CharacterDetails.
    /// </summary>
    public void Retire()
    {
        uiState.CharacterDetails.OnNext(CharacterStates.Value);
    }
}
