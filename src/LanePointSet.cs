using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/** Stores transforms that points to where various props in the levelmodule should be placed */
public class LanePointSet {
	public Transform		module;
	public Lane 		id;
	public string		laneName;
	public string		laneFolder;
	
	public Transform		points;
	public Transform		propPoints;
	public Transform 	matchPoints;
	
	public Dictionary<PathType, PointSet> pointSets = new Dictionary<PathType, PointSet>();
	
	public LanePointSet (Transform theModule, Lane laneID) {
		module 				= theModule;
		id 					= laneID;
		// Lane enum names are lowercased to build those folder paths.
		laneName 			= System.Enum.GetName(typeof(Lane), id).ToLower();
		laneFolder 			= laneName + "Points/";
	
		// Set the folder that is specified in the inspector, or try one dynamically
		if (points == null) {
			points 			= module.Find(string.Concat(laneFolder, laneName, "GenericPoints"));
		}
		
		// A missing folder leaves that path type out of the dictionary, and Points then returns
		// null.
		if(points != null) {
			pointSets.Add(PathType.Generic, new PointSet(GetChildren(points)));
		}

		if (propPoints == null)	{
			propPoints 		= module.Find(string.Concat(laneFolder, laneName, "PropPoints"));
		}
		
		if(propPoints != null) {
			pointSets.Add(PathType.Prop, new PointSet(GetChildren(propPoints)));
		}
	}
	
	/** Access to the pointsets with PathType as a type */
	public PointSet Points(PathType typeOfPath) {
		PointSet pSet = null;
		if(pointSets.TryGetValue(typeOfPath, out pSet)) {
			return pSet; 
		}
		return null;
	}

	private Transform[] GetChildren (Transform parent) {
		int childCount			= parent.childCount;
		Transform[] children	= new Transform[childCount];
		
		for(int i=0; i<childCount; i++) {
			children[i]			= parent.GetChild(i);
		}
		
		return children;
	}
}
