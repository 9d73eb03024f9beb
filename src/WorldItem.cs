/*
 * Holds per-item placement data that WorldItemManager reads and writes. This covers the offset
 * added after placement, the owning module, and the lane and point. It also holds a counter that
 * limits how many times the item may be moved to a newer module. Every Init overload resets that
 * counter before running the OnInit callback.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

public class WorldItem : MonoBehaviour {
	public ItemType itemType;
	public Vector3 offset;
	public Transform parentModule;
	public int advanceParentModule;
	public GameObject go;
	public Transform transform;
	[EnumFlag]public LevelSet belongsTo;
	[HideInInspector]public Lane lane;
	[HideInInspector]public int pointIndex = -1;
	public Action OnInit;

	protected int advanceParentModuleCount = 0;

	protected virtual void Awake() {
		if (go == null) {
			go = gameObject;
		}
		
		if (transform == null) {
			transform = go.transform;
		}
	}
	
	protected virtual void OnDisable() {
		ResetParentAdvanceCount();
	}
	
	public virtual void Init(Lane theLane, int thePointIndex) {
		ResetParentAdvanceCount();
		lane = theLane;
		pointIndex = thePointIndex;
		
		if (OnInit != null) { OnInit(); }
	}
	
	public virtual void Init() {
		ResetParentAdvanceCount();
		
		if (OnInit != null) { OnInit(); }
	}
	
	public virtual void Init(Vector3 position) {
		ResetParentAdvanceCount();
		
		if (OnInit != null) { OnInit(); }
	}

	public void ResetParentAdvanceCount() {
		advanceParentModuleCount = 0;
	}

	public void AdvanceParent() {
		advanceParentModuleCount++;
	}

	/// <summary>
	/// True while fewer moves than advanceParentModule have been made; with 2, it is false after
	/// the second AdvanceParent call.
	/// </summary>
	public bool CanAdvanceParent() {
		if (advanceParentModule > advanceParentModuleCount) {
			return true;
		}
		return false;
	}
}
