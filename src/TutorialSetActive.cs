/*
 * Shows this object only while the tutorial step satisfies Op against Step's index among the
 * player goals; showing waits m_delay seconds, hiding is immediate.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class TutorialSetActive : MonoBehaviour
{
  [Inject] PlayerData m_playerData;
  [Inject] Economies m_economies;
  [Inject] TutorialRunner m_tutorialRunner;
  [Inject(Id = "Root")] GameObject root;
  [SerializeField] string Step;
  [SerializeField] TutorialSetActiveOp Op;
  [SerializeField] float m_delay;
  int StepIndex;

  [Inject]
  protected void Init ()
  {
    // FindIndex gives -1 when no goal has this ID, so GreaterOrEq then matches any step of -1 or
    // more.
    StepIndex = m_economies.PlayerGoals.FindIndex(goal => goal.ID == Step);
    var delayedVisible = m_playerData.TutorialStep.Select(step => IsVisible(step)).Delay(TimeSpan.FromSeconds(m_delay));
    var currentlyVisible = m_playerData.TutorialStep.Select(step => IsVisible(step));
    // Both the current and the delayed value must be true, so a step that fails the test hides the
    // object at once.
    currentlyVisible
    .CombineLatest(delayedVisible, (a, b) => a ? b : false)
    .DistinctUntilChanged()
    .TakeUntilDestroy(root)
    .SubscribeToActive(gameObject)
    .AddTo(this);
  }

  bool IsVisible(int step)
  {
    switch (Op)
    {
      case TutorialSetActiveOp.Equals: return step == StepIndex;
      case TutorialSetActiveOp.GreaterOrEq: return step >= StepIndex;
      case TutorialSetActiveOp.Greater: return step > StepIndex;
    }
    return false;
  }

  public void NextTutorial ()
  {
    m_tutorialRunner.NextTutorialGoal();
  }
}
