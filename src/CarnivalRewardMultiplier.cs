/*
 * Multiplier reward marker that shows its amount with an X suffix, so 3 reads "3X".
 */
using UnityEngine;
using UniRx;
using Zenject;

public class CarnivalRewardMultiplier : CarnivalRewardManager
{
    protected override void bindUI()
    {
        this.AmountText.text = booster.Amount + "X";
    }
}
