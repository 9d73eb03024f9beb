// Stand-in for Blur (Unity Standard Assets, Image Effects): a camera effect component that the game turns on and off; nothing is drawn.
using UnityEngine;

public class Blur : MonoBehaviour
{
}
