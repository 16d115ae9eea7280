using UnityEngine;

public class Descructible : MonoBehaviour {

	public GameObject particules;
	public GameObject colliderZone;
	public bool exploser;
	public float dureeExplosion;

	private UnityEngine.Object explosion;
	private UnityEngine.Object zoneCollision;
	public AudioClip sonExplosion;
	private AudioSource source;

	public void explode(){
		// Destroy waits for the end of the frame: a second contact in the same frame finds the zone made.
		if (zoneCollision != null)
			return;

		//Google play games
		GameObject.Find("Parametres").GetComponent<NiveauGoogle>().UnlockAchievement("YOUR_ACHIEVEMENT_ID");//achievement bombe

		Destroy (this.gameObject, 0);
		if(GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
			explosion = Instantiate (particules, transform.position, Quaternion.identity);

		zoneCollision = Instantiate (colliderZone, transform.position, Quaternion.identity);
	}

	void OnTriggerEnter(Collider C){
		if (C.gameObject.tag == "Enemy")
			explode ();
	}

	void OnTriggerStay(Collider C){
		if (C.gameObject.tag == "Enemy")
			explode ();
	}

	void OnCollisionEnter(Collision C){
		if (C.gameObject.tag == "Enemy")
			explode ();
	}

	void OnCollisionStay(Collision C){
		if (C.gameObject.tag == "Enemy")
			explode ();
	}


}
