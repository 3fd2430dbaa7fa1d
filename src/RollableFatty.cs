/*
 * Makes a physics-driven trap roll. It casts rays from its centre in eight directions, and each
 * frame spins its art child by the distance travelled. It is kept in GameMaster.frameActivators
 * from Start until it is destroyed.
 */
using UnityEngine;

//Used for a trap that the player can actually roll around.
public class RollableFatty : PhysicsBase
{
    Transform art;
    Vector2 prevPos;

    protected override void Start()
    {
        art = transform.Find("Art");
        GameMaster.frameActivators.Add(transform);
        base.Start();
    }

    protected override void SetRaycasts()
    {
        AddRaycaster(Vector2.zero, Vector2.up, mask);
        AddRaycaster(Vector2.zero, Vector2.down, mask, true);
        AddRaycaster(Vector2.zero, Vector2.left, mask);
        AddRaycaster(Vector2.zero, Vector2.right, mask);
        AddRaycaster(Vector2.zero, new Vector2(1, 1), mask);
        AddRaycaster(Vector2.zero, new Vector2(-1, -1), mask);
        AddRaycaster(Vector2.zero, new Vector2(-1, 1), mask);
        AddRaycaster(Vector2.zero, new Vector2(1, -1), mask);
    }

    protected override void Update()
    {
        base.Update();
        float circ = Mathf.PI * box.x;

        if (velocity.x != 0) //Spiny myney rolling.
        {
            // Converts distance moved into degrees, with box.x as the diameter. For box.x 1 and a
            // move of 0.314 to the right, that is 0.314 / 3.14 * 360 = 36 degrees, negated so it
            // turns clockwise.
            art.localEulerAngles =
                new Vector3(0, 0, art.localEulerAngles.z + (prevPos - (Vector2)transform.position).magnitude / circ * 360 * -Mathf.Sign(velocity.x));
        }
        prevPos = transform.position;
    }

    void OnDestroy() { GameMaster.frameActivators.Remove(transform); }
}
