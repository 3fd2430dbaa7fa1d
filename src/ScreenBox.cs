/*
 * Defines a rectangular camera region. Start hides every child without a Transition and computes
 * the bounds. Each frame, every GameMaster.frameActivators entry strictly inside the bounds is
 * checked. If it is the player, this box is made the active camera box or its camera position is
 * saved; any other activator re-enables all descendants. Gizmos draw the bounds.
 */
using UnityEngine;

public class ScreenBox : MonoBehaviour {

	public enum BoxSize { MatchCameraSize, SlightParallax, Large, Custom }
	public enum CameraSize { Default, ZoomIn, ZoomOut, Custom }
	[HideInInspector] public CameraSize cameraSize = CameraSize.Default;
	[HideInInspector] public float width;
	[HideInInspector] public float height;
	[HideInInspector] public Vector2 center;
	[HideInInspector] public float camOrtho;
	Transform player;
	[HideInInspector] public Vector2 min, max;
	[HideInInspector] public BoxSize boundingSize = BoxSize.Custom;
	[HideInInspector] public Vector2 focusOffset = Vector2.zero;
	public Vector2 playerOffset = Vector2.zero;
	[HideInInspector] public bool moveFocus = false;
	[HideInInspector] public bool moveWithTransform = true;

	[HideInInspector] public Vector3 lastCamPos;

	void Start () {
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild (i).GetComponent<Transition> ())
				continue;
			transform.GetChild (i).gameObject.SetActive (false);
		}

		// The bounds are computed once here; at runtime only the gizmo methods recompute them.
		min = new Vector2 (center.x - width / 2, center.y - height / 2);
		max = new Vector2 (center.x + width / 2, center.y + height / 2);

		// The first visit starts at the centre shifted by focusOffset. Later visits resume from
		// the position saved in CheckActive.
		lastCamPos = center + focusOffset;
	}

	void Update () {
		// The first Update only caches the player, so checks begin on the next frame.
		if (player == null) {
			player = NewPlayer.p.transform;
			return;
		}
		CheckActive ();
	}

	void CheckActive () {

		// The bounds tests are strict, so an activator exactly on an edge counts as outside.
		for(int i = 0; i < GameMaster.frameActivators.Count; i++) {
			if(GameMaster.frameActivators[i].position.x > min.x) {
				if(GameMaster.frameActivators[i].position.x < max.x) {
					if(GameMaster.frameActivators[i].position.y > min.y) {
						if(GameMaster.frameActivators[i].position.y < max.y) {
							if(GameMaster.frameActivators[i].transform == NewPlayer.p.transform) {

								if (CameraMovement.c.active == this) {
									lastCamPos = CameraMovement.c.transform.position;
								}
								else {
									CameraMovement.c.SetActive(this);
								}



							}
							else {
								// The true argument includes inactive children, and the root
								// itself is in the result.
								Component[] a = transform.GetComponentsInChildren(typeof(Transform), true);

								for (int j = 0; j < a.Length; j++) {
									a[j].gameObject.SetActive(true);
								}
							}
						}
					}
				}
			}
		}
	}

	void OnDrawGizmos () {
		// Recomputing here keeps the outline in step with edits made in the editor.
		if (Application.isEditor) {
			min = new Vector2 (center.x - width / 2, center.y - height / 2);
			max = new Vector2 (center.x + width / 2, center.y + height / 2);
		}

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (center, .25f);
		Gizmos.DrawLine (min, new Vector2 (min.x, max.y));
		Gizmos.DrawLine (new Vector2 (min.x, max.y), max);
		Gizmos.DrawLine (max, new Vector2 (max.x, min.y));
		Gizmos.DrawLine (new Vector2 (max.x, min.y), min);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (center + focusOffset, .25f);
	}

	/// <summary>
	/// Draws the same shape as OnDrawGizmos, in green.
	/// </summary>
	void OnDrawGizmosSelected () {

		if (Application.isEditor) {
			min = new Vector2(center.x - width / 2, center.y - height / 2);
			max = new Vector2(center.x + width / 2, center.y + height / 2);
		}

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere (center, .25f);
		Gizmos.DrawLine (min, new Vector2 (min.x, max.y));
		Gizmos.DrawLine (new Vector2 (min.x, max.y), max);
		Gizmos.DrawLine (max, new Vector2 (max.x, min.y));
		Gizmos.DrawLine (new Vector2 (max.x, min.y), min);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (center + focusOffset, .25f);
	}
}
