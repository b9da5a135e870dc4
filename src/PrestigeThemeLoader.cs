/*
 * On each enable, instantiates the theme prefab and the transition prefab at the player's epic
 * prestige index and parents both under this object.
 */
using UnityEngine;
using Zenject;

public class PrestigeThemeLoader : MonoBehaviour {
    [Inject]
    PlayerData Player;
    [Inject]
    GameInstantiator Instantiator;
    [Inject]
    GameSettings Settings;

    [SerializeField] GameObject[] m_themes;
    [SerializeField] GameObject[] m_transition;

    void OnEnable() {
        GameObject go = Instantiate(m_themes[Player.EpicPrestigeIndex.Value]);
        // Passing false keeps the prefab's local transform values rather than its world position.
        go.transform.SetParent(transform, false);

        GameObject go1 = Instantiate(m_transition[Player.EpicPrestigeIndex.Value]);
        go1.transform.SetParent(transform, false);
        return;
    }
}
