using UnityEngine;

/// <summary>
/// Spins the wheel by iTween every frame at a fixed speed.
/// </summary>
public class BMXWheel : MonoBehaviour {

  	public float vitesse;
	public bool rear;
	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{					
		// Overwrites any inspector value each frame, so vitesse is always 10.
		vitesse = 10;
		// A new looping tween is started every frame, all under the name working1.
		iTween.RotateBy(gameObject,iTween.Hash("x",vitesse,"easeType","linear","loopType", "loop", "name", "working1"));
			
	}
}
