/*
 * Test helper for PhysicsBase: left click tethers it to the clicked world point, right click
 * removes all tethers, and a green sphere marks the last point.
 */
using UnityEngine;

public class CreateTether : MonoBehaviour
{
    public PhysicsBase pb;
    Vector2 point;
    bool tether;
    // Update is called once per frame
    void Update ()
    {
        if(Input.GetMouseButtonDown(0))
        {
            // ScreenToWorldPoint returns a Vector3; assigning it to the Vector2 drops z.
            point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pb.AddTether(point, 5f);
            tether = true;
        }
        if(Input.GetMouseButtonDown(1))
        {
            pb.RemoveAllTethers();
            tether = false;
        }
	}

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // The radius matches the 5f passed to AddTether.
        if(tether) Gizmos.DrawWireSphere(point, 5f);
    }
}
