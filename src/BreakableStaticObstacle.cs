/*
 * Runs the base damage handling, then calls Break once health reaches zero or below.
 */
using UnityEngine;

public class BreakableStaticObstacle : BreakableObstacle
{
    public void Break() { }

    public override void TakeDamage(WeaponTrigger wt = null)
	{
        base.TakeDamage(wt);
        
        if (health <= 0)
        {
            Break();
        }
    }
}
