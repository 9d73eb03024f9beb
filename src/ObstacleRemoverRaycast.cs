/*
 * Once enabled, waits delay seconds and then casts one ray per listed lane from an offset origin,
 * removing each obstacle hit through the obstacle manager. The player motor's lane width spaces
 * the rays sideways, and the gizmo draws the same rays in the scene view.
 */
using UnityEngine;

public class ObstacleRemoverRaycast : MonoBehaviour
{
	public float delay = 0.1f;
	public Lane[] lanes;
	public Transform orginTransform;
	public Vector3 offset = new Vector3(0, 0.5f, 0);
	public float distance = 10f;
	public Vector3 direction = -Vector3.forward;
	/// <summary>
	/// The default mask covers layer 11 alone, so only colliders on that layer are hit.
	/// </summary>
	public LayerMask layerMask = 1 << 11;
	
	private CharacterMotor playerMotor;
	private ObstacleManager obstacleManager;
	
	private void Awake()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
		
		// Automatically assign the origin as this transform
		if (orginTransform == null)
		{
			orginTransform = this.transform;
		}
	}
	
	private void OnEnable()
	{
		// Runs once per enable; OnDisable cancels it, so re-enabling restarts the delay.
		this.Invoke("RemoveObstacles", delay);
	}
	
	private void OnDisable()
	{
		this.CancelInvoke();
	}
	
	// Raycast along the given lanes, remove an obstacle if it is within range
	private void RemoveObstacles()
	{
		RaycastHit raycastHit;
		Vector3 origin = this.orginTransform.position + this.orginTransform.TransformDirection(this.offset);
		Vector3 laneDirection = this.playerMotor.laneWidth * this.orginTransform.right;
		Vector3 direction = this.orginTransform.TransformDirection(this.direction);
		
		for (int i = 0; i < this.lanes.Length; i++)
		{
			// The ray is offset by laneWidth times the lane's integer value along the origin's
			// right, so a lane of value 0 casts from the origin itself.
			Ray ray = new Ray(origin + (laneDirection * (int)lanes[i]), direction);
			
			if (Physics.Raycast(ray, out raycastHit, this.distance, this.layerMask))
			{
				// The root is removed because the collider hit may belong to a child of the
				// obstacle.
				this.obstacleManager.Remove(raycastHit.transform.root);
			}
		}
	}
	
	private void OnDrawGizmos()
	{
		Vector3 laneDirection = this.orginTransform.right;
		Vector3 origin = this.orginTransform.position + this.orginTransform.TransformDirection(this.offset);
		Vector3 direction = this.orginTransform.TransformDirection(this.direction);
		
		if (this.playerMotor != null)
		{
			laneDirection *= this.playerMotor.laneWidth;
		}
		else
		{
			// Before Awake caches the motor, as in edit mode, a fixed width of 2.4 spaces the
			// lines.
			laneDirection *= 2.4f;
		}
		
		for (int i = 0; i < this.lanes.Length; i++)
		{
			Vector3 origin2 = origin + (laneDirection * (int)lanes[i]);
			Gizmos.DrawLine(origin2, origin2 + (direction * this.distance));
		}
	}
}
