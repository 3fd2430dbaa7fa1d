using UnityEngine;

public class Springer : MonoBehaviour
{
    protected float current;
    protected float v;
    protected float omega;
    protected float zeta;
    protected float oo;
    public float frequency = 1f; //In Hertz
    public float reduction = 0.9f; //Damping/Reduction ratio

    // Start is called before the first frame update
    protected virtual void Start()
    {
        UpdateMath();
    }

    protected void UpdateMath()
    {
        // Angular frequency in rad/s; 1 Hz gives about 6.283.
        omega = frequency*2*Mathf.PI;
        // With reduction 0.9 and 1 Hz, zeta is ln(0.1)/-6.283, about 0.366, and reduction must
        // stay below 1 for the log.
        zeta = Mathf.Log(1-reduction)/(-omega);
        oo = omega*omega;
    }
    
    public void SpringStep(float target, float vClamp = 0f, float cMax = 9999f)
    {
        // Implicit step solved as a 2x2 system; only d uses deltaTime, the rest uses
        // fixedDeltaTime.
        float d = 1f+2f*Time.deltaTime*zeta*omega;
        float ooD = Time.fixedDeltaTime*oo;
        float ooD2 = Time.fixedDeltaTime*ooD;
        float detInv = 1f/(d+ooD2);
        float cPlus = d*current+Time.fixedDeltaTime*v+ooD2*target;
        float vPlus = v+ooD*(target-current);
        current = cPlus*detInv;
        // A vClamp of 0 means no limit; otherwise velocity changes by at most vClamp per step.
        if(vClamp != 0f) v = Mathf.Clamp(vPlus*detInv, v-vClamp, v+vClamp);
        else v = vPlus*detInv;
        // Steps again while current is above cMax, when the target lies below it.
        if(current > cMax && target < cMax) SpringStep(target, vClamp, cMax);
    }   
}
