/*
 * Serializable settings for an occasionally spawned item: its odds, spacing, appearance cap and
 * lane preference. HideInInspector keeps the last two fields out of the Inspector, but they remain
 * public.
 */
using UnityEngine;

[System.Serializable]
public class RareItem {	
	public Transform item;
	public int oddsOfAppearing = 10;
	public int minimumDistanceAppart = 300;
	public int maximumAppearances = 1;
	public Lane preferedLane;
	public bool spawnOnPreferedLaneOnly;

	[HideInInspector]
	public float lastLoadedDistance;
	[HideInInspector]
	public float appearances;
}
