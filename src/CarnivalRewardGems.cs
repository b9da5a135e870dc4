/*
 * Gem reward marker: it shows the booster amount and, when its milestone is reached, sends a gem
 * slerp from the marker's position through the manager's GemsToCollected.
 */
using UnityEngine;
using UniRx;

public class CarnivalRewardGems : CarnivalRewardManager
{
    protected override void bindUI()
    {
        this.AmountText.text = booster.Amount.ToString();

        bindClaimedSlerp();
    }

    protected void bindClaimedSlerp()
    {
        this.carnivalRunner.MilestoneReached
            .Where(m => m == this.booster)
            .Subscribe(_ =>
            {
                carnivalManager.GemsToCollected.SlerpFromHud(transform.position);
            })
            .AddTo(this);
    }
}
