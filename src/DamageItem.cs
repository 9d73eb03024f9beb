using UnityEngine;

/// <summary>
/// Hazard that stings the player on contact and breaks its obstacle.
/// </summary>
public class DamageItem : WorldItem
{
    public UIStarMeter starMeter;
    public Animation anim;
	public BreakableObstacle breakableObstacle;
	
	private Renderer itemRenderer;
	
	protected override void Awake()
	{
		base.Awake();
		
		itemType = ItemType.Obstacle;

        if (anim == null)
            anim = animation;
		
		if(breakableObstacle == null)
			breakableObstacle = GetComponent<BreakableObstacle>();
	}
	
	//When you collide with an item, only applies to the player
	private void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			// A dead player is neither hit nor counted, but the hazard still breaks.
			if(!Singlet<GameState>.Instance.playerMotor.state.dead)
			{
                Singlet<GameState>.Instance.playerMotor.HitReact();
				++Singlet<GameState>.Instance.playStats.stung;
			}
					
			breakableObstacle.BreakObject();
		}
	}
	
	//When you start generating it
	private void OnEnable()
	{
		collider.enabled = true;
		
		if(starMeter != null)
			starMeter.Reset();

        // start at random frame
        anim["damageStarIdle"].normalizedTime = UnityEngine.Random.Range(0, 1.0f);
	}
}
