/*
 * Fades this sprite in after a wait and out again later, timing each phase from Awake; between the
 * fades and after the fade-out it leaves the colour unchanged.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour {
    private SpriteRenderer sr;
    private float start;
    [SerializeField] private float delay = 3, fadeDuration = 2, stayFor = 5;

	void Awake () {
        sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(1,1,1,0);
        start = Time.time;
    }
	
	
	void Update () {
        float elapsed = Time.time - start;
        if (elapsed < delay)
        {
            return;
        }
        else
        {
            elapsed -= delay;
        }
        
        if (elapsed < fadeDuration)
        {
            sr.color = new Color(1, 1, 1, elapsed/fadeDuration);
        } else if (elapsed > stayFor && elapsed < stayFor + fadeDuration)
        {
            // With the defaults, the fade-out runs from elapsed 5 to 7, so at elapsed 6 the alpha
            // is 1 - 1/2 = 0.5.
            sr.color = new Color(1, 1, 1, 1-(elapsed -stayFor) / fadeDuration);
        } else if (elapsed > stayFor + fadeDuration)
        {
            return;
        }
	}
}
