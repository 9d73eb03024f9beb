/*
 * Keeps a flock of bird copies, created once in Awake as children, and flies them in repeated
 * rounds. After a random start delay Init scatters them in a box of size dimensions centred on
 * this transform. Update then moves each bird along local +z at its own speed. When a random
 * lifetime ends the birds stop and Init is scheduled again.
 */
using UnityEngine;

public class FlockOfBirds : MonoBehaviour {
	public Transform birdPrefab;
	public int flockSize;
	public Vector3 dimensions;
	public Vector2 startMinMax;
	public Vector2 speedMinMax;
	public Vector2 lifetimeMinMax;
	public float scale = 1;

	Transform[] flock;
	float[] speed;
	Animator[] animators;
	int animHash;
	Vector3 localScale;
	Vector3 halfDim;
	bool inited;
	float life;
	float lifetime;

	void Awake() {
		Transform myTransform = transform;
		flock = new Transform[flockSize];
		speed = new float[flockSize];
		animators = new Animator[flockSize];
		animHash = Animator.StringToHash("flap");
		for (int i=0; i<flockSize; i++) {
			flock[i] = (Transform)Instantiate(birdPrefab);
			flock[i].SetParent(myTransform, false);
			animators[i] = flock[i].GetComponent<Animator>();
		}
	}
	void OnEnable() {
		Invoke("Init", Random.Range(startMinMax.x, startMinMax.y));
	}

	void Init() {
		localScale = scale * Vector3.one;
		halfDim = dimensions/2f;
		lifetime = Random.Range(lifetimeMinMax.x, lifetimeMinMax.y);
		life = 0;
		for (int i=0; i<flockSize; i++) {
			speed[i] = Random.Range(speedMinMax.x, speedMinMax.y);
			flock[i].localPosition = new Vector3(Random.Range(-halfDim.x, halfDim.x), 
												 Random.Range(-halfDim.y, halfDim.y), 
												 Random.Range(-halfDim.z, halfDim.z));
			flock[i].localRotation = Quaternion.identity;
			flock[i].localScale = localScale;
			// Starting each animator at a random normalized time keeps the birds' flapping out of
			// step.
			animators[i].Play(animHash, 0, Random.Range(0f, 1f));
		}
		inited = true;
	}

	void Update () {
		if (inited) {
			for (int i=0; i<flockSize; i++) {
				flock[i].localPosition += new Vector3(0, 0, speed[i]*Time.deltaTime);
			}
			life += Time.deltaTime;
			if (life >= lifetime) {
				// Clearing inited freezes the birds in place until the next Init repositions them.
				inited = false;
				Invoke("Init", Random.Range(startMinMax.x, startMinMax.y));
			}
		}
	}

	void OnDrawGizmos(){
	}
}
