// Stand-in for the VisualPlay Challenges SDK (VisualPlay.Challenges): Configure reports init the next frame; AvailableChallenges
// reports a challenge Available the next frame; ShowChallenge reports it solved (Success) the next frame, after which none is
// available until asked again (CancelNextChallenge makes it report OnCancel). The game calls the SDK as `Instance`.
using UnityEngine;

namespace VisualPlay.Challenges
{
	public enum VPCINIT { Success }
	public enum VPCHALLENGE { Available, NotAvailable, Success }

	public delegate void VPChallengesInit(VPCINIT result);
	public delegate void VPChallengesAvChallanges(VPCHALLENGE result);
	public delegate void VPChallengesSolution(VPCHALLENGE result);
	public delegate void VPChallengesCancel();

	public class VisualPlayOptions
	{
		public string AppId, UserId;
		public VisualPlayOptions(string appId) { AppId = appId; }
		public VisualPlayOptions SetUserId(string userId) { UserId = userId; return this; }
		public VisualPlayOptions SetChallengeFinalizeFeedback(bool feedback) { return this; }
		public VisualPlayOptions SetLanguage(string language) { return this; }
	}

	public static class Instance
	{
		public static event VPChallengesInit OnInit;
		public static event VPChallengesAvChallanges OnAvailableChallenges;
		public static event VPChallengesSolution OnSolution;
		public static event VPChallengesCancel OnCancel;

		/// <summary>Stand-in only: the next shown challenge is cancelled by the player (OnCancel) instead of solved.</summary>
		public static bool CancelNextChallenge;
		static bool available;

		public static void Configure(VisualPlayOptions options)
		{
			Debug.Log("[VPChallenges] Configure app " + options.AppId + " user " + options.UserId);
			UniRx.FrameLoop.AfterFrames(0, () => { if (OnInit != null) OnInit(VPCINIT.Success); });
		}

		public static void AvailableChallenges()
		{
			Debug.Log("[VPChallenges] AvailableChallenges");
			UniRx.FrameLoop.AfterFrames(0, () => { available = true; if (OnAvailableChallenges != null) OnAvailableChallenges(VPCHALLENGE.Available); });
		}

		public static void ShowChallenge()
		{
			Debug.Log("[VPChallenges] ShowChallenge" + (available ? "" : " (none available)"));
			if (!available) { UniRx.FrameLoop.AfterFrames(0, () => { if (OnSolution != null) OnSolution(VPCHALLENGE.NotAvailable); }); return; }
			available = false;
			var cancel = CancelNextChallenge;
			CancelNextChallenge = false;
			UniRx.FrameLoop.AfterFrames(0, () =>
			{
				if (cancel) { if (OnCancel != null) OnCancel(); }
				else if (OnSolution != null) OnSolution(VPCHALLENGE.Success);
				if (OnAvailableChallenges != null) OnAvailableChallenges(VPCHALLENGE.NotAvailable);
			});
		}
	}
}
