using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Utils
{
    /// <exclude />
    sealed class TimedSequence<T>
    {

        #region Private variables

        /// <summary>
        /// Parallel lists: index n in both describes one entry. The searches assume timestamps
        /// never decrease in insertion order.
        /// </summary>
        private List<T> points = new List<T>();
        private List<float> timestamps = new List<float>();

        #endregion

        #region Public methods

        /// <summary>
        /// Adds an points to the end of the sequence.
        /// </summary>
        /// <param name="element">Pushed element.</param>
        public void Add(T element)
        {
            // Uses Time.time, which is scaled game time.
            Add(element, Time.time);
        }

        /// <summary>
        /// Adds an points to the end of the sequence.
        /// </summary>
        /// <param name="element">Pushed element.</param>
        public void Add(T element, float time)
        {
            points.Add(element);
            timestamps.Add(time);
        }

        /// <summary>
        /// Removes all points from the sequence.
        /// </summary>
        public void Clear()
        {
            points.Clear();
            timestamps.Clear();
        }

        /// <summary>
        /// Finds points later than the given time.
        /// </summary>
        /// <param name="time">Time.</param>
        public IList<T> FindElementsLaterThan(float time)
        {
            // Scans from the newest entry and stops at the first timestamp not later than time, so
            // an out-of-order entry before that point is missed. For timestamps 1, 2, 3 and time
            // 2, only the entry at 3 is returned.
            var result = new List<T>();
            int n = points.Count - 1;
            for (; n >= 0; n--)
            {
                if (timestamps[n] > time) result.Add(points[n]);
                else break;
            }
            // Restores oldest-first order.
            result.Reverse();
            return result;
        }

        /// <summary>
        /// Finds points later than the given time.
        /// </summary>
        /// <param name="time">Time.</param>
        public IList<T> FindElementsLaterThan(float time, out float lastTime)
        {
            var result = new List<T>();
            int n = points.Count - 1;
            for (; n >= 0; n--)
            {
                if (timestamps[n] > time) result.Add(points[n]);
                else break;
            }
            result.Reverse();

            // lastTime is the timestamp of the oldest returned entry, or time itself when nothing
            // matched. For timestamps 1, 2, 3 and time 1.5, lastTime is 2.
            if (n < points.Count - 1) lastTime = timestamps[n + 1];
            else lastTime = time;

            return result;
        }

        /// <summary>
        /// Finds points later than the given time.
        /// </summary>
        /// <param name="time">Time.</param>
        public IList<T> FindElementsLaterThan(float time, System.Predicate<T> predicate)
        {
            List<T> result = new List<T>();
            for (int n = points.Count - 1; n >= 0; n--)
            {
                if (timestamps[n] > time)
                {
                    // The predicate only filters. The scan still ends at the first timestamp not
                    // later than time.
                    if (predicate(points[n])) result.Add(points[n]);
                }
                else
                {
                    break;
                }
            }
            result.Reverse();
            return result;
        }

        #endregion
    }
}
