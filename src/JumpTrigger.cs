/*
 * Draws a cyan one-unit wire cube here when selected in the editor.
 */
using UnityEngine;

public class JumpTrigger : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube (transform.position, Vector3.one);
    }
}
