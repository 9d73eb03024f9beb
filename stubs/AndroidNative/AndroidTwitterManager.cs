// Stand-in for AndroidTwitterManager (Android Native plug-in's Twitter): init and sign-in of the local player, answered on the next frame.
using System;
using UnityEngine;
using UnityEngine.StandIn;

public class AndroidTwitterManager : SA_Singleton<AndroidTwitterManager>
{
	public event Action<TWResult> OnTwitterInitedAction;
	public event Action<TWResult> OnAuthCompleteAction;
	public event Action<TWResult> OnPostingCompleteAction;

	public bool IsInited
	{
		get { return TwitterBackend.inited; }
	}

	public bool IsAuthed
	{
		get { return TwitterBackend.authed; }
	}

	public void Init()
	{
		bool ok = SocialSettings.online;
		if (ok)
			TwitterBackend.inited = true;
		Debug.Log(ok ? "[social] twitter initialized" : "[social] twitter init failed: offline");
		ServiceQueue.Later(() =>
		{
			if (OnTwitterInitedAction != null)
				OnTwitterInitedAction(new TWResult(ok));
		});
	}

	/// <summary>
	/// In this stub, sign-in succeeds whenever Init succeeded and the settings say online, with no
	/// Twitter login shown; the plug-in's sign-in goes through Twitter's own authorization.
	/// </summary>
	public void AuthenticateUser()
	{
		bool ok = TwitterBackend.inited && SocialSettings.online;
		if (ok)
			TwitterBackend.authed = true;
		Debug.Log(ok ? "[social] twitter sign-in as " + SocialSettings.playerName + " (" + SocialSettings.playerId + ")" : "[social] twitter sign-in failed: " + (SocialSettings.online ? "not initialized" : "offline"));
		ServiceQueue.Later(() =>
		{
			if (OnAuthCompleteAction != null)
				OnAuthCompleteAction(new TWResult(ok));
		});
	}
}

public class TWResult
{
	readonly bool succeeded;

	internal TWResult(bool succeeded)
	{
		this.succeeded = succeeded;
	}

	public bool IsSucceeded
	{
		get { return succeeded; }
	}
}

namespace UnityEngine.StandIn
{
	internal static class TwitterBackend
	{
		internal static bool inited;
		internal static bool authed;

		internal static void Reset()
		{
			inited = false;
			authed = false;
		}
	}
}
