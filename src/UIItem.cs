/*
 * Base item component with an item type and two virtual Execute overloads that only log in debug
 * builds.
 */
using UnityEngine;

public class UIItem : MonoBehaviour {

    public UIItemType itemType;
    
    public virtual void Execute(){
		if(Debug.isDebugBuild){
				Debug.Log("Execute is not overridden in UIItem");
		}
	}
  
    public virtual void Execute(UIEvent e){
        if (Debug.isDebugBuild)
        {
            Debug.Log("Execute is not overridden in UIItem");
        }
    }
}
