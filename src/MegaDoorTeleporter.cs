/*
 * Re-enables the player held in NewPlayer.p, then moves each transform in targets to that player's
 * position.
 */
using UnityEngine;

public class MegaDoorTeleporter : MonoBehaviour {
    [SerializeField] private Transform[] targets;

	// Moves the targets to the player's position
	public void TeleportPlayer () {
        NewPlayer.p.disabled = false;
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].transform.position = NewPlayer.p.transform.position;
        }
	}
}
