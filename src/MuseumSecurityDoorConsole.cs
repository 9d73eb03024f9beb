/*
 * Breaks the linked doors' console when anything enters this trigger.
 */
using UnityEngine;

public class MuseumSecurityDoorConsole : MonoBehaviour {
	public MuseumSecurityDoors securityDoors;

	void OnTriggerEnter () {
		securityDoors.BreakConsole();
	}
}
