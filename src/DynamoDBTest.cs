/*
 * On Start, writes two log messages one after the other, in debug builds only.
 */
using UnityEngine;

public class DynamoDBTest : MonoBehaviour
{
	
	// Use this for initialization
	void Start () 
	{
		if (Debug.isDebugBuild)
			Debug.Log("starting upload");
		if (Debug.isDebugBuild)
			Debug.Log("upload done");
	}
}
