/*
 * When the GameObject's name matches FadeLoader.activeScene on enable, switches the audio mixer
 * instantly to the serialized snapshot, polling each frame until AudioPool exists if needed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SceneHandler : MonoBehaviour
{
	[SerializeField]
	private string snapshotName;

	private void OnEnable()
	{
		if (FadeLoader.activeScene == name)
		{
			Debug.Log("Setting snapshot to " + snapshotName);
			if (AudioPool.ap)
			{
				AudioPool.ap.master.FindSnapshot(snapshotName).TransitionTo(0f);
			}
			else
			{
				StartCoroutine(WaitForAP());
			}
		}
	}

	private IEnumerator WaitForAP()
	{
		while (!AudioPool.ap)
		{
			yield return null;
		}
		AudioPool.ap.master.FindSnapshot(snapshotName).TransitionTo(0f);
	}
}
