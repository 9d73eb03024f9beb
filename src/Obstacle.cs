	/*
	 * Shows a random set of child sub-pieces and one random variation each time a pooled obstacle
	 * is enabled. Init then gives it a lane and point index, a random yaw in steps of
	 * allowedRotationIncrement, and an optional turn toward a neighbouring lane point.
	 * ObstacleManager fills the occupiedPoints list when it places the obstacle and empties it
	 * when it removes it. Deactivate polls until the obstacle's enlarged box leaves the main
	 * camera's view, then hands it back to the manager. DisableSounds stops audio on each
	 * transform listed in obstacleSounds.
	 */
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Eons;
	
	public class Obstacle : WorldItem {
		public Vector3 dimensions = new Vector3(1,1, 1);
		public Transform itemGroup;
		public List<GameObject> variations = new List<GameObject>();
		public int allowedRotationIncrement = 180;
		public List<Transform> itemPoints = new List<Transform>();
		public bool laneSpecificItemPoints;
		public List<GameObject> subPieces = new List<GameObject>();
		public bool subPiecesActive = false;
		public bool allowFlipX;
		public bool faceNeighborPoint;
		public bool isTraveling;
	
		[HideInInspector]
		public int rotationOffset;
		[HideInInspector]
		public bool hasItems;
	
		public BreakableObstacle breakableObstacle;
	
		public Bounds bounds = new Bounds();
	
		[EnumFlagAttribute]
		public ObstacleEscape escapeRoute;
		public ObstacleManager obstacleManager;
		
		private MeshFilter meshFilter;
	
		private List<Point> occupiedPoints = new List<Point>();
	
		public Dictionary<Transform, List<string>> obstacleSounds = new Dictionary<Transform, List<string>>();

		protected override void Awake() {
			base.Awake();
			// Children of itemGroup are collected only when no item points were assigned, so an
			// assigned list takes precedence.
			if(itemGroup != null && itemPoints.Count == 0) {
				foreach(Transform t in itemGroup) {
					itemPoints.Add(t);
				}
			}
			// Found by tag in Awake and used by OnEnable, Init, Deactivate and SetParent, so a
			// scene object tagged ObstacleManager must exist before this component wakes.
			obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
		}
		
		private void OnEnable() {
			if(subPiecesActive) {
				int piecesCount = subPieces.Count;
				if(piecesCount > 0) {
					int firstActiveIndex = 0;
					int numberActive = 0;
					
					// This pass runs maxPerLane times, and each pass sets every sub-piece. The
					// draw covers 0 to twice the piece count, so about half the draws match no
					// piece and turn all of them off. Because numberActive keeps counting across
					// passes, no further piece is switched on once count minus one activations
					// have happened. Example: 3 pieces and a draw of 4 turns all pieces off, while
					// a draw of 1 turns piece 1 on.
					for(int i = 0; i < obstacleManager.maxPerLane; i++) {
						firstActiveIndex = Random.Range(0, piecesCount * 2);
						for(int j = 0; j < piecesCount; j++) {
							if(j == firstActiveIndex && numberActive < piecesCount - 1) {
								subPieces[j].SetActive(true);
								numberActive++;
							} else {
								subPieces[j].SetActive(false);
							}
						}
					}
				}
			} 
			if(variations.Count > 0) {
				// The integer Random.Range excludes its maximum, so exactly one index in 0 to
				// count-1 is chosen and every other variation is set inactive.
				int activeVariation = Random.Range(0, variations.Count);
				for(int i = 0; i != variations.Count; i++) {
					if(i == activeVariation && variations[i] != null) {
						variations[i].SetActive(true);
					} else {
						variations[i].SetActive(false);
					}
				}
			}
		}
		
		public override void Init(Lane ln, int ptIndex) {
			advanceParentModuleCount = 0;
			lane = ln;
			pointIndex = ptIndex;
			if(allowedRotationIncrement != 0) {
				// The number of yaw choices is 360 divided by the increment. With 90 there are 4
				// choices, and a draw of 2 gives 180 degrees. With 180 the obstacle is either left
				// as is or turned around. A draw of 0 leaves the rotation unchanged.
				int rotations = 360 / allowedRotationIncrement;
				int startRotation = Random.Range(0, rotations);
				if(startRotation != 0) {
					rotationOffset = allowedRotationIncrement * startRotation;
					transform.Rotate(new Vector3(0f, rotationOffset, 0f));
				}
			}
			
			// The manager can forbid sub-pieces globally. Clearing the flag on this instance also
			// makes later OnEnable calls skip the sub-piece shuffle.
			if(subPiecesActive && !obstacleManager.allowSubPieces) {
				subPiecesActive = false;
				foreach(GameObject go in subPieces) {
					if(go.activeSelf) {
						go.SetActive(false);
					}
				}
			}
			
			if(faceNeighborPoint) {
				LookAtNeighborPoint();
			}
			
			if(OnInit != null) {
				OnInit();
			}
		}

		private void LookAtNeighborPoint() {
			// A point index of -1 means the obstacle has no lane point to turn around.
			if(pointIndex == -1) { return; }
			Point point = parentModule.GetComponent<LevelModule>().Points(lane).GetPoint(pointIndex);
			Transform pointTransform = parentModule.GetComponent<LevelModule>().Points(lane).GetPointTransform(pointIndex);
			
			Vector3 neighborVec = Vector3.zero;
			
			// The right neighbour is preferred, and the left one is the fallback. With neither,
			// neighborVec stays zero, Vector3.Angle returns 0, and the obstacle is not rotated.
			if(point.rightTransform != null) {
				neighborVec = point.rightTransform.position - pointTransform.position;
			} else if(point.leftTransform != null) {
				neighborVec = point.leftTransform.position - pointTransform.position;
			}

			// Vector3.Angle is unsigned, from 0 to 180. The sign of the cross product's y
			// component supplies the direction, so theta times angleDir is a signed yaw around the
			// point's position.
			float theta = Vector3.Angle(pointTransform.forward, neighborVec);
			float angleDir = Mathf.Sign(Vector3.Cross(pointTransform.forward, neighborVec).y); // +1 for right, -1 for left
			
			transform.RotateAround(pointTransform.position, Vector3.up, theta * angleDir);
		}
		
		public bool IsVisible() {
			// The box is centred half of dimensions away from the pivot, along the obstacle's
			// rotated axes, and is 1.6 times its size. With dimensions (1,1,1) it is 1.6 units on
			// each side, so the obstacle still counts as visible slightly past its edges.
			bounds.center = transform.position + (transform.TransformDirection(dimensions) / 2);
			bounds.size = dimensions * 1.6f;
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
			
			return GeometryUtility.TestPlanesAABB(planes, bounds);
		}

		public void Deactivate() {
			StartCoroutine(DeactivateWhenInvisible());
		}
		IEnumerator DeactivateWhenInvisible() {
			// Visibility is re-tested every half second, and the obstacle is removed only after a
			// test fails.
			while(IsVisible()) {
				yield return Yielders.Get(0.5f);
			}
			
			obstacleManager.Remove(transform);
		}
	
		public void SetParent(Transform parent = null) {
			// The manager keeps loadedItems and itemParents as parallel lists, so the parent
			// stored at the same index is updated. A null parent is accepted.
			int itemIndex = obstacleManager.loadedItems.IndexOf(transform);
			if(itemIndex != -1) {
				obstacleManager.itemParents[itemIndex] = parent;
			}
			parentModule = parent;
		}
	
		public void AddOccupiedPoint(Point point) {
			// The manager marks these points active again and clears their currentItem when it
			// removes this obstacle.
			occupiedPoints.Add(point);
		}
		public void AddOccupiedPoints(Point[] points) {
			occupiedPoints.AddRange(points);
		}
		public void RemoveOccupiedPoints(Point[] points) {
			for(int i = 0; i < points.Length; i++) {
				occupiedPoints.Remove(points[i]);
			}
		}
		public void ClearOccupiedPoints() {
			occupiedPoints.Clear();
		}
		public Point[] GetOccupiedPoints() {
			// A copy is returned, so the caller can keep iterating after ClearOccupiedPoints
			// empties the list.
			return occupiedPoints.ToArray();
		}
	
		public void Remove() {
			obstacleManager.Remove(transform);
		}
		public void DisableSounds() {
			foreach(KeyValuePair<Transform, List<string>> kvp in obstacleSounds) {
				// A null or empty group list stops every sound on that transform. Otherwise only
				// the listed sound groups are stopped.
				if(kvp.Value == null || kvp.Value.Count == 0) {
					DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(kvp.Key);
				} else {
					for(int i = 0; i < kvp.Value.Count; i++) {
						DarkTonic.MasterAudio.MasterAudio.StopSoundGroupOfTransform(kvp.Key, kvp.Value[i]);	
					}
				}
			}
		}
	}
