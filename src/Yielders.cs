/*
 * Caches Unity yield instructions so coroutines can reuse them instead of allocating one on each
 * wait. The end-of-frame and fixed-update instances are single shared objects, and WaitForSeconds
 * objects are kept per exact duration and are never removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Yielders
{
    static Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(100, new FloatComparer());
    static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();


    public static WaitForEndOfFrame EndOfFrame { get { return _endOfFrame; } }

    public static WaitForFixedUpdate FixedUpdate { get { return _fixedUpdate; } }

    public static WaitForSeconds Get(float seconds)
    {
        WaitForSeconds wfs;

        if (!_timeInterval.TryGetValue(seconds, out wfs))
            _timeInterval.Add(seconds, wfs = new WaitForSeconds(seconds));

        return wfs;
    }


    /// <summary>
    /// Equality is exact, so 0.1f and 0.1000001f become separate cache entries.
    /// </summary>
    private class FloatComparer : IEqualityComparer<float>
    {
        bool IEqualityComparer<float>.Equals(float x, float y)
        {
            return x == y;
        }
        int IEqualityComparer<float>.GetHashCode(float obj)
        {
            return obj.GetHashCode();
        }
    }
}
