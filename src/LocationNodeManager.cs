/*
 * Sets the map animation state of one prestige location node each time it is enabled, by comparing
 * its serialized index with the player's current sub-prestige index. Only one branch runs. The
 * epic location, whose index equals NumPrestigeLocations, is checked first, followed by the next
 * location, the current one, completed ones and those further ahead. Some branches schedule a
 * second trigger through a delayed one-shot observable bound to this object's lifetime.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UniRx;
using Zenject;

public class LocationNodeManager : MonoBehaviour
{
    [Inject]
    PlayerData Player;

    [Inject]
    GameSettings Settings;

    [Inject]
    PrestigeRunner Prestige;

    [Inject]
    UIState UI;

    [Inject(Id = "FullScreenLoading")]
    FullScreenLoadingManager FullScreenLoading;

    [SerializeField]
    private int m_locationIndex;

    [SerializeField]
    private Animator m_animator;

    protected void OnEnable()
    {
        // As an example, with SubPrestigeIndex 2, index 3 plays Locked and then EnterNewCity after
        // 5 s, and index 2 plays Current and then Completed after 1 s. Indices 0 and 1 play
        // Completed, and index 4 or above stays Locked. The epic index takes priority over all of
        // these.
        if (m_locationIndex == Settings.NumPrestigeLocations)
        {
            m_animator.SetTrigger("EpicLocked");
            if (m_locationIndex == Player.SubPrestigeIndex.Value + 1)
            {   // current subprestige location unlocked
                Observable.Return(true).Delay(TimeSpan.FromSeconds(5))
                    .Subscribe(_ =>
                    {
                        m_animator.SetTrigger("EnterNewCity");
                        // The epic location is the only one that also opens a menu when it becomes
                        // the next location.
                        UI.MenuOpen.Value = Menu.PrestigeEpicLocation;
                    })
                    .AddTo(this);
            }
        }
        else if (m_locationIndex == Player.SubPrestigeIndex.Value + 1)
        {   // current subprestige location unlocked
            m_animator.SetTrigger("Locked");

            Observable.Return(true).Delay(TimeSpan.FromSeconds(5))
                .Subscribe(_ =>
                {
                    m_animator.SetTrigger("EnterNewCity");
                })
                .AddTo(this);
        }
        else if (m_locationIndex == Player.SubPrestigeIndex.Value)
        {   // current subprestige location (end of subprestige)
            m_animator.SetTrigger("Current");

            Observable.Return(true).Delay(TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    m_animator.SetTrigger("Completed");
                })
                .AddTo(this);
        }
        else if (m_locationIndex < Player.SubPrestigeIndex.Value)
        {   // completed subprestige
            m_animator.SetTrigger("Completed");
        }
        else
        {
            m_animator.SetTrigger("Locked");
        }
    }

    public void OnEnterCity()
    {
        FullScreenLoading.CloseAnim();
    }
}
