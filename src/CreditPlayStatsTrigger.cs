/*
 * Adds creditAmount to a play-stat field chosen by name when the player or the player's weapon
 * enters, once per enable. Awake looks the field up by reflection on playStats, and the field is
 * read and written as a ushort, so the unchecked cast wraps a sum past 65535.
 */
using UnityEngine;
using System.Reflection;

public class CreditPlayStatsTrigger : MonoBehaviour
{
    public string fieldName;
    public int creditAmount = 1;

    private bool triggered = false;
	private FieldInfo fieldInfo;
	
	void Awake()
	{
        fieldInfo = Singlet<GameState>.Instance.playStats.GetType().GetField(fieldName);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (!triggered)
		{
			if (other.CompareTag("Player") || other.CompareTag("PlayerWeapon"))
			{
                ushort currentValue = (ushort)fieldInfo.GetValue(Singlet<GameState>.Instance.playStats);
                fieldInfo.SetValue(Singlet<GameState>.Instance.playStats, (ushort)(currentValue + creditAmount));
				triggered = true;
			}
		}
	}
	
	void OnEnable()
	{
		triggered = false;
	}
}
