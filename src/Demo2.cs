/*
 * Draws a fixed text label at the screen's top-left corner.
 */
using UnityEngine;

public class Demo2 : MonoBehaviour{
	void  OnGUI (){
		GUI.Label (new Rect (5, 5, 200, 22), "Hello scene 2");
	}
}
