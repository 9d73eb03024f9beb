/*
 * Serializable container of player totals held in ObscuredTypes wrappers; it has no methods and
 * only holds values.
 */
using UnityEngine;
using System;
using PreviewLabs;

using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class PlayerStatsSecure
{
    /// <summary>
    /// This class sets neither date, so both keep default(DateTime) until some other code assigns
    /// them.
    /// </summary>
    public DateTime firstPlayDate,lastPlayDate;

    public ObscuredInt score = 0;
    public ObscuredInt stars = 0;

    public ObscuredInt giantStars = 0;
    public ObscuredInt surprises = 0;
    public ObscuredInt collectableItems = 0;

    public ObscuredInt collectors = 0;
    public ObscuredInt guards = 0;
    public ObscuredInt flyers = 0;
    public ObscuredInt enemies;

    public ObscuredInt stomps = 0;
    public ObscuredInt pitsStomps = 0;
    public ObscuredInt wallRuns = 0;

    public ObscuredInt obstacleBreaks = 0;
    public ObscuredInt flyerRides = 0;
    public ObscuredInt rocketBoosts = 0;

    public ObscuredInt fails = 0;
    public ObscuredInt revives = 0;
    public ObscuredInt replays = 0;
    public ObscuredInt failByLaser;

    /// <summary>
    /// highestStreak is the only ObscuredUShort here, so it cannot hold values above 65535, unlike
    /// the int counters.
    /// </summary>
    public ObscuredUShort highestStreak = 0;
    public ObscuredInt streakCount = 0;

    public ObscuredFloat distance = 0;
    public ObscuredFloat totalPlayTime = 0;

    public ObscuredInt modulesPlayed = 0;
    public ObscuredInt lastLevelPlayed = 0;

    public ObscuredInt inAirMoves = 0;

    public ObscuredInt portals = 0;
    public ObscuredFloat portalTime = 0;

    public ObscuredInt stung = 0;
    public ObscuredInt quickEvades = 0;

}
