/*
 * Turns the player's tutorial step into the current goal item. It waits for that goal's
 * completion, then pays its rewards, advances the step and may open a completion popup. Advancing
 * the step feeds back into the same pipeline, which creates the next goal after a one-second
 * delay. Completion handling is held back while the empty-sequence popup is open or a sequence is
 * showing.
 */
using System;
using System.Linq;
using Big;
using Zenject;
using UnityEngine;
using UniRx;

public class TutorialRunner
{
    [Inject(Id = "Root")] private GameObject m_root;
    [Inject] private PlayerData m_playerData;
    [Inject] private Economies m_economies;
    [Inject] private PlayerGoalItemFactory m_playerGoalItemFactory;
    [Inject] private RewardService m_rewardService;
    [Inject] private UIState m_uiState;
	
	public ReadOnlyReactiveProperty<PlayerGoalItem> TutorialItem;

    [Inject] public void Init()
    {
        // Steps outside 0 to PlayerGoals.Count minus 1 are filtered out. After the last goal,
        // TutorialItem therefore keeps the final item instead of changing.
        TutorialItem = m_playerData.TutorialStep
                                    .Delay(TimeSpan.FromSeconds(1.0))
                                    .Where(step => step >= 0 && step < m_economies.PlayerGoals.Count)
                                    .Select(step => m_playerGoalItemFactory.Create(m_economies.PlayerGoals[step]))
                                    .ToReadOnlyReactiveProperty();

        var completedStream = TutorialItem
                                .SelectMany(item => item.Completed)
                                .SelectMany(item => m_uiState.MenuOpen.Value == Menu.EmptySequencePopup
                                                ? m_uiState.MenuOpen.Where(menu => menu != Menu.EmptySequencePopup).Take(1).Select( _ => item) : Observable.Return(item))
                                .SelectMany(item => m_uiState.ShowingSequence.Value 
                                                ? m_uiState.ShowingSequence.Where(showing => !showing).Take(1).Select(_ => item) : Observable.Return(item));

        completedStream
            .Subscribe(item =>
            {
                // Rewards are given before the step advances, so they belong to the goal that just
                // finished.
                GiveRewards( item.GoalData );
                NextTutorialGoal();
            })
            .AddTo( m_root );

        completedStream
            .Where(item => item.GoalData.CompletedPopup != Menu.None)
            .Subscribe(item =>
            {
                // Opens the popup named in the goal data. Menu.None means no popup.
                m_uiState.MenuOpen.Value = item.GoalData.CompletedPopup;
            })
            .AddTo( m_root );
	}

    public void GiveRewards(PlayerGoalData data)
    {
        foreach (Reward reward in data.Rewards)
        {
	        // Suitcase rewards are only signalled through TutorialSuitcaseFound. Every other
	        // reward goes to the reward service tagged as tutorial income.
	        if (reward.Type == RewardType.addToSuitcases)
	        {
		        TutorialSuitcaseFound.Value = SuitcaseSource.Collects;
	        }
	        else
	        {
		        m_rewardService.AddResourceReward(reward, IncomeType.TUTORIAL);
	        }
        }
    }

    public void NextTutorialGoal()
    {
        m_playerData.TutorialStep.Value += 1;
    }

    public void SkipAllTutorials()
    {
        // Jumps to the last goal, not past it, so the final goal still runs. With 10 goals the
        // step becomes 9.
        m_playerData.TutorialStep.Value = m_economies.PlayerGoals.Count - 1;
    }
	
	/// <summary>
	/// Built from an observable that never emits, so its values come only from assignments such as
	/// the one in GiveRewards.
	/// </summary>
	public ReactiveProperty<SuitcaseSource> TutorialSuitcaseFound = new ReactiveProperty<SuitcaseSource>(Observable.Never<SuitcaseSource>());
}
