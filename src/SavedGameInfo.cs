/*
 * Plain field container: a user's identifiers, score, level id and last-modified time, with no
 * logic.
 */
using System;
using UnityEngine;

public class SavedGameInfo
{
    public int userId;
    public string facebookId;
    public string facebookEmail;
    public string gameCenterId;
    public string gameServicesId;
    public int score;
    public int levelId;
    public DateTime lastModified;
}
