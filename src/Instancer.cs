/*
 * Pools Transforms: CreateObjectPool and Add put inactive instances into items, and CreateInstance
 * takes matching ones back out, instantiating only when the pool runs short. Handed-out objects
 * leave the list, so Clear, Remove and Count touch only pooled ones, and Add deactivates an object
 * and returns it to the pool. counter counts instantiations since the last Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Instancer {
	public int counter;
	public Transform parent;
	public List<Transform> items = new List<Transform>();
	
	public Instancer(Transform parentTransform = null) {
		this.parent = parentTransform;
	}
	
	public Transform CreateInstance(Transform obj) {
		return CreateInstance(obj, Vector3.zero, Quaternion.identity);
	}
	
	public Transform CreateInstance(Transform obj, Vector3 pos, Quaternion rot) {
		return CreateInstance(obj, pos, rot, 1)[0];
	}
	
	public Transform[] CreateInstance(Transform obj, Vector3 pos, Quaternion rot, int count) {
		bool createNew = true;
		// Reuse matches only this name, which Instantiate gives to copies of obj.
		string objName = obj.name+"(Clone)";
		Transform[] newObjs = new Transform[count];
		int foundCount = 0;
		
		for(int j=0; j<count; j++) {
			createNew = true;
			for(int i=0; i<this.items.Count; i++) {
				if(this.items[i].name == objName) {
					Transform t = items[i];
					t.position = pos;
					t.rotation = rot;
					t.gameObject.SetActive(true);
					createNew = false;
					this.items.RemoveAt(i); //remove from reuse pool
					newObjs[j] = t;

					foundCount++;
					break;
				}
			}
			// The search stops at the first miss, and the slots from foundCount onward are then
			// filled with new instances below.
			if(createNew) {
				break;
			}
		}
		if(createNew) {
			for (int i = foundCount; i < count; i++) {
				Transform newItem = (Transform)GameObject.Instantiate(obj, pos, rot);
				GameObject goItem = newItem.gameObject;
				if (this.parent != null) {
					newItem.SetParent(this.parent, true);	
				}
				
				if (!goItem.activeSelf) {
					goItem.SetActive(true);		
				}
				newObjs[i] = newItem;
				this.counter++;	
			}		
		}
		return newObjs;
	} 
	
	public Transform[] CreateObjectPool(Transform obj, int count = 1, bool deactive = true) {
		Transform[] newObjs = new Transform[count];
		for (int i = 0; i < count; i++) {
			// Pooled copies spawn at (0, 0, 5) with no rotation; CreateInstance moves them when
			// taken.
			newObjs[i] = (Transform)GameObject.Instantiate(obj, new Vector3(0, 0, 5), Quaternion.identity);
			this.items.Add(newObjs[i]);
			this.counter++;	
		}		

		if (this.parent != null) {
			for (int i = 0; i < count; i ++) {
				newObjs[i].SetParent(this.parent, true);
			}	
		}

		if (deactive) {
			for (int i = 0; i < count; i ++) {
					newObjs[i].gameObject.SetActive(false);
			}	
		}
		
		return newObjs;
	}
		
	public void Add(Transform obj) {
		obj.gameObject.SetActive(false);
		this.items.Add(obj);
	}
	
	public void Clear() {
		foreach (Transform item in this.items) {
			if (item != null) {
				GameObject.Destroy(item.gameObject);
			}
		}
		this.items.Clear();
		counter = 0;
	}
	
	public List<Transform> GetAllItems() {
		return this.items;
	}
	
	public int Count() {
		return this.items.Count;
	}
	
	public void RemoveFirst() {
		this.Remove(0);
	}
	
	public void RemoveLast() {
		this.Remove(this.items.Count-1);	
	}
		
	/// <summary>
	/// Destroys the pooled object at index; an index outside the list throws, as do RemoveFirst and
	/// RemoveLast on an empty pool.
	/// </summary>
	public void Remove(int index) {
		Transform obj = this.items[index];
		this.items.RemoveAt(index);
		if (obj != null) {
			GameObject.Destroy(obj.gameObject);
		}
	}
	
	public void Remove(Transform obj) {
		if (this.items.Contains(obj)) {
			this.items.Remove(obj);
			if (obj != null) {
				GameObject.Destroy(obj.gameObject);
			}
		}
	}
}
