/*
 * On Awake, adds queueOffset to the render queue of the material at materialIndex, if that index
 * exists.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
	public int materialIndex;
	public int queueOffset = 1;
	
	void Awake()
	{
		if ( renderer.materials.Length > materialIndex )
		{
			renderer.materials[materialIndex].renderQueue += queueOffset;
		}
	}

}
