/*
 * Moves a transform against a drag delta, scaled per axis by multiplier and clamped to rectangular
 * bounds, and raises Moving after every step. StopMoving lets the transform glide: a coroutine
 * keeps stepping in the last direction while velocity shrinks by the damping fraction each frame.
 * Any new Move cancels the glide.
 */
using UnityEngine;

public class UISwipe : MonoBehaviour
{
	public delegate void SwipeDelegate();
	public event SwipeDelegate Moving;

	public float damping = 0.1f;
	
	public Vector3 direction = Vector3.zero;
	public float velocity = 0;

	public Vector2 multiplier = Vector2.one;
	
	public float minX = 0;
	public float maxX = 0;
	public float minY = 0;
	public float maxY = 0;
	
	private bool stopping = false;

	protected Transform transform = null;

	void Awake()
	{
		transform = gameObject.transform;
	}

	public void Move(Vector3 delta)
	{
		if (stopping)
		{
			StopAllCoroutines();
			stopping = false;
		}

		velocity = delta.magnitude;
		
		if (velocity == 0)
		{
			direction = Vector3.zero;
		}
		else
		{
			direction = delta / velocity;
		}
		
		Move();
	}
	
	public void Move(Vector3 normalizedDirection, float speed)
	{
		if (stopping)
		{
			StopAllCoroutines();
			stopping = false;
		}

		velocity = speed;
		direction = normalizedDirection;
		
		Move();
	}
	
	private void Move()
	{
		// Subtracting moves the transform opposite the delta. For example, delta (10, 0, 0) with
		// multiplier (1, 1) moves it 10 to the left.
		Vector3 position = transform.localPosition - velocity * Vector3.Scale(direction, multiplier);
		
		// Hitting a bound zeroes that axis of direction so gliding stops along it; once both axes
		// are zero, BeginStopping ends early.
		if (position.x < minX)
		{
			position.x = minX;
			direction.x = 0;
		}
		else if (position.x > maxX)
		{
			position.x = maxX;
			direction.x = 0;
		}
		
		if (position.y < minY)
		{
			position.y = minY;
			direction.y = 0;
		}
		else if (position.y > maxY)
		{
			position.y = maxY;
			direction.y = 0;
		}

		transform.localPosition = position;
		
		if (Moving != null)
		{
			Moving();
		}
	}

    public void StopMoving()
	{
		if (stopping)
		{
			StopAllCoroutines();
		}

		// With no direction there is nothing to glide, so it halts at once.
		if (direction == Vector3.zero)
		{
			velocity = 0;
		}
		else
		{
			StartCoroutine(BeginStopping());
		}
	}
	
	private System.Collections.IEnumerator BeginStopping()
	{
		stopping = true;
		
		while (velocity > 0.001f)
		{
			if (direction.x == 0 && direction.y == 0)
			{
				stopping = false;
				 yield break;
			}

			Move();
			// With damping 0.1, velocity keeps 90% each frame, so a speed of 10 falls below 0.001
			// after about 88 frames.
			velocity -= velocity * damping;
			yield return null;
		}
		
		stopping = false;
	}

	public void SetBounds(float minx, float maxx, float miny, float maxy)
	{
		minX = minx;
		maxX = maxx;
		minY = miny;
		maxY = maxy;
	}
}
