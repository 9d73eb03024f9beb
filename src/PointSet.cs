using UnityEngine;
using System.Collections.Generic;

public class PointSet {
	
	//points will contain ALL of our points for the two lanes
	private Transform[] pointTransforms;
	private Point[] points;

	private Transform[] lastLoadedPoints;
	private Transform[] lastUnloadedPoints;

	public PointSet(List<Transform> pts){
		pointTransforms = pts.ToArray();
		// A freshly built set counts every point as just loaded.
		lastLoadedPoints = pointTransforms;
		lastUnloadedPoints = null;

		PopulatePoints();
	}

	public PointSet(Transform[] pts) {
		pointTransforms = pts;
		lastLoadedPoints = pts;

		PopulatePoints();
	}

	/// <summary>
	/// Count reports 0 after Clear, while LastLoadedCount and LastUnloadedCount read arrays that
	/// may be null and then throw.
	/// </summary>
	public int Count {get{ if (pointTransforms==null) return 0;   return pointTransforms.Length;  }}

	public int LastLoadedCount{ get{ return lastLoadedPoints.Length; } }
	public int LastUnloadedCount{ get{ return lastUnloadedPoints.Length; } }

	public void Clear() {
		// Clear keeps the outgoing transforms as the last unloaded set before dropping everything
		// else.
		lastUnloadedPoints = pointTransforms;
		pointTransforms = null;
		lastLoadedPoints = null;
		points = null;
	} //Clear()

	public void ClearLastLoaded() {
		lastLoadedPoints = null;
	}//ClearLastLoaded()

	public void Reset() {
		Clear ();
	}//Reset()

	//accessor for a specific spline point in the pool
	public Transform GetPointTransform(int index) {
		// Negative indexes clamp to the first point; indexes past the end still throw.
		if (index < 0) return pointTransforms[0];
		return pointTransforms[index];
	}//GetPoint()

	//accessor for a specific spline point in the pool
	public Point GetPoint(int index) {
		return points[index];
	}//GetPoint()

	//convenience method for getting the last point in a set
	public Point GetLastPoint() {
		return GetPoint(points.Length-1);
	}

	//returns the nearest point from the current object position
	public Vector3 GetClosestPoint( Transform obj ){
		return GetClosestPoint(obj.position);
	}

	//returns the nearest point from position vector
	public Vector3 GetClosestPoint( Vector3 vector ){
		Vector3 closest = Vector3.zero;
		// Squared distances are compared against this start value, so only points within 1000
		// units can win; with none in range the result is Vector3.zero.
		float dist = 1000000;
		foreach (Transform pt in pointTransforms) {
			float tryDist = Vector3.SqrMagnitude(pt.position - vector);
			if (tryDist < dist){
				dist = tryDist;
				closest = pt.position;
			}
		}
		return closest;
	}//GetClosestPoint()

	//returns true if the incoming index is the last index in our set
	public bool IsPointLast( int index ) {
		// Any index at or beyond the last slot counts as last.
		if (index >= pointTransforms.Length-1)
			return true;
		return false;
	}//IsPointLast()

	//accessor for our points array (used for query)
	public Point[] GetPoints() {
		return points;
	}//GetPoints

	public Transform[] GetPointTransforms() {
		return pointTransforms;
	}//GetPointTransforms

	public Transform[] GetLastLoaded() {
		return lastLoadedPoints;
	}//GetLastLoaded

	public Transform[] GetLastUnloaded() {
		return lastUnloadedPoints;
	}//GetLastUnloaded()

	//populate the points array using the original array
	private void PopulatePoints() {
		points = new Point[pointTransforms.Length];
		for ( int i=0; i<pointTransforms.Length; i++ ) {
			// Slots stay null for transforms without a Point component, so callers must check for
			// null.
			points[i] = pointTransforms[i].GetComponent<Point>();
		}
	}

	public int GetIndexOf( Transform pointTrans ) {
		for ( int i=0; i<pointTransforms.Length; i++ ) {
			if (pointTransforms[i] == pointTrans)
				return i;
		}
		return -1;
	}

	public int GetIndexOf( Point point ) {
		for ( int i=0; i<points.Length; i++ ) {
			if (points[i] == point)
				return i;
		}
		return -1;
	}
}
