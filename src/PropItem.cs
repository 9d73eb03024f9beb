/*
 * Prop that PropManager keeps off obstacle modules when roadModulesOnly is set.
 */
using UnityEngine;

public class PropItem : WorldItem {	
	public bool roadModulesOnly;
}
