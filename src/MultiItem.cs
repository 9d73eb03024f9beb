/*
 * Spawns a configured group of items through the pickup manager's instancer when it raises
 * OnPopulate, and hides and removes them again on disable. Each item's local z offset is stretched
 * by current player speed over base speed, so spacing grows with speed.
 */
using UnityEngine;

public class MultiItem : WorldItem {
	[System.Serializable]
	public class AnItem {
		public Transform item;
		public Vector3 position;
	}

	public AnItem[] items;
	public float speedMultiplier = 1f;

	float characterSpeed;
	Transform[] instances;
	GameState gameState;
	PickupItemManager pickupManager;

	protected override void Awake() {
		base.Awake();

		gameState = Singlet<GameState>.Instance;
		characterSpeed = gameState.playerMotor.speed;

		GameObject pickupManagerGO = GameObject.FindGameObjectWithTag("PickupItemManager");
		if (pickupManagerGO != null) {
			pickupManager = pickupManagerGO.GetComponent<PickupItemManager>();
		}
	}

	void OnEnable() {
		// Removing before adding keeps a single subscription if the component is enabled again
		// before Populate has run.
		pickupManager.OnPopulate -= Populate;
		pickupManager.OnPopulate += Populate;
	}

	void Populate () {
		pickupManager.OnPopulate -= Populate;

		characterSpeed = gameState.playerMotor.speed;
		// For example speed 15 over base 10 gives 1.5, so an item configured at local z 4 is
		// placed at local z 6 before conversion to world space.
		speedMultiplier = (characterSpeed / gameState.playerMotor.baseSpeed);

		instances = new Transform[items.Length];

		Quaternion rot = transform.rotation;
		for (int i = 0; i != items.Length; i++) {
			if (items[i].item != null) {
				Vector3 pos = items[i].position;
				pos.z *= speedMultiplier;
				pos = transform.TransformPoint(pos);

				instances[i] = pickupManager.instancer.CreateInstance(items[i].item,
					pos, rot);
				instances[i].gameObject.layer = 10;

				WorldItem item = instances[i].GetComponent<WorldItem>();
				if (item != null) {
					item.parentModule = null;
				}
			}
		}
	}

	void Unparent () {
		for (int i = 0; i != instances.Length; i++) {
			instances[i].SetParent(null, true);
		}
	}

    protected override void OnDisable() {
		base.OnDisable();

		if (pickupManager != null) {
			pickupManager.OnPopulate -= Populate;
		}
		
		// Stays null if Populate never ran; it is cleared below so a second disable does nothing.
		if (instances == null) return;

		for (int i = 0; i != instances.Length; i++) {
			if (instances[i] != null) {
				instances[i].gameObject.SetActive(false);
				pickupManager.Remove(instances[i]);
			}
		}

		instances = null;
	}
}
