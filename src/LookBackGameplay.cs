/*
 * Serializable settings and state flags for one look-back section spanning a module range; isReady
 * is true only while none of preparing, started or complete is set.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;	//ShadowCastingMode

[Serializable]
public class LookBackGameplay {
	public int startModuleNumber;
	public int endModuleNumber;

	public bool disableObstacles = true;
	public bool disablePickups = true;

	[HideInInspector]
	public int prepModuleNumber;
	[HideInInspector]
	public int modulesInTheBack;
	[HideInInspector]
	public int modulesOnScreenAtPrep;
	[HideInInspector]
	public bool isPreping;
	[HideInInspector]
	public bool isStarted;
	[HideInInspector]
	public bool isComplete;

	public bool isReady {
		get { return (!isPreping && !isStarted && !isComplete); }	//makes for a cleaner check on lookbackController updates
	}
}
