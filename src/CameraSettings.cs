/*
 * Scrolls parallax layers by depth. Each LateUpdate moves every layer by the camera's movement
 * since the last frame, scaled by that layer's depth ratio. SkipParallax and SetPrev reset the
 * baseline so camera jumps are not treated as motion. UpdateParallax instead places the layers
 * absolutely from layerOrigins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraSettings : MonoBehaviour {

	[SerializeField] public float orthoZero = 0f;
	[SerializeField] public float orthoFront = -10f;
	[SerializeField] public float orthoBack = 30f;
	[SerializeField] public float xScaling = 1f;
	[SerializeField] public float yScaling = 1f;

	public List<Transform> layers = new List<Transform>();
	public List<Vector3> layerOrigins = new List<Vector3>();

	public bool disabled = false;
	public static float defaultOrtho;

	Vector3 prevCamPos;

	void Start () {
		defaultOrtho = Camera.main.orthographicSize;

		// With the defaults the camera's z becomes -10.
		Camera.main.transform.position = new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, orthoFront - orthoZero);

		SetCamZoom (defaultOrtho);

		prevCamPos = Camera.main.transform.position;
	}

	void TestFrame (Scene s, LoadSceneMode m) {
		Vector2 pos = GameObject.Find ("startingFrame").GetComponent<ScreenBox> ().center;
		GetComponent<CameraMovement> ().player.transform.position = new Vector3 (pos.x, pos.y, GetComponent<CameraMovement> ().player.transform.position.z);

		// Unsubscribing lets the handler act on one scene load only.
		SceneManager.sceneLoaded -= TestFrame;
	}

	public static void SetCamZoom (float oSize) {
		Camera.main.orthographicSize = oSize;
	}

	/// <summary>
	/// prevCamPos still updates while disabled, so movement made during that time is never applied
	/// later.
	/// </summary>
	void LateUpdate () {
		OrthoParallax ();
		prevCamPos = Camera.main.transform.position;
	}

	public void OrthoParallax () {
		if (disabled)
			return;
		Vector3 d = Camera.main.transform.position - prevCamPos;
		Vector3 inv = new Vector3 (d.x, d.y, 0);

		for (int i = 0; i < layers.Count; i++) {
			if (!layers [i])
				continue;
			// A layer at z = 15 with the defaults moves half of the camera's delta. A negative z
			// moves against the camera.
			float depthRatio = (layers [i].position.z - orthoZero) / (orthoBack - orthoZero);
			layers [i].position += Vector3.Scale (inv, new Vector2 (depthRatio * xScaling, depthRatio * yScaling));
		}
	}

	public void SkipParallax () {
		prevCamPos = Camera.main.transform.position;
	}

	public void SetPrev (Vector3 pos) {
		prevCamPos = pos;
	}

	/// <summary>
	/// layerOrigins needs at least as many entries as layers. Each layer sits at its origin plus
	/// the camera's x,y times its depth ratio.
	/// </summary>
	public void UpdateParallax () {
		for (int i = 0; i < layers.Count; i++) {
			Vector3 camPos = Vector3.Scale (Camera.main.transform.position, new Vector3 (1, 1, 0));
			float depthRatio = (layers [i].position.z - orthoZero) / (orthoBack - orthoZero);
			Vector3 tempPos = new Vector3 (camPos.x * depthRatio * xScaling, camPos.y * depthRatio * yScaling, layers [i].position.z);
			layers [i].position = tempPos + layerOrigins [i];
		}
	}
}
