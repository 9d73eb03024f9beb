/*
 * Row view: widget references plus the userID that FBHighScores matches against scores and image
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBScoreItem : MonoBehaviour {
	public	string		userID;
	public	Text		userRank;
	public	Text		userName;
	public	Text		userScore;
	public	RawImage	userImage;
}
