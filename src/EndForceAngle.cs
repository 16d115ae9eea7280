using UnityEngine;

public class EndForceAngle : MonoBehaviour {

	public float angle;

	void OnTriggerEnter(Collider other)
	{
		var play = other.GetComponent<MoveOnPath3>();

		if(play != null)
		{
			if(play.sensDirect)
			{
				play.angleForceActive = false;
			}
			else
			{
				play.angleForceActive = true;
				play.angleForce = -angle;
			}
		}
	}
}
