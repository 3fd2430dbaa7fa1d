/*
 * Plays assigned audio clips through AudioPool and can move a MeshRenderer to the Foreground
 * sorting layer when the object is enabled. Each sound is keyed by the object's name plus a slot
 * number from 1 to 5. StopAllSounds reuses those same keys.
 */
using UnityEngine;

public class AnimatorFunctions : MonoBehaviour {

	[SerializeField] private AudioClip audioClip1, audioClip2, audioClip3, audioClip4;
	[SerializeField] private AudioClip[] audioClipVariations;
	[SerializeField] bool setToForeground;
	[SerializeField] private GameObject activateObject;
	[SerializeField] private ParticleSystem particles;
	[SerializeField] private int emitAmount;

	/// <summary>
	/// This runs on every enable. The renderer is changed only when setToForeground is set and a
	/// MeshRenderer exists; it then goes to layer "Foreground" at order 5.
	/// </summary>
	public void OnEnable () {
		if (setToForeground && GetComponent<MeshRenderer>()) {
			GetComponent <MeshRenderer> ().sortingLayerName = "Foreground";
			GetComponent <MeshRenderer> ().sortingOrder = 5;
		}
	}

	public void PlaySound1 () {
		// The clip is played only when one is assigned. The fifth argument is the clip's length
		// plus one second.
		if (audioClip1)
			AudioPool.PlayLoop (audioClip1, ClipName (1), 1f, 1f, audioClip1.length + 1f, false, 1f, true, transform.position.x, true);
	}

	public void PlaySound2 () {
		if (audioClip2)
			AudioPool.PlayLoop (audioClip2, ClipName (2), 1f, 1f, audioClip2.length + 1f, false, 1f, true, transform.position.x, true);

	}

	public void PlaySound3 () {
		// Slot 3 passes a random value between 0.7 and 1.1 where the other single-clip slots pass
		// 1.
		if (audioClip3)
			AudioPool.PlayLoop (audioClip3, ClipName (3), 1f, 1f, audioClip3.length + 1f, false, Random.Range(0.7f, 1.1f), true, transform.position.x, true);
	}

	public void PlaySound4 () {
		if (audioClip4)
			AudioPool.PlayLoop (audioClip4, ClipName (4), 1f, 1f, audioClip4.length + 1f, false, 1f, true, transform.position.x, true);
	}

	public void PlayVariations () {
		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
		// Length-1. Every variation shares the slot-5 key.
		AudioClip clip = audioClipVariations[Random.Range (0, audioClipVariations.Length)];
		AudioPool.PlayLoop (clip, ClipName (5), 1f, 1f, clip.length + 1f, false, Random.Range(0.8f, 1.1f), true, transform.position.x, true);
	}

	void PitchVariation () {

	}

	public void StopAllSounds () {
		// Slots 1 through 5 cover the four single-clip keys and the variation key. Each call
		// passes a null clip and zeros under the same name that was used to start it.
		for (int i = 1; i <= 5; i++) {
			AudioPool.PlayLoop (null, ClipName (i), 1f, 0f, 0f, false, 1f, false, 0f, true);
		}
	}

	/// <summary>
	/// An object named Door yields the keys Door1 to Door5. Two objects with the same name produce
	/// identical keys.
	/// </summary>
	string ClipName (int i) {
		return name + i.ToString ();
	}

	void EmitParticles () {
		particles.Emit (emitAmount);
	}

	void ActivateObject () {
		activateObject.SetActive (true);
	}
}
