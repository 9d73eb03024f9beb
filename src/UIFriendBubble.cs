/*
 * Toggles a row of bubbles between stacked and fanned out on each tap, easing them into place and
 * resizing the button collider to match. Once a level starts, the collider is disabled.
 */
using System.Collections;

using UnityEngine;

public class UIFriendBubble : UITapButton {

	#region public vars
	public BoxCollider buttonCollider;
	public Transform[] bubbles;
	public float moveDistance = 0.2f;
	public float transitionDuration = 0.25f;
	public bool expanded = false;
	#endregion

	#region private vars
	private Vector3[] startPos;
	private Vector3[] endPos;
	private bool moving = false;
	private Vector3 colliderSize;
	#endregion

	#region methods

	protected override void Awake()
	{
		base.Awake();

		NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
	}
	
	protected override void OnTap()
	{
		if (bubbles == null || bubbles.Length == 0) return;


		if (Debug.isDebugBuild)
			Debug.Log("TAPPING ON BUTTON");

		StartCoroutine(Move());
	}

	#endregion

	void StartLevel()
	{
		buttonCollider.enabled = false;
	}

	private IEnumerator Move()
	{
		int count = bubbles.Length;
		if (moving) {
			// A tap during a move starts from the previous move's targets.
			startPos = endPos;
		} else {
			if (startPos == null || startPos.Length != count) {
				startPos = new Vector3[count];
			}
			if (endPos == null || endPos.Length != count) {
				endPos = new Vector3[count];
			}
			for (int i = 0; i < count; i++) {
				startPos[i] = bubbles[i].localPosition;
			}
			if (!expanded) {
				// Saves the collapsed collider size only before expanding, so that collapsing can
				// restore it.
				colliderSize = buttonCollider.size;
			}
		}

		// Bubble i moves by (i - midpoint) × moveDistance; with 3 bubbles and 0.2, the shifts are
		// -0.2, 0 and 0.2, and collapsing applies them in reverse.
		float midpoint = (count - 1f) / 2f;
		for (int i = 0; i < count; i++) {
			if (expanded) {
				endPos[i] = new Vector3(startPos[i].x - (i - midpoint) * moveDistance, startPos[i].y, startPos[i].z);
			} else {
				endPos[i] = new Vector3(startPos[i].x + (i - midpoint) * moveDistance, startPos[i].y, startPos[i].z);
			}
		}
		expanded = !expanded;

		float t = 0f;
		moving = true;
		while (t < 1f) {
			t += Time.deltaTime / transitionDuration;

			if (t > 1f) {
				t = 1f;
			}

			for (int i = 0; i < count; i++) {
				// -t(t-2) is an ease-out curve: at t = 0.5 the bubbles are 75% of the way to their
				// targets.
				bubbles[i].localPosition = Vector3.Lerp(startPos[i], endPos[i], -t * (t - 2f));
			}
			yield return null;
		}
		if (expanded) {
			// Widens the collider to span from the first bubble to the last plus one moveDistance,
			// keeping the saved height and depth.
			buttonCollider.size = new Vector3(Mathf.Abs(endPos[count - 1].x - endPos[0].x) + moveDistance, colliderSize.y, colliderSize.z);
		} else {
			buttonCollider.size = colliderSize;
		}
		moving = false;
	}
}
