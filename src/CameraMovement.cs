/*
 * Keeps the camera inside the active ScreenBox while following the player. The static c setter
 * hands cameras over through FadeLoader's return and borrow calls. SetActive switches boxes: it
 * computes camera bounds, rebuilds CameraSettings' parallax layers, restores the box's last camera
 * position, and snaps without lerp before raising onScreenTransition. After that, Update eases
 * toward a target derived from the player's position inside the box.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraMovement : MonoBehaviour {

	public ScreenBox active;
	private static CameraMovement p_c;
	public static CameraMovement c { 
		get {
			return p_c;
		}
		// Assigning the current camera again does nothing. Otherwise the old camera is returned
		// and its box cleared before the new one is borrowed.
		set {
			if (p_c == value) return;
			if (p_c) {
				FadeLoader.fl.ReturnToCamera(p_c);
				p_c.active = null;
			}
			FadeLoader.fl.BorrowFromCamera(value);
			p_c = value;
		}
	}

	public CameraSettings camset { get; private set; }

	public NewPlayer player;
	Vector2 playerOffset = Vector2.zero;
	Vector2 min, max, playerRange, size;

	GameObject currentParallax;

	[SerializeField] float cameraEasing = 0.25f;
	[SerializeField] float offsetCameraEasing = 5f;

	public delegate void ScreenChangeDelegate ();
	public static ScreenChangeDelegate onScreenTransition;

	void Start () {
		// Only the first instance to start claims the static slot.
		if (c == null) {
			c = this;
		}

		player = GameObject.Find ("Player").GetComponent<NewPlayer> ();
		camset = GetComponent<CameraSettings> ();

		// orthographicSize is half the view height. A size of 5 at a 16:9 aspect therefore gives a
		// view of 10 by about 17.8 units.
		size.y = Camera.main.orthographicSize * 2;
		size.x = size.y * Camera.main.aspect;

		SetGlobal ();
	}

	/// <summary>
	/// Each Global Parallax child's starting x,y becomes a layer origin, which UpdateParallax pairs
	/// with camset.layers by index. Nothing happens when that object is absent.
	/// </summary>
	public void SetGlobal () {
		if (!GameObject.Find ("Global Parallax"))
			return;
		foreach (Transform t in GameObject.Find ("Global Parallax").transform) {
			GetComponent<CameraSettings> ().layerOrigins.Add (new Vector3 (t.position.x, t.position.y, 0f));
		}
	}

	void Update () {
		if (active == null)
			return;
		MoveCamera ();
	}

	public void SetActive (ScreenBox sb) {

		if (active == sb)
			return;

		FadeLoader.RefreshScreenTriggers ();

		active = sb;
		playerOffset = sb.playerOffset;

		// min and max bound the camera centre so the view stays inside the box. For a box 30 wide
		// centred on 0 with a 17.8-wide view, x spans -6.1 to 6.1. A box narrower than the view
		// collapses to its centre.
		playerRange = new Vector2 (active.max.x - active.min.x, active.max.y - active.min.y);
		min = new Vector2 (Mathf.Min (active.center.x - (active.width - size.x) / 2, active.center.x), Mathf.Min (active.center.y - (active.height - size.y) / 2, active.center.y));
		max = new Vector2 (Mathf.Max (active.center.x + (active.width - size.x) / 2, active.center.x), Mathf.Max (active.center.y + (active.height - size.y) / 2, active.center.y));

		// A box with children uses them as its own layers. Otherwise the global set is used and
		// snapped into place from its stored origins.
		if (active.transform.childCount > 0)
			SetParallax (active.gameObject);
		else {
			SetParallax (GameObject.Find ("Global Parallax"));
			camset.UpdateParallax ();
		}

		// SkipParallax resets the previous position so this jump is not applied to layers as
		// movement.
		SetCamPos (active.lastCamPos);
		camset.SkipParallax ();
		MoveCamera (false);

		if (onScreenTransition != null) {
			onScreenTransition ();
		}
	}

	void SetCamPos (Vector3 pos) {
		Vector3 old = transform.position;
		transform.position = new Vector3 (pos.x, pos.y, old.z);
	}

	void MoveCamera (bool lerp = true) {

		Vector2 player = (Vector2)this.player.transform.position + playerOffset;
		// pRatio is the player's place within the box, from 0 to 1. The outer tenth on each side
		// is clamped away: 0.5 stays 0.5, and 0.95 becomes 1.
		Vector2 pRatio = new Vector2 ((player.x - active.min.x) / playerRange.x, (player.y - active.min.y) / playerRange.y);

		pRatio.x = Mathf.Clamp ((pRatio.x - .1f) / .8f, 0, 1);
		pRatio.y = Mathf.Clamp ((pRatio.y - .1f) / .8f, 0, 1);

		Vector2 target = Vector2.zero;

		// Without an offset the ratio maps linearly across min to max. With an offset the camera
		// centres on the shifted player, clamped to the same bounds.
		if (playerOffset == Vector2.zero)
			target = new Vector2 ((pRatio.x) * (max.x - min.x) + min.x, (pRatio.y) * (max.y - min.y) + min.y);
		else
			target = new Vector2 (Mathf.Clamp (player.x, min.x, max.x), Mathf.Clamp (player.y, min.y, max.y));

		// Offset boxes ease with offsetCameraEasing instead of cameraEasing.
		if (lerp)
			target = Vector2.Lerp (transform.position, target, Time.deltaTime * ((playerOffset != Vector2.zero) ? offsetCameraEasing : cameraEasing));

		SetCamPos (target);
	}

	void SetParallax (GameObject go) {
		
		if (currentParallax != null) {
			foreach (Transform t in currentParallax.transform) {
				t.gameObject.SetActive (false);
			}
		}
		currentParallax = go;

		camset.layers = new List<Transform> ();

		// The children are copied first because the loop below reparents some of them.
		List<Transform> list = new List<Transform> ();

		foreach (Transform t in go.transform) {
			list.Add (t);
		}

		foreach (Transform t in list) {
			t.gameObject.SetActive (true);
			// Children in front of orthoZero are wrapped in a scaled container. The name test
			// stops an existing container from being wrapped again, so a repeat visit adds it as a
			// plain layer.
			if (t.position.z < camset.orthoZero && t.name != "ProceduralForegroundContainer") {
				// With orthoZero 0 and orthoBack 30, z = -6 gives 0.2. For a box 30 wide and a
				// 17.8-wide view, pw = 2.44, so the scale is about 1.08.
				float procZRatio = (camset.orthoZero - t.position.z) / (camset.orthoBack - camset.orthoZero);

				float pw = procZRatio * (active.width - size.x);
				float ph = procZRatio * (active.height - size.y);
				bool widthMaxed = pw > ph;

				GameObject procPar = new GameObject ("ProceduralForegroundContainer");
				procPar.transform.SetParent (go.transform);
				procPar.transform.localPosition = new Vector3 (0, 0, t.position.z);
				procPar.transform.localPosition += (widthMaxed) ? new Vector3 (0, t.localPosition.y, 0) : new Vector3 (t.localPosition.x, 0, 0);
				t.SetParent (procPar.transform);

				float scale = 1 + ((widthMaxed) ? pw / active.width : ph / active.height);
				procPar.transform.localScale = new Vector3 (1, 1, 1) * scale;

				camset.layers.Add (procPar.transform);
			} else {
				// ParallaxGroup-tagged children are flattened into their descendants rather than
				// moved as one layer.
				if (t.tag == "ParallaxGroup") {
					RecursiveAdd (t);
				} else {
					camset.layers.Add (t);
				}
			}
		}
	}

	void RecursiveAdd (Transform t) {
		foreach (Transform c in t) {
			// Only tagged children that have children are descended into; a tagged leaf is added
			// itself.
			if (c.childCount > 0 && c.tag == "ParallaxGroup") {
				RecursiveAdd (c);
			} else {
				camset.layers.Add (c);
			}
		}
	}

	/// <summary>
	/// This reads the current zoom on each call, whereas size is fixed in Start.
	/// </summary>
	public Vector2 GetSize () {
		float height = Camera.main.orthographicSize * 2f;
		return new Vector2 (height * Camera.main.aspect, height);
	}

}
