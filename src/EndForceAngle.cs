/*
 * When an object with MoveOnPath3 enters the trigger, travelling in the direct sense turns the
 * forced angle off. Travelling the other way turns it on with the angle negated.
 */
using UnityEngine;

public class EndForceAngle : MonoBehaviour {

	public float angle;

	void OnTriggerEnter(Collider other)
	{
		var mop = other.GetComponent<MoveOnPath3>();

		if(mop != null)
		{
			if(mop.sensDirect)
			{
				mop.angleForceActive = false;
			}
			else
			{
				mop.angleForceActive = true;
				mop.angleForce = -angle;
			}
		}
	}
}
