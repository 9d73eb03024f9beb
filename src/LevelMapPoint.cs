using UnityEngine;
using System;

/// <summary>
/// One star on the level map: its sprite, level number (and shadow), objective stars, the line
/// drawn to it from the star before, and the button that starts its level.
/// </summary>
[Serializable]
public class LevelMapPoint {
	public int levelID;
	public Transform point;
	public Transform number;
	public Transform numberShadow;
	public Transform[] objectives;
	public Transform line;
	public UILevelButton button;
	public LevelMapPointStatus status;
}
