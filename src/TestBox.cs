/*
 * A test PhysicsBase driven by input axes. Each Update sets horizontal pendingVelocity, handles an
 * edge-triggered jump with a 0.25 s lock, and holds down to zero friction, slope and stick values
 * for ice physics. The default values are captured in Start so they can be restored when down is
 * released.
 */
using UnityEngine;

public class TestBox : PhysicsBase
{
    public Vector2 move; //For Testing PhysicsBase

    private float prevJump;
    public float jumpVelocity = 15f;
    private bool jumping;
    float d_Friction, d_maxSlope, d_fullStickSlope, d_stickRange;
    protected override void Start()
    {
        // The defaults are saved before base.Start, so the ice toggle can restore them every
        // frame.
        d_Friction = friction; 
        d_maxSlope = maxSlope;
         d_fullStickSlope = fullStickSlope;
        d_stickRange = stickRange;
        base.Start();
    }

    protected override void Update() 
    {
        base.Update();
        //Movement
        if(angle < maxSlope)
        {
            move = new Vector2(Input.GetAxis("Horizontal2")*Time.fixedDeltaTime, 0);
        }
        else
        {
            move = Vector2.zero;
        }
        // The jump fires only when the axis crosses 0.5 since the previous frame, and jumping
        // blocks repeats until ResetJump runs.
        if(Input.GetAxis("Jump") > 0.5f && prevJump <= 0.5f && !jumping)
        {
            //Velocity Start
            if(velocity.y < 0)
            {
                // When falling, downward speed is replaced rather than added to; jumpVelocity 15
                // with fixedDeltaTime 0.02 gives 0.3.
                velocity.y = jumpVelocity*Time.fixedDeltaTime;
            }
            else
            {
                velocity.y +=jumpVelocity*Time.fixedDeltaTime;
            }
            jumping = true;
            // Invoke uses the method name as a string, so renaming ResetJump breaks this without a
            // compile error.
            Invoke("ResetJump", 0.25f);
        }

        if(Input.GetAxis("Vertical2") < -0.5f) //Ice physics
        {
            friction = 0;
            maxSlope = 0;
            fullStickSlope = 0;
            stickRange = 0;
            GetComponent<SpriteRenderer>().color = Color.blue;
        }
        else
        {
            friction = d_Friction;
            maxSlope = d_maxSlope;
            fullStickSlope = d_fullStickSlope;
            stickRange = d_stickRange;
            GetComponent<SpriteRenderer>().color = new Color(0f, 0.5f, 0f);
        }

        prevJump = Input.GetAxis("Jump");
        // move overwrites pendingVelocity every frame, including zero when on steep ground.
        pendingVelocity = move;
    }

    private void ResetJump()
    {
        jumping = false;
    }
}
