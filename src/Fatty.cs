/*
 * Shrinks a trap once Shrink is called. It plays a pop sound, turns off its box collider and moves
 * it to the Foreground layer. Update then eases it toward a fixed local position and a small scale
 * for half a second, and finally snaps it there.
 */
using UnityEngine;

//Very simple script to shrink the trap after the player steps on it.
public class Fatty : MonoBehaviour
{
    [SerializeField] AudioClip popSound;

    Vector2 newPos = new Vector2(5.332f, -9.865f);
    float shrinkTo = 0.05f;
    float shrinkStart, shrinkTime = 0.5f;
    bool shrinking;

	public void Shrink()
    {
        AudioPool.PlayOneShot(popSound);
        shrinkStart = Time.time;
        shrinking = true;
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().sortingLayerName = "Foreground"; //So it's visually over the scenery.
        GetComponent<SpriteRenderer>().sortingOrder = 3;
    }

    void Update ()
    {
        if (shrinking)
        {
            if (Time.time - shrinkStart < shrinkTime)
            {
                transform.localPosition = Vector2.Lerp(transform.localPosition, newPos, Time.deltaTime * 5);
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * shrinkTo, Time.deltaTime * 10);
            }
            else
            {
                // Lerping by a frame fraction only approaches its target, so the exact end values
                // are set once the half second is up.
                transform.localPosition = newPos;
                transform.localScale = Vector3.one * shrinkTo;
                shrinking = false;
            }
        }
	}
}
