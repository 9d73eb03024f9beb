using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public ObstacleManager obstacle; // return the object manager
	public PickupItemManager item; // return the item manager
	public PowerUpManager power; // return the powerup manager
	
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
