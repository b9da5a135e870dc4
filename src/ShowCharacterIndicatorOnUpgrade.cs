/*
 * After a coin upgrade, shows an indicator for a random leveled character whose booster lowers
 * upgrade prices; the candidate list is rebuilt whenever any character level changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class ShowCharacterIndicatorOnUpgrade : MonoBehaviour
{
  [Inject] CharacterRunner Characters;
  [Inject] PlayerData Player;
  [Inject] GameService Game;
  [Inject] CharacterIndicatorRunner IndicatorRunner;
  [Inject] GameInstantiator Instantiator;
  [SerializeField] GameObject m_prefabCharacterIndicator;

  [Inject]
  protected void Init()
  {
    var characterLevels = Characters.CharacterBoosters.Select(chboost => CharacterIndicatorRunner.CharacterStateLevelObservable(chboost.Character)).ToList();
    // ThrottleFrame(1) coalesces level changes that arrive in the same burst into one rebuild.
    var on = Observable.Merge(characterLevels).ThrottleFrame(1);
    var availableCharacters = on.Select(_ => CreateCharactersList(Characters.CharacterBoosters, IsCharacterForUpgradePrice)).ToReadOnlyReactiveProperty().AddTo(this);
    // Skip(1) ignores the first emission, and ThrottleFirst lets at most one upgrade per three
    // seconds show an indicator.
    Player.CoinUpgrades.Skip(1).ThrottleFirst(TimeSpan.FromSeconds(3)).Select(_ => {
      return availableCharacters.Value;
    }).Where(chars => chars.Count > 0)
    .TakeUntilDestroy(this)
    .Subscribe(chars => {
      // Integer Random.Range excludes its maximum, so the index runs from 0 to Count-1.
      ShowCharacter(chars[UnityEngine.Random.Range(0, chars.Count)].data.id);
    }).AddTo(this);
  }
  void ShowCharacter(int id)
  {
    var go = Instantiator.Instantiate(m_prefabCharacterIndicator);
    go.GetComponent<CharacterIndicatorManager>().Init(id);
    go.transform.SetParent(transform, false);
  }
  static List<CharacterState> CreateCharactersList(List<CharacterBooster> chars, Func<CharacterBooster, bool> filter)
  {
    return chars.Where(booster => filter(booster)).Select(booster => booster.Character).ToList();
  }
  bool IsCharacterForUpgradePrice(CharacterBooster booster)
  {
    // Characters at level zero or below never qualify.
    if (booster.Character.Level.Value <= 0)
      return false;
    return booster.Data.type == CharacterBoosterType.minusUpgradesPrice;
  }
}
