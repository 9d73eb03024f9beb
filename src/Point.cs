/*
 * Path node holding links to its neighbours, the item occupying it, whether it is still free, and
 * a layout-name filter.
 */
using UnityEngine;

public class Point : MonoBehaviour {

	public Transform previousTransform;
	public Point previousPoint;

	public Transform leftTransform;
	public Point leftPoint;

	public Transform rightTransform;
	public Point rightPoint;

	public Transform nextTransform;
	public Point nextPoint;

	public Transform currentItem;

	public bool pointActive = true;

	public ItemMask itemMask;
	public string[] itemList;
}
