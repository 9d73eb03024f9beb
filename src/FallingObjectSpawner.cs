/*
 * Spawns pooled prefab instances around randomly chosen spawn points at a fixed rate, picks each
 * prefab by integer weight, and launches it either as a free rigidbody or with LeanTween move and
 * rotate tweens. Start builds the pools and a weight lookup table that FixedUpdate samples.
 * FixedUpdate also ages every active item and passes expired ones to the Instancer. Tweened items
 * can, when their move completes, be handed to a MoveToCharacter component aimed at finalTarget.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallingObjectSpawner : MonoBehaviour {
		public Transform[] spawnPoints;
		public float duration = -1;
		public float emitRate = 10;
		public float delay = 0;
		public float emitRadius = 7.2f;
	
	public WeightedItem[] prefabs;
	/// <summary>
	/// activeItems and activeTime are parallel lists: entry i of activeTime is the age in seconds
	/// of item i, so the two are added to and removed from together.
	/// </summary>
	List<Transform> activeItems = new List<Transform>();
	List<float> activeTime = new List<float>();
	List<int> deactivate = new List<int>();
	
	public float tweenTime = 1;
	public float lifetime = 1;

	public bool usePhysics = false;
	public Vector3 direction = Vector3.zero;
	public float moveMin = 40;
	public float moveMax = 55;
	public Vector3 rotationDirection = Vector3.zero;
	public float rotateMin = -30;
	public float rotateMax = 30;
	public bool moveToFinalTarget = false;
	public Transform finalTarget;
	
	Instancer instancer;
	float emitTime = 0;
	float deltaTime = 0;
	int emitCount = 0;
	Vector3 velocity = Vector3.zero;
	float elapsedTime = 0;
	float endTime = 0;
	int totalPrefabWeight = 0;
	int[] prefabIndexes;

	void Start() {
		instancer = new Instancer(null);
		for (int i=0; i<prefabs.Length; i++) {
			totalPrefabWeight += prefabs[i].weight;
		}
		int index = 0;
		// Each prefab index appears weight times, so a uniform pick over this array is a weighted
		// pick; weights 3 and 1 give [0,0,0,1], and prefab 1 is chosen about a quarter of the
		// time.
		prefabIndexes = new int[totalPrefabWeight];
		for (int i=0; i<prefabs.Length; i++) {
			// Pool size is this prefab's truncated share of the items alive at once: emitRate 10,
			// lifetime 1 and weights 3 and 1 give pools of 7 and 2.
			instancer.CreateObjectPool(prefabs[i].item, (int)((emitRate * lifetime * prefabs[i].weight)/totalPrefabWeight), true);
			for (int j=0; j<prefabs[i].weight; j++) {
				prefabIndexes[index] = i;
				index++;
			}
		}
		if (!finalTarget && GameState.IsReady()) {
			finalTarget = GameState.Instance.playerMotor.transform;
		}
		endTime = duration + delay;
		LeanTween.init();
	}

	void FixedUpdate() {
		elapsedTime += Time.deltaTime;
		// A negative duration never ends emission; otherwise emitting runs from delay until
		// duration + delay seconds of elapsed time.
		if (emitRate <= 0 || elapsedTime < delay || duration >= 0 && endTime < elapsedTime) {
			return;
		}
		deltaTime = Time.deltaTime;
		emitTime += deltaTime;
		// emitTime counts up to one emit interval (1/emitRate, 0.1 s at rate 10); once it is
		// reached, one item is spawned and emitTime resets to zero.
		emitCount = Mathf.FloorToInt(emitTime/(1/emitRate));
		if (emitCount > 0) {
			Transform spawnPoint;
			if (spawnPoints.Length > 0) {
				spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
			} else {
				spawnPoint = transform;
			}

			int index = Random.Range(0, totalPrefabWeight);
			Transform item = instancer.CreateInstance(prefabs[prefabIndexes[index]].item, spawnPoint.position+Random.insideUnitSphere*emitRadius, Random.rotation);
			GameObject obj = item.gameObject;
			activeItems.Add(item);
			activeTime.Add(0);

			// In the physics branch velocity is a speed in spawnPoint's local space; in the tween
			// branch it is a local position offset reached over tweenTime.
			velocity = direction*Random.Range(moveMin, moveMax);
			Vector3 rVelocity = rotationDirection*Random.Range(rotateMin, rotateMax);
			if (usePhysics) {
				Animation anim = item.GetComponentInChildren<Animation>();
				if (anim != null) {
					anim.enabled = false;
				}
				Rigidbody body = item.GetComponentInChildren<Rigidbody>();
				if (body != null) {
					body.isKinematic = false;
					body.useGravity = false;
					body.velocity = spawnPoint.TransformDirection(velocity);
					body.angularVelocity = rVelocity;
				}
			} else {
				 LTDescr descr = LeanTween.moveLocal(obj, item.localPosition+velocity, tweenTime);
				if (moveToFinalTarget) {
					descr.setOnComplete(MoveObjectToPlayer, item);
				}
				LeanTween.rotateLocal(obj, rVelocity, tweenTime);
			}
			emitTime = 0;
		}

		deactivate.Clear();
		for (int i=0; i<activeTime.Count; i++) {
			if (activeTime[i] >= lifetime) {
				deactivate.Add(i);
			} else {
				activeTime[i] += deltaTime;
			}
		}
		// Expired rigidbodies have their velocities zeroed and are made kinematic before going to
		// the Instancer, so no motion carries over to the next use.
		foreach (int i in deactivate) {
			Rigidbody rBody = activeItems[i].GetComponentInChildren<Rigidbody>();
			if (rBody != null && rBody.isKinematic == false) {
				rBody.velocity = Vector3.zero;
				rBody.angularVelocity = Vector3.zero;
				rBody.isKinematic = true;
				rBody.transform.position = Vector3.zero;
			}
			instancer.Add(activeItems[i]);
			activeItems.RemoveAt(i);
			activeTime.RemoveAt(i);
		}
	}
	
	/// <summary>
	/// Uses the velocity field, which holds the value from the most recent emission, scaled to a
	/// per-physics-step displacement.
	/// </summary>
	void MoveObjectToPlayer(object obj) {
		if (finalTarget) {
			MoveToCharacter moveComp = ((Transform)obj).GetComponent<MoveToCharacter>();
			if (moveComp != null) {
				moveComp.character = finalTarget;
				moveComp.startVelocity = velocity*Time.fixedDeltaTime;
				moveComp.enabled = true;
			}
		}
	}

	//clean up
	void OnDestroy() {
		for (int i=0; i<activeItems.Count; i++) {
			if (activeItems[i] != null) {
				Destroy(activeItems[i].gameObject);
			}
		}
		if (instancer != null) {
			for (int i=0; i<instancer.items.Count; i++) {
				if (instancer.items[i] != null) {
					Destroy(instancer.items[i].gameObject);
				}
			}
		}
	}

	void OnDrawGizmos() {
		Gizmos.DrawWireSphere(this.transform.position, emitRadius);
	}
}
