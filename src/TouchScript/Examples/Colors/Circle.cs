/*
 * Merges two circles when a circle that is being dragged touches another one. Both are destroyed
 * and replaced by one circle at the dragged circle's position, with a combined size and the
 * midpoint color. Kill tears a circle down and returns its color; the trigger handler calls it on
 * both circles.
 */
using TouchScript.Gestures;
using UnityEngine;

namespace TouchScript.Examples.Colors
{
    public class Circle : MonoBehaviour
    {
        #region Private variables

        /// <summary>
        /// Set by Kill, so a circle already used up by a merge ignores trigger events that arrive
        /// before Unity actually destroys it.
        /// </summary>
        private bool isDestroyed;

        #endregion

        #region Public methods

        public Color Kill()
        {
            isDestroyed = true;
            GetComponent<TransformGesture>().Cancel(true, true);
            GetComponent<TransformGesture>().Cancel(true, true);
            var color = GetComponent<Renderer>().sharedMaterial.color;
            Destroy(gameObject);
            return color;
        }

        #endregion

        #region Unity methods

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (isDestroyed) return;
            var gesture = GetComponent<TransformGesture>();
            // Only a circle whose TransformGesture is Began or Changed starts a merge, so when two
            // circles touch, only the dragged one does the work.
            if (gesture.State != Gesture.GestureState.Changed && gesture.State != Gesture.GestureState.Began) return;

            var circle = other.GetComponent<Circle>();
            if (!circle) return;

            var color = circle.Kill();

            // Adds the squared x scales so that the areas add up: radii 3 and 4 give 5. The y
            // scale stays 1.
            var scale = Mathf.Sqrt(circle.transform.localScale.x*circle.transform.localScale.x +
                                   transform.localScale.x*transform.localScale.x);
            // Takes the halfway mix, e.g. red (1,0,0) and blue (0,0,1) give (0.5,0,0.5).
            var newColor = Color.Lerp(GetComponent<Renderer>().sharedMaterial.color, color, 0.5f);

            var newCircle = Instantiate(gameObject);
            newCircle.transform.SetParent(transform.parent);
            newCircle.transform.localPosition = transform.localPosition;
            newCircle.transform.localRotation = transform.localRotation;
            newCircle.transform.localScale = new Vector3(scale, 1, scale);
            newCircle.GetComponent<Renderer>().sharedMaterial.color = newColor;

            Kill();
        }

        #endregion
    }
}
