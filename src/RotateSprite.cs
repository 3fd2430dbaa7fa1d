/*
 * Rotates a list of objects about the negative z axis in fixed steps on a timer and can play a
 * tick sound on each step; if no objects are listed, it turns its own GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateSprite : MonoBehaviour {
    public float speed;
    [SerializeField] private float tickCounter;
    public float tickInterval;
    [SerializeField] private AudioClip tickSound;
    public List<GameObject> whichObjects = new List<GameObject>();
    [SerializeField] private float soundRange = 25;
    void Start () {
        if (whichObjects.Count < 1)
        {
            whichObjects.Add(gameObject);
        }
	}
	
	void Update () {
        tickCounter += Time.deltaTime;
        if (tickCounter > tickInterval)
        {
            for (int i = 0; i < whichObjects.Count; i++)
            {
                
                // Each tick turns by speed times the interval, whatever the frame rate.
                whichObjects[i].transform.Rotate(Vector3.back * tickInterval * speed);
            }
            if (tickSound)
            {
                AudioPool.PlayOneShot(tickSound, 0.4f, Random.Range(0.8f, 1.1f), true, soundRange, true);
            }
            // Resetting to zero instead of subtracting the interval drops the overshoot, so each
            // tick comes slightly more than tickInterval seconds after the last.
            tickCounter = 0;
        }
	}
}
