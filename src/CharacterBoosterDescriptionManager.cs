/*
 * Writes one localized sentence per booster of the injected character into UpgradeInfoTexts. The
 * sentences are rebuilt whenever the character or its level changes. Each key is built from the
 * booster type plus its filter keys. Its arguments are the booster amount at the current level and
 * a localized name for the first filter's target.
 */
using System;
using UniRx;
using Big;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

public class CharacterBoosterDescriptionManager : MonoBehaviour 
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
        // Switch follows only the current character's Level stream and drops the previous one.
        // Sentence i goes into slot i, so UpgradeInfoTexts needs at least as many entries as there
        // are boosters. Slots past the count are left unchanged.
        CharacterStates
            .Select(cs => cs.Level.AsObservable())
            .Switch()
            .Select(level => CharacterStates.Value.data.boosterDatas
                .Select(boosterData => localization.Text(
                    boosterLocalizationKey(boosterData), 
                    new object[]{
                        boosterAmount(boosterData),
                        boosterTargetLocalized(boosterData)
                    }))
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
        text.gameObject.SetActive(true);
    }

    /// <summary>
    /// Every filter key is appended in order, e.g. type multiplyCoins with filters keyed category
    /// and building gives "characterBooster.multiplyCoins.category.building". With no filters the
    /// result is just "characterBooster.multiplyCoins".
    /// </summary>
    public string boosterLocalizationKey(CharacterBoosterData data)
    {
        var filtersStr = data.filtersRaw
            .Select(r => "." + r.key)
            .Aggregate(string.Empty, (accu, s) => accu + s);

        return "characterBooster." + data.type + filtersStr;
    }

    private string boosterAmount(CharacterBoosterData data)
    {
        return BigString.ToString(data.boosterAmount(this.CharacterStates.Value.Level.Value), 2);
    }    
    
    /// <summary>
    /// Only the first filter is used. The method returns null when there are no filters, a key
    /// prefix chosen from four known keys, or "X" for any other key.
    /// </summary>
    private string boosterTargetLocalized(CharacterBoosterData data)
    {
        var firstFilter = data.filtersRaw.FirstOr(() => null);
        if (firstFilter == null) { return null; }
        if (firstFilter.key.Equals("category"))
        {
            return localization.Text("buildingCategory." + firstFilter.value);
        }
        if (firstFilter.key.Equals("building"))
        {
            return localization.Text("businessName." + firstFilter.value);
        }
        if (firstFilter.key.Equals("element"))
        {
            return localization.Text("activeElement.type." + firstFilter.value);
        }
        if (firstFilter.key.Equals("type"))
        {
            return localization.Text("upgradeType." + firstFilter.value);
        }

        return "X";
    }
}
