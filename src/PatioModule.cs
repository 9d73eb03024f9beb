using UnityEngine;

/// <summary>
/// Reveals hideable pieces and, next to another patio, hides the shared partition; otherwise may
/// shift itself randomly.
/// </summary>
public class PatioModule : MonoBehaviour
{
	public LevelModule levelModule;
	
	protected Transform transform;
	
	private void Awake()
	{
		// These wont be null if they are assigned to the prefab
		if (levelModule == null)
		{
			levelModule = GetComponent<LevelModule>();
		}
		
		transform = this.gameObject.transform;
	}
	
	private void OnEnable()
	{
		// Disable certain parts of the module that will be covered by the overlay module
		if (levelModule.hideableObjects.Length > 0)
		{
			foreach (GameObject obj in levelModule.hideableObjects)
			{
				// Pooled modules may come back with pieces hidden by a previous placement, so all
				// are restored first.
				if (!obj.activeSelf) { obj.SetActive(true); }
			}
			
			int activeCount = Singlet<LevelBuilder>.Instance.activeModules.Count;
			if (activeCount > 0)
			{
				// Only the module loaded just before this one is checked, since that is the
				// neighbour sharing a partition.
				if (Singlet<LevelBuilder>.Instance.activeModules[activeCount - 1].name.StartsWith("Patio00"))
				{
					// Shut off the partition which is at index 0
					levelModule.hideableObjects[0].SetActive(false);
					// The previous module loses index 1 and this one index 0, so the two adjoining
					// partitions are never both shown; both arrays need at least two entries.
					Singlet<LevelBuilder>.Instance.activeModules[activeCount - 1].GetComponent<LevelModule>().hideableObjects[1].SetActive(false);
				}
				// If this module has a random chance to move, move it now
				else if (levelModule.allowedOffset != Vector3.zero)
				{
					// Values 0 to 3; a 0 leaves the module in place, so each of the four outcomes
					// has a one in four chance.
					int chance = Random.Range(0, 4);
					Vector3 offset = Vector3.zero;
					
					// Shift it on the y axis
					if (chance == 1)
					{
						// The y shift is not passed through TransformDirection, unlike the z
						// shifts.
						offset = new Vector3(0, levelModule.allowedOffset.y, 0);
					}
					// Shift it on the z axis
					else if (chance == 2)
					{
						offset = transform.TransformDirection(new Vector3(0, 0, levelModule.allowedOffset.z));
					}
					// Shift it on the y and z axis
					else if (chance == 3)
					{
						offset = transform.TransformDirection(new Vector3(0, levelModule.allowedOffset.y, levelModule.allowedOffset.z));
					}
					
					transform.localPosition += offset;
                }
			}
		}
	}
}
