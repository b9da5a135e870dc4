/*
 * Shows, per booster slot of the injected character, how much each booster gains from the current
 * level to the next. A slot's parent object is hidden when its text is blank. The texts are
 * recomputed whenever the character or its level changes.
 */
using System;
using UniRx;
using Big;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

public class CharacterBoosterUpgradeDescriptionManager : MonoBehaviour 
{
	[Inject]
	private PlayerData playerData;
    [Inject]
    private GameService gameService;
    [Inject]
    private LocalizationService localization;
    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;

	public Text[] UpgradeInfoTexts;

    [Inject]
    private void Init()
    {
        CharacterStates
            .Select(cs => cs.Level.AsObservable())
            .Switch()
            .Select(level => CharacterStates.Value.data.boosterDatas
                .Select(boosterData => boosterAmount(boosterData))
                .ToList())
            .Subscribe(txts => {
                Enumerable.Range(0, txts.Count)
                    .ToList()
                    .ForEach(i => { setBoosterText(UpgradeInfoTexts[i], txts[i]); });
            })
            .AddTo(this);
    }

    private void setBoosterText(Text text, string content) { 
        text.text = content;
        // Content that is empty or only whitespace hides the parent object, so the whole slot
        // disappears rather than showing an empty label.
        var hidden = !(content.Trim() != string.Empty);
        text.gameObject.transform.parent.gameObject.SetActive(!hidden);
    }

    public string boosterAmount(CharacterBoosterData data)
    {
        // The gain is the amount at level+1 minus the amount at the current level, then
        // RoundSmall(200), then BigString formatting. For example, 10 at level 3 and 12 at level 4
        // gives a difference of 2.
        var amount = BigString.ToString((data.boosterAmount(this.CharacterStates.Value.Level.Value + 1) - data.boosterAmount(this.CharacterStates.Value.Level.Value)).RoundSmall(200), 2);
        // The suffix depends on the booster type. Multipliers get a leading "+" and "%",
        // reductions get a plain "%", and cooldown reduction gets "s". Any other type returns
        // empty, which hides that slot.
        switch (data.type) {
            case CharacterBoosterType.multiplyCoins:
            case CharacterBoosterType.multiplyCoinsWhilePlaying:
            case CharacterBoosterType.multiplyCoinsWhileOffline:
            case CharacterBoosterType.multiplyLove:
            case CharacterBoosterType.multiplyActiveReward:
            case CharacterBoosterType.xpMultiplier:
                return "+" + amount + "%";
            case CharacterBoosterType.minusProductionTime:
            case CharacterBoosterType.minusUpgradesPrice:
                return amount + "%";
            case CharacterBoosterType.minusActiveElementCooldown:
                return amount + "s";
        }
        return string.Empty;
    }
}
