/*
 * Base class for the carnival reward markers built by CarnivalManager. Init stores the booster and
 * the owning manager and places the marker along the bar. It then binds the claim animation before
 * the subclass binds its own UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using System;

public abstract class CarnivalRewardManager : MonoBehaviour 
{
    [Inject]
    protected CarnivalRunner carnivalRunner;
    [Inject]
    protected GameSettings gameSettings;

    public Text AmountText;

    protected CarnivalBooster booster;
    protected CarnivalManager carnivalManager;
	
    public void Init(CarnivalBooster booster, CarnivalManager carnivalManager)
    {
        this.booster = booster;
        this.carnivalManager = carnivalManager;

        // TriggerPoint pins both x anchors, so 0.5 centres the marker across the parent's width
        // while the y anchors stay as they were.
        var triggerPoint = booster.TriggerPoint;
        var myRectTransform = transform.GetComponent<RectTransform>();
        myRectTransform.anchorMin = new Vector2(triggerPoint, myRectTransform.anchorMin.y);
        myRectTransform.anchorMax = new Vector2(triggerPoint, myRectTransform.anchorMax.y);

        bindClaimedTrigger();
        bindUI();
    }

    protected void bindClaimedTrigger()
    {
        var animator = this.GetComponent<Animator>();
        // Only milestones equal (==) to this marker's booster fire the RewardClaimed animator
        // trigger.
        this.carnivalRunner.MilestoneReached
            .Where(m => m == this.booster)
            .Subscribe(_ => animator.SetTrigger("RewardClaimed"))
            .AddTo(this);
    }

    protected abstract void bindUI();
}
