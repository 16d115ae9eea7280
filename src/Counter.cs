/*
 * Shows a running count as "x" followed by the number on the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class Counter : MonoBehaviour {

	int value;
	Text text;

	// Use this for initialization
	void Start () {
		text = GetComponent<Text> ();
	}
	
	public void Increase () {
		value++;
		// Start must have run first so that text is set. After three calls, the label reads "x3".
		text.text = "x" + value.ToString ();
	}
}
