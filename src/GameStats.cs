/*
 * Mirrors the "stars" and "score" PlayerPrefs values, reading both (default 0) on construction or
 * Refresh and writing then flushing both in Save.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class GameStats {
	public int score;
	public int stars;
	
	public GameStats () {
		Refresh();
	}
	
	public void RefreshStars() {
		stars = PlayerPrefs.GetInt("stars", 0);
	}
	
	public void RefreshScore() {
		score = PlayerPrefs.GetInt("score", 0);
	}
	
	public void Refresh() {
		RefreshStars();
		RefreshScore();
	}
	
	public void Save()
	{
		PlayerPrefs.SetInt("stars", stars);
		PlayerPrefs.SetInt("score", score);
		PlayerPrefs.Flush();
	}
}
