/*
 * Eases an object back to its starting rotation after the player stops touching it.
 */
using UnityEngine;

public class ResetRotation : MonoBehaviour {

	public float speed = 1.0f;

	Quaternion initialRotation;
	/// <summary>
	/// This starts true, so no easing happens until the player has touched the object and left.
	/// </summary>
	public bool on = true;

	// Use this for initialization
	void Start () 
	{
		initialRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		if(on == false && transform.rotation != initialRotation)
		{
			// Each frame covers the fraction speed * deltaTime of the remaining turn. At speed 1
			// and 60 fps, that is about 1.7% per frame.
			transform.rotation = Quaternion.Lerp (transform.rotation, initialRotation, speed * Time.deltaTime);
		}	
	}

	void OnCollisionEnter(Collision C)
	{
		if (C.transform.tag == "Player") 
		{
			on = true;
		}
	}

	void OnCollisionExit(Collision C)
	{
		if (C.transform.tag == "Player") 
		{
			on = false;
		}
	}

}
