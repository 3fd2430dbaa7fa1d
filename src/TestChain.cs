using UnityEngine;

public class TestChain : MonoBehaviour
{
    public float length = 3; //The chain catches the player within this distance and holds them at it.

    void Update()
    {
        NewPlayer p = NewPlayer.p;
        // Waits half a second after letting go, so the jump that let go carries the player away.
        if (!p.tether && Time.time - p.tetherTime > 0.5f && ((Vector2)(p.transform.position - transform.position)).magnitude < length)
        {
            p.tether = transform;
            p.tetherTime = Time.time;
            p.AddTether(transform, length);
        }
    }

    public void DetachPlayer()
    {
        NewPlayer.p.RemoveTether(transform);
        NewPlayer.p.tetherTime = Time.time;
    }
}
