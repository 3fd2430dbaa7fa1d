/*
 * Applies the configured sorting layer and order to this object's Renderer at Start, and applies
 * them again to a SkinnedMeshRenderer if present.
 */
using UnityEngine;

public class ChangeSortingLayer : MonoBehaviour {

	[SerializeField] string sortingLayer;
	[SerializeField] int sortingOrder;

	void Start () {

		if (GetComponent<Renderer>() != null) {
			GetComponent<Renderer>().sortingLayerName = sortingLayer;
			GetComponent<Renderer>().sortingOrder = sortingOrder;
		}

		if (GetComponent<SkinnedMeshRenderer> () != null) {
			GetComponent<SkinnedMeshRenderer> ().sortingLayerName = sortingLayer;
			GetComponent<SkinnedMeshRenderer> ().sortingOrder = sortingOrder;
		}
	}
}
