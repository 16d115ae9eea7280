/*
 * Base for spinning pickups that fire Effect when a "Player"-tagged collider enters their trigger.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {

	public Vector3 rotationVector;
	public float spinSpeed;


	void Update ()
	{
		transform.Rotate (rotationVector * (spinSpeed * Time.deltaTime));
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.tag == "Player") 
		{
			Effect (c.gameObject);
		}
	}

	/// <summary>
	/// Does nothing here, and subclasses decide what a pickup does.
	/// </summary>
	public virtual void Effect (GameObject player)
	{

	}

}
