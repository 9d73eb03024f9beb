/*
 * Serializable per-level values for ceiling height, leap height and the flyer jump multiplier.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLevelSpecifics{
    public float maxCeilingHeight = 20;
    public float leapHeight = 10;
    public float flyerJumpHeightMultiplier = 2;
}
