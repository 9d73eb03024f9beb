/*
 * Serializable record of a stat name, comparison operand and target value, plus completion and
 * reflected-member state.
 */
using UnityEngine;
using System.Reflection;

[System.Serializable]
public class ObjectiveMeterStat
{
	public string statName = string.Empty;
	public string operand = "EQ";
	public int theVal = 0;
	
	[HideInInspector] public bool isProperty = false;
	
	public bool isComplete = false;
	
	[HideInInspector] public MemberInfo memberInfo;

}
