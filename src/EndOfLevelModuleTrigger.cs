/*
 * On the first entry after being enabled, moves the level builder to its next module and sets the
 * death plane 50 units below the player; for example, a player at y 12 gives -38.
 */
using UnityEngine;

public class EndOfLevelModuleTrigger : MonoBehaviour
{
    public CharacterMotor playerMotor;

	private bool triggered = false;
	private Transform player;
	
	void Start()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
        player = playerMotor.transform;
	}

	void OnTriggerEnter()
	{
        if (Debug.isDebugBuild) Debug.Log("END TRIGGER WAS TRIGGERED");

		if (!triggered)
		{
            Singlet<LevelBuilder>.Instance.MoveToNextModule(.2f);
            Singlet<LevelBuilder>.Instance.deathPlane = player.position.y - 50f;
			triggered = true;
		}
	}
	
	void OnEnable()
	{
		triggered = false;
	}
}	
