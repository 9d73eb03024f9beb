/*
 * Holds lifetime totals as int and float fields, with first and last play dates, as a serializable
 * record with no logic.
 */
using System;
using PreviewLabs;
using UnityEngine;

[System.Serializable]
public class PlayerStats {

	public float totalPlayTime;

	public DateTime firstPlayDate;
	public DateTime lastPlayDate;

	public int score;
	public int stars;
	public int giantStars;
	public int surprises;
	public int collectableItems;
	public int enemies;
	public int collectors;
	public int guards;
	public int flyers;
	public int stomps;
	/// <summary>
	/// Named pitsStomps, and portals below, where PlayStats uses pitStomps and portal, so a lookup
	/// by the same name on both types does not match.
	/// </summary>
	public int pitsStomps;
	public int wallRuns;
	public int obstacleBreaks;
	public int flyerRides;
	public int rocketBoosts;
	public int fails;
	public int failByLaser;
	public int revives;
	public int replays;
	public int highestStreak;
	public int streakCount;
	public float distance;
	public int modulesPlayed;
	public int lastLevelPlayed;
	public int inAirMoves;
	public int portals;
	public float portalTime;
	public int stung;
	public int quickEvades;

	public PlayerStats() {}
}
