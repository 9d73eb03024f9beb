/*
 * Places bridge obstacles across lanes when the level builder reports this module loaded: one
 * random entry of allowedObstacles always goes in the pickup manager's current lane, then each
 * other lane gets one on a coin flip until maxBridges is reached. The handler unsubscribes on its
 * first call whatever module is passed, so placement happens at most once per enable.
 */
using UnityEngine;

public class MultiBridgeModule : MonoBehaviour {
	public LevelModule levelModule;
	public Transform[] allowedObstacles;
	public Transform[] placementPoints;
	public int maxBridges = 2;

	PickupItemManager pickupItemManager;

	// Use this for initialization
	void Awake() {
		if (levelModule == null) {
			levelModule = GetComponent<LevelModule>();
		}

		pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();
	}

	void OnEnable() {
		Singlet<LevelBuilder>.Instance.OnModuleLoaded += OnModuleLoadedHandler;
	}

	void OnDisable() {
		if (Singlet<LevelBuilder>.IsReady())
			Singlet<LevelBuilder>.Instance.OnModuleLoaded -= OnModuleLoadedHandler;
	}
	void OnModuleLoadedHandler (LevelModule module) {
		Singlet<LevelBuilder>.Instance.OnModuleLoaded -= OnModuleLoadedHandler;

		if (module.transform == transform) {
			int count = 0;
			int len = allowedObstacles.Length;

			if (len > 0) {
				Singlet<GameState>.Instance.obstacleManager
					.Add(levelModule, allowedObstacles[Random.Range(0, len)], pickupItemManager.currentLane);
				count++;

				// Index i maps to lane value i - 1, so with three lanes the loop visits -1, 0 and
				// 1.
				int laneCount = System.Enum.GetValues(typeof(Lane)).Length;
				if (count != maxBridges) {
					for (int i = 0; i < laneCount; i++) {
						if ((i - 1) == ((int)pickupItemManager.currentLane)) continue;

						Lane lane = (Lane)(i - 1);
						// Integer Range(0, 2) yields 0 or 1, giving each remaining lane a 50%
						// chance.
						if (Random.Range(0, 2) == 0) {
							Singlet<GameState>.Instance.obstacleManager
								.Add(levelModule, allowedObstacles[Random.Range(0, len)], lane);
							count++;
							if (count == maxBridges) break;
						}
					}
				}

				if (count == 0) {
					Lane lane = (Lane)(Random.Range(0, laneCount) - 1);
					Singlet<GameState>.Instance.obstacleManager
						.Add(levelModule, allowedObstacles[Random.Range(0, len)], lane);
				}
			}
		}
	}
}
