using UnityEngine;
using System.Collections.Generic;

/** Store a set of level modules, divided into a road module list and a obstacle module list. */
[System.Serializable]
public class LevelModuleSet {
	public int modulesOnScreen			= 8;
	public float ceilingHeight = 20;
	public List<Transform> roadModules	= new List<Transform>();
	public List<Transform> obstacleModules = new List<Transform>();
}
