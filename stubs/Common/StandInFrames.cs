// Helper of the SDK stand-ins (no library of its own): runs an SDK callback on the frame loop thread at the next frame.
using System;
using UnityEngine;

internal static class StandInFrames
{
	public static void Next(Action action)
	{
		Action once = null;
		once = () => { PlayerLoop.Updated -= once; action(); };
		PlayerLoop.Updated += once;
	}
}
