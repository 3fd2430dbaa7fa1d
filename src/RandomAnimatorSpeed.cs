/*
 * Gives each object's Animator a random playback speed between 0.3 and 1.5.
 */
using UnityEngine;

public class RandomAnimatorSpeed : MonoBehaviour {
	private Animator animator;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		animator.speed = Random.Range (0.3f, 1.5f);
	}
}
