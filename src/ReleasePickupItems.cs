/*
 * When a Player-tagged collider enters the trigger, asks the pickup item manager to release items
 * at this position plus originOffset turned into local space, finding the manager by tag when
 * unassigned.
 */
using UnityEngine;

public class ReleasePickupItems : MonoBehaviour
{
	public PickupItemManager pickupItemManager;
	public int numberOfItems;
	public Vector3 originOffset = Vector3.zero;
	
	private void Start() {
		if(pickupItemManager == null) {
			pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();
		}
	}
	
	protected void OnTriggerEnter(Collider hit) {
		if(hit.CompareTag("Player")) {
			pickupItemManager.Release(transform.position + transform.TransformDirection(originOffset), numberOfItems, 
			                          new Vector3(3f, 2f, 3f), hit.transform, null);		
		}
	}
}
