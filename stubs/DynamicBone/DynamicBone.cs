// Stand-in for DynamicBone (Will Hong's Dynamic Bone): keeps the force and update rate that the game sets; no bones are simulated.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
	public float m_UpdateRate = 60f;
	public Vector3 m_Force = Vector3.zero;
}
