// Stand-in for the native message popup plugin (MNPopup): Show prints the dialog and keeps it in MNPopup.Shown (stand-in only);
// a test presses a button with Press(title). Nothing dismisses it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNPopup
{
	public delegate void MNPopupAction();

	public static readonly List<MNPopup> Shown = new List<MNPopup>();

	public readonly string title, message;
	readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();

	public MNPopup(string title, string message) { this.title = title; this.message = message; }

	public void AddAction(string buttonTitle, Action action) { actions.Add(new KeyValuePair<string, Action>(buttonTitle, action)); }
	public void AddDismissListener(MNPopupAction action) { }

	public void Show()
	{
		Debug.Log("[MNPopup] \"" + title + "\": " + message + " [" + string.Join("|", actions.ConvertAll(a => a.Key)) + "]");
		Shown.Add(this);
	}

	/// <summary>Stand-in only: the player presses the button with this title.</summary>
	public void Press(string buttonTitle)
	{
		Shown.Remove(this);
		actions.Find(a => a.Key == buttonTitle).Value();
	}
}
