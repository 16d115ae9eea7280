/*
 * Locks and hides the cursor on a left click, and frees and shows it again on Escape.
 */
using UnityEngine;

public class CursorControl : MonoBehaviour {

	void Update () 
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}
}
