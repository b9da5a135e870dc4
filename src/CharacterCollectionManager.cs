/*
 * Fills Container with character cards. For every character state in player data it instantiates
 * two cards, an unlocked card and then a locked one. Each card's CharacterStateInstaller, when
 * present, receives the state.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Zenject;
using GameAnalyticsSDK;
using Vexe.Runtime.Extensions;

public class CharacterCollectionManager : MonoBehaviour 
{
    [Inject]
    private PlayerData playerData;
    [Inject]
    private GameInstantiator instantiator;

    public GameObject Container;

    [Inject]
    private void Init()
    {
        playerData.CharacterStates.ForEach((state) =>
        {
            var unlocked = InitSingle(state);
            var locked = InitSingle(state, locked: true);           
        });
    }

    /// <summary>
    /// The card is parented with worldPositionStays false, so it keeps its prefab layout inside
    /// Container. Cards without an installer are still added but receive no state.
    /// </summary>
    GameObject InitSingle(CharacterState state, bool locked = false)
    {
        var card = cardPath(state, locked);
        var instance = instantiator.Instantiate(card);
        instance.transform.SetParent(Container.transform, false);
        CharacterStateInstaller installer = instance.GetComponent<CharacterStateInstaller>();
        if (installer != null) {
            installer.CharacterStates.Value = state;
        }
        return instance;
    }

    /// <summary>
    /// The path depends only on the locked flag: "CharacterUI/CardCharacter" or
    /// "CharacterUI/CardCharacterLocked".
    /// </summary>
    private string cardPath(CharacterState state, bool locked = false)
    {
        var lockedStr = locked ? "Locked" : string.Empty;
        return "CharacterUI/CardCharacter" + lockedStr;
    }
}
