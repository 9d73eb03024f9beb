/*
 * Once the game has started, each enable adds one section number to the skipModules list of every
 * manager whose flag is set. Managers are looked up by tag or by type at that moment.
 */
using UnityEngine;

public class SkipPopulatingModule : MonoBehaviour
{
	public int offset = 0;
	
	public bool skipObstacles	= false;
	public bool skipPickupItems = false;
	public bool skipProps 		= false;
	public bool skipPowerups	= false;
	public bool skipPropLayout	= false;
	public bool skipRareItems	= false;
	
	private void OnEnable () {
		//do not execute this before the game has started
		if(!Singlet<GameState>.Instance.gameStarted)
			return;

		// The number is the count of loaded sections at enable time plus offset; e.g. with 12
		// loaded and offset 1, each flagged manager gets 13.
		int skipModule = Singlet<LevelBuilder>.Instance.modulesLoaded;
	
		if(skipObstacles) {
			GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>().skipModules.Add(skipModule + offset);
		}
		if(skipPickupItems) {
			GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>().skipModules.Add(skipModule + offset);
		}
		if(skipProps) {
			GameObject.FindGameObjectWithTag("PropManager").GetComponent<PropManager>().skipModules.Add(skipModule + offset);
		}
		if(skipPowerups) {
			GameObject.FindGameObjectWithTag("PowerUpManager").GetComponent<PowerUpManager>().skipModules.Add(skipModule + offset);
		}
		if(skipPropLayout) {
			GameObject.FindObjectOfType<PropLayoutManager>().skipModules.Add(skipModule + offset);
		}
		if(skipRareItems) {
			GameObject.FindObjectOfType<RareItemManager>().skipModules.Add(skipModule + offset);
		}
	}
}
