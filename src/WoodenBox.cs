/*
 * Shows a damage sprite for the remaining health before the Breakable base handles the hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class WoodenBox : Breakable
{
    [SerializeField]
    List<Sprite> states = new List<Sprite>();
    protected override void GetHit(PhysicsBase pb)
    {
        if(health > 1)
        {
            // The index is health-2: health 3 shows states[1] and health 2 shows states[0]; at
            // health 1 or less the sprite is unchanged.
            GetComponent<SpriteRenderer>().sprite = states[health-2];
        }
        base.GetHit(pb);
    }
}
