/*
 * Sets the object's uniform scale once at start: rescaledScale when
 * Preferences.shouldRescaleLevel() returns true, and normalScale otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ObjectRescaler : MonoBehaviour {

	public float rescaledScale = 1;

	public float normalScale = 1;

	void Start () {

		if (Preferences.shouldRescaleLevel())
			transform.localScale = new Vector3(rescaledScale, rescaledScale, rescaledScale);
		else
			transform.localScale = new Vector3(normalScale, normalScale, normalScale);
	}
}
