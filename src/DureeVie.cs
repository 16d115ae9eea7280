/*
 * Destroys its object once the time summed over physics steps goes past dureeVie seconds.
 */
using UnityEngine;

public class DureeVie : MonoBehaviour {

	public float dureeVie;
	private float tempsVie;
	// Use this for initialization
	void Start () {
		tempsVie = 0;
	}
	
	void FixedUpdate () {
		tempsVie = tempsVie + Time.deltaTime;
		if (tempsVie > dureeVie) {
			Destroy (gameObject);
		}
	}

	void Update(){
		
	}

}
