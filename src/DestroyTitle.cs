/*
 * Destroys this object's grandparent GameObject along with all its children.
 */
using UnityEngine;

public class DestroyTitle : MonoBehaviour {
    public void Destroy()
    {
        Destroy(transform.parent.parent.gameObject);
    }
}
