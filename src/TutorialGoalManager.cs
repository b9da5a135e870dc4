/*
 * Drives the tutorial goal panel from the current tutorial item. It shows or hides the panel with
 * an entry animation, fills in the localized goal text and the progress text and slider, and plays
 * an exit animation with an XP fly-out on completion. All three derived streams start from the
 * same non-null item stream. Progress values are paired with the latest item so the ratio always
 * uses that item's requirement.
 */
using System;
using System.Linq;
using Big;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;


public class TutorialGoalManager : MonoBehaviour
{
    [Inject] private TutorialRunner m_tutorialRunner;
    [Inject] private Economies m_economies ;
    [Inject] private LocalizationService m_localizationService;
    [Inject] private PlayerXpRunner m_playerXpRunner;
    [Inject] private UIState m_uiState;
    [Inject] private CarnivalRunner m_carnivalRunner;
    [Inject] private GameSettings m_gameSettings;

    [SerializeField] private GameObject Panel;
    [SerializeField] private Text GoalText;
    [SerializeField] private Slider ProgressSlider;
    [SerializeField] private Text ProgressText;
    [SerializeField] private Animator EntryAnimator;

	[Inject]
    protected void Init()
    {
        // Null items are dropped, so the panel keeps its last state until a real item arrives.
        IObservable<PlayerGoalItem> playerGoalItemStream = m_tutorialRunner.TutorialItem.Where(item => item != null);
        IObservable<BigDouble> progressionStream = playerGoalItemStream.SelectMany(item => item.Progress);
        IObservable<PlayerGoalItem> completedStream = playerGoalItemStream.SelectMany(item => item.Completed);

        // A goal text of "None" marks a step with no visible goal. The panel is also hidden while
        // a carnival event runs.
        playerGoalItemStream.Select( item => item.GoalData.GoalText != "None" )
            .CombineLatest( m_carnivalRunner.CarnivalEventOn, ( hasGoal, carnival ) => { return hasGoal && !carnival; } )
            .Subscribe( visible =>
            {
                Panel.SetActive( visible );
                if( visible )
                {
                    // The entry trigger fires on every visible emission of the combined stream,
                    // including carnival toggles that leave the panel visible.
                    EntryAnimator.SetTrigger( "GoalEntry" );
                }
            } ).AddTo( this );

        completedStream.Subscribe( _ => 
        { 
            EntryAnimator.SetTrigger( "GoalExit" ); 
            // Sends an XP collect from this panel's position, flying from one HUD element to
            // another.
            m_playerXpRunner.XpCollects.OnNext( new PlayerXpCollect( transform.position, PlayerXpSource.Custom, FlyType.HudToHud ) ); 
        }).AddTo( this );

        playerGoalItemStream
            .Where( item => item.GoalData.GoalText != "None" )
	        .Select(item => GetLocalizedStringForGoalType(item.GoalData))
	        .SubscribeToText(GoalText)
	        .AddTo(this);

		progressionStream
            .CombineLatest( playerGoalItemStream, ( pgr, item ) => new { Progress = pgr, Data = item.GoalData} )
	        .Select( pair => BigString.ToString( pair.Progress.Floor(2), 2 ) + "/" + BigString.ToString( pair.Data.Requirement.Amount, 2 ) )
	        .SubscribeToText( ProgressText )
	        .AddTo(this);

		progressionStream
			.CombineLatest( playerGoalItemStream, ( pgr, item ) => new { Progress = pgr, Data = item.GoalData} )
	        .Select( pair => pair.Progress.ToFloat() / pair.Data.Requirement.Amount.ToFloat())
	        .Subscribe(val => { ProgressSlider.value = val; } )
	        .AddTo(this);
    }

    /// <summary>
    /// Picks the localization arguments by task type. Profits passes the formatted requirement
    /// amount. Taxbreaks passes the taxbreak duration in hours, so 7200 seconds gives 2. Every
    /// other type passes no argument.
    /// </summary>
    private string GetLocalizedStringForGoalType(PlayerGoalData data)
    {
	    string text = string.Empty;
	    switch (data.Requirement.Type)
	    {
		    case PlayerGoalTaskType.Profits:
			    text = m_localizationService.Text (data.GoalText, BigString.ToString(data.Requirement.Amount, 2));
			    break;
		    case PlayerGoalTaskType.Taxbreaks:
			    text = m_localizationService.Text(data.GoalText, System.TimeSpan.FromSeconds(m_gameSettings.TaxbreakDuration).TotalHours);
			    break;
		    default:
				text = m_localizationService.Text(data.GoalText);
			    break;
	    }

	    return text;
    }
}
