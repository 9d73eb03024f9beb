using TouchScript.Gestures;
using UnityEngine;

namespace TouchScript.Examples.Checkers
{
    /// <summary>
    /// This class rotates the game object by the rotation of its pinned transform gesture.
    /// </summary>
    public class Board : MonoBehaviour
    {
        private PinnedTransformGesture gesture;

        /// <summary>
        /// Needs a PinnedTransformGesture on this object. The handler stays attached only while
        /// this component is enabled.
        /// </summary>
        private void OnEnable() {
            gesture = GetComponent<PinnedTransformGesture>();
            gesture.Transformed += transformedHandler;
        }

        private void OnDisable() {
            gesture.Transformed -= transformedHandler;
        }

        private void transformedHandler(object sender, System.EventArgs e) {
            // Multiplying on the right applies the delta in local space.
            transform.localRotation *= Quaternion.AngleAxis(gesture.DeltaRotation, gesture.RotationAxis);
        }
    }
}
