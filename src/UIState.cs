/*
 * Holds shared UI state as reactive properties and subjects that other components read and push
 * to. It tracks the open menu and parent menu, sequence display, and event streams for flying
 * resources, failed ads, rewards and building replacement. It also classifies menus as parents and
 * packages a closed-menu record as a string dictionary.
 */
using System;
using System.Collections.Generic;
using Big;
using UnityEngine;
using UniRx;

public class UIState
{
    /// <summary>
    /// Menu.None means no menu is open. Other code waits on changes of this value, for example
    /// leaving the empty-sequence popup.
    /// </summary>
    public ReactiveProperty<Menu>					MenuOpen                = new ReactiveProperty<Menu>(Menu.None);
	public IObservable<bool>						MenuOrParentMenuOpen;
	public IObservable<bool>						NoMenusOpen;
    public Subject<string>                          Notifications           = new Subject<string>();
    public Subject<FlyingResource>                  FlyingCoins             = new Subject<FlyingResource>();
    public Subject<FlyingResource>                  FlyingHearts            = new Subject<FlyingResource>();
    public Subject<FlyingResource>                  FlyingXp                = new Subject<FlyingResource>();
    public Subject<AdWatched>                       FailedAds               = new Subject<AdWatched>();
    /// <summary>
    /// Built from an observable that never emits, so it has no value until one is assigned.
    /// </summary>
    public ReactiveProperty<LotState>				BuildingToBeReplaced     = Observable.Never<LotState>().ToReactiveProperty();
    public Subject<LotState>                        BuildingReplaced        = new Subject<LotState>();
    public ReactiveProperty<bool>                   ShowingSequence         = new ReactiveProperty<bool>(false);
    public Subject<RewardGiven>                     RewardGiven             = new Subject<RewardGiven>();
    public ReactiveProperty<Menu>                   ParentMenuOpen          = new ReactiveProperty<Menu>(Menu.None);
    public Subject<BigDouble>                       SuitcaseOpeningLove     = new Subject<BigDouble>();
    public Subject<CharacterState>                  CharacterDetails        = new Subject<CharacterState>();

	public UIState()
	{
		// Both derived streams are built from the two properties here, in the constructor, because
		// field initializers cannot refer to other instance fields.
		MenuOrParentMenuOpen    = MenuOpen.Select(m => m != Menu.None).Or(ParentMenuOpen.Select(m => m != Menu.None));
		NoMenusOpen				= MenuOrParentMenuOpen.Select(isOpen => !isOpen);
	}

    /// <summary>
    /// Logs the reason, then clears only the child menu. ParentMenuOpen is left as it is.
    /// </summary>
    public void CloseMenus( string ReasonForClosingMenu )
    {
        Debug.Log("CloseMenus::" + ReasonForClosingMenu);
        MenuOpen.Value = Menu.None;
    }

    public void CloseParentMenu( string ReasonForClosingMenu )
    {
        Debug.Log("CloseParentMenu::" + ReasonForClosingMenu);
        ParentMenuOpen.Value = Menu.None;
    }
}

public static class MenuExt
{
	/// <summary>
	/// Returns true for Menu.None, TownUpgrades and BriefcasePopup, so "no menu" also counts as a
	/// parent menu.
	/// </summary>
	public static bool isParentMenu( this Menu menu )
    {
        switch( menu )
        {
            case Menu.None:
            case Menu.TownUpgrades:
            case Menu.BriefcasePopup:
                return true;
        }

        return false;
    }
}

public class MenuClosed
{
    public string Menu;
    public string Reason;

    public MenuClosed( string Menu, string Reason )
    {
        this.Menu = Menu;
        this.Reason = Reason;
    }

    /// <summary>
    /// Uses the keys "Menu" and "ReasonClosed". If an Add throws, an "Error" entry holding the
    /// exception message is added next to any entries already added.
    /// </summary>
    public Dictionary<string, string> asDictionary()
    {
        Dictionary<string, string>  DataToReturn = new Dictionary<string, string>();

        try
        {
            DataToReturn.Add("Menu", Menu);
            DataToReturn.Add("ReasonClosed", Reason);
        }
        catch( Exception e )
        {
            DataToReturn.Add("Error", e.Message );
        }

        return DataToReturn;
    }
}
