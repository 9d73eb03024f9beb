using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public ObstacleManager obstacle; // return the object manager
	public PickupItemManager item; // return the item manager
	public PowerUpManager power; // return the powerup manager

	/// <summary>
	/// Where the menu is entered from, as stored in PlayerPrefs "toMenuFrom"; MAIN_MENU is the
	/// fresh entry value 0 that the intro also writes.
	/// </summary>
	public enum LevelID { MAIN_MENU = 0 }
	
	/// <summary>
	/// Only empty fields are filled in. Finding by tag expects a tagged object with that component
	/// to exist. The power field is never looked up here.
	/// </summary>
	void Awake () 
    {
		if (obstacle == null) {
			obstacle = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
		}
		if (item == null) {
			item = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();
		}
    }
	
	void Update () {
	
	}
}
