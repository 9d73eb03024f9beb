/*
 * Sized prop for layout slots; on each enable, it shifts by offset and adds rotationOffset to its
 * local rotation.
 */
using UnityEngine;

public class PropLayoutItem : WorldItem {
	public PropLayoutManager.PropLayoutItemSize size;
	public Vector3 rotationOffset;

    void OnEnable() {
        transform.localPosition += offset;
        if (rotationOffset != Vector3.zero) {
            transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + rotationOffset);
        }
	}
}
