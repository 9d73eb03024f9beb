using UnityEngine;

/// <summary>
/// This part holds no fields or methods; the mesh combining is in CombineChildren.MeshCombining.cs.
/// </summary>
public partial class CombineChildren : MonoBehaviour
{
}
