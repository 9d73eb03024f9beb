/*
 * Wraps a sphere trigger collider used as a hitbox. Move enables and places it, optionally with a
 * new radius. Disable restores the starting radius and turns it off. Any BreakableObstacle it
 * touches takes damage from this trigger, and one hit particle is emitted.
 */
using UnityEngine;

public class WeaponTrigger : MonoBehaviour
{
	public WeaponType weaponType;

	public int damageAmount = 1;

	public SphereCollider theCollider;

	public Transform collisionFx;

	private float originalRadius;

	private ParticleSystem collisionFxPS;

	private Collider playerCollider;

	private void Start()
	{
		this.playerCollider = Singlet<GameState>.Instance.playerMotor.collider;
		if (this.theCollider == null)
		{
			this.theCollider = base.GetComponent<SphereCollider>();
		}
		// The radius captured here is what ResetRadius and Disable restore after Move changes it.
		this.originalRadius = this.theCollider.radius;
		if (this.collisionFx != null)
		{
			this.collisionFxPS = this.collisionFx.particleSystem;
		}
	}

	public bool isEnabled
	{
		get
		{
			return this.theCollider.enabled;
		}
	}

	public void Move(Vector3 pos = default(Vector3))
	{
		this.Enable();
		base.transform.localPosition = pos;
	}

	public void Move(Vector3 pos, float radius)
	{
		this.Move(pos);
		this.SetRadius(radius);
	}

	public void SetRadius(float radius)
	{
		this.theCollider.radius = radius;
	}

	public void ResetRadius()
	{
		this.theCollider.radius = this.originalRadius;
	}

	public void Enable()
	{
		this.theCollider.enabled = true;
		// The ignore pair is set again on every enable so the hitbox does not collide with the
		// player's own collider.
		Physics.IgnoreCollision(this.theCollider, this.playerCollider);
	}

	public void Disable()
	{
		this.ResetRadius();
		this.theCollider.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Weapon Collider is colliding with: " + other.name);
		}
		BreakableObstacle component = other.GetComponent<BreakableObstacle>();
		// Colliders without a BreakableObstacle are ignored after the debug log.
		if (component == null)
		{
			return;
		}
		component.TakeDamage(this);
		if (this.collisionFxPS != null)
		{
			// The effect is placed one unit above its parent before a single particle is emitted.
			this.collisionFx.localPosition = new Vector3(0f, 1f, 0f);
			this.collisionFxPS.Emit(1);
		}
	}
}
