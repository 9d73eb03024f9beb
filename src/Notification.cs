/*
 * Carries a named message from a sending component, with an optional Hashtable payload that stays
 * null for the two-argument constructor.
 */
using UnityEngine;
using System.Collections;

public class Notification
{
	public Component sender;
	public string name;
	public Hashtable data;

	public Notification( Component aSender, string aName )
	{
		sender = aSender;
		name = aName;
		data = null;
	}
	
	public Notification( Component aSender, string aName, Hashtable aData )
	{
		sender = aSender;
		name = aName;
		data = aData;
	}
}
