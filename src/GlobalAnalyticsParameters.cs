/*
 * Fills analytics parameter dictionaries with the player's progress, currencies, session times and
 * Facebook login state, read from injected services at call time. The total of all character
 * levels is kept as a live sum built once after injection, so each call only reads its current
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class GlobalAnalyticsParameters : GameAnalyticsParameters
{
    [Inject] private FacebookService FBService;
    [Inject] private GameService game;
    [Inject] private PlayerData player;
    [Inject] private TutorialRunner tutorialGoals;
    [Inject] private PlayerXpRunner PlayerXp;
    [Inject] private SessionService sessionService;
    [Inject] private PrestigeRunner prestigeRunner;
    [Inject] 
    private AdService Ads;

    private ReadOnlyReactiveProperty<long> totalCharLevels;

    /// <summary>
    /// Runs after injection, so player is already set. It adds up the latest Level of every
    /// character state.
    /// </summary>
    [Inject]
    private void Init()
    {
        totalCharLevels = player.CharacterStates.Select(cs => cs.Level).CombineLatest((a, b) => a + b).ToReadOnlyReactiveProperty();
    }

    /// <summary>
    /// Dictionary.Add throws if a key is already present, so callers must pass dictionaries that
    /// lack these keys.
    /// </summary>
    public void AddFacebookParameters(Dictionary<string, object> p)
    {
        p.Add("fb_level", PlayerXp.PlayerLevel.Value.ToString());
    }

    public void AddFirebaseParameters(Dictionary<string, string> p)
    {
        p.Add("Ads_Lifetime", player.AdsInLifetime.ToString());
        p.Add("Characters", prestigeRunner.UnlockedCharacters.ToString());
        p.Add("Current_Gems", player.Gems.Value.ToString());
        // Big-number currencies are reported by their exponent, and negative exponents are
        // reported as 0.
        p.Add("Current_Love", Mathf.Max((float) player.Love.Value.exponent, 0f).ToString());
        p.Add("Hard_Prestiges", player.LifetimePrestiges.Value.ToString());
        p.Add("Lifetime_Gems", player.LifetimeGems.Value.ToString());
        p.Add("Lifetime_Keys", Mathf.Max((float) player.LifetimePrestigeMoney.Value.exponent, 0f).ToString());
        p.Add("Lifetime_Money", Mathf.Max((float) player.LifetimeMoney.Value.exponent, 0f).ToString());
        p.Add("Max_Plots_Opened", game.MaxPlotsOpened.Value.ToString());
        // Durations are truncated to whole minutes: 90 seconds of ticks is 1.5 minutes and is
        // reported as 1.
        p.Add("Minutes_In_Lifetime", ((int) TimeSpan.FromTicks(sessionService.TicksPlayedInLifetime()).TotalMinutes).ToString());
        p.Add("Minutes_In_Session", ((int) TimeSpan.FromTicks(sessionService.TicksInCurrentSession()).TotalMinutes).ToString());
        p.Add("Logged_FB", FBService.IsLoggedToFacebook.Value.ToString());
        p.Add("Player_Level", PlayerXp.PlayerLevel.Value.ToString());
        p.Add("Purchases", game.Player.PurchasesMade.ToString());
        p.Add("Session_Number", player.SessionNumber.Value.ToString());
        p.Add("Total_Char_Upgrades", totalCharLevels.Value.ToString());
    }
}
