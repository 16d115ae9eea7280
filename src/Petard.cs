using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Petard : MonoBehaviour {

	public GameObject particules;
	public GameObject colliderZone;

	public bool exploser = false;
	private float totalTime;		//temps total depuis la creation du petard
	/// <summary>
	/// A negative value disables the timed explosion.
	/// </summary>
	public float seuilTime; 	// time max avant explosion lorsque le seuil est actif 
	public float dureeExplosion; 		// temps que dure l'explosion
	private Object explosion; 			// prefab of XRProps (object for explosion and fire effect)
	private GameObject zoneCollision;
	public AudioClip sonExplosion;
	private AudioSource source;
	public string createur;

	public bool forceExplosion;

    // Use this for initialization
	void Start () { 
		totalTime = 0;
		exploser = false;
	}

	void Awake() {
		source = GetComponent<AudioSource> ();
	}

	void FixedUpdate(){
		totalTime += Time.deltaTime;

		// In multiplayer only the creator's copy explodes by itself; other copies wait for
		// explodeMulti unless forceExplosion is set.
		if (seuilTime >= 0 && totalTime > seuilTime) {												//if threshold (seuil in FR) set and time over threshold: explode !
			exploser = true;
		}
		if(exploser){
			if(!RetainedUserPicksScript.Instance.multiplayerGame){															//if solo playing : explode (info client will be transmitted by XRProp)
				explode ();
			}else if ((PhotonNetwork.player.NickName.Equals (createur)) || forceExplosion ) {		//if multi : explode only if it's our petard or if forced
				explode ();
			}
		}
	}

	[PunRPC]
	public void explodeMulti(int id){
		// Before the race start, no effect or hit zone appears but the firecracker is still
		// removed.
		if (GameObject.Find ("Parametres").GetComponent<Niveau> ().depart_donne) {
			explosion = GameObject.Instantiate (particules, this.transform.position, Quaternion.identity);
			zoneCollision = GameObject.Instantiate (colliderZone, this.transform.position, this.transform.rotation);		//Only if connected...
			zoneCollision.GetComponent<impactPetard> ().createur = createur;
			zoneCollision.GetComponent<PhotonView> ().viewID = id;
		}
		Destroy (gameObject);
	}

	public void explode(){
		if (GameObject.Find ("Parametres").GetComponent<Niveau> ().depart_donne) {
			explosion = GameObject.Instantiate (particules, this.transform.position, Quaternion.identity);
			zoneCollision = GameObject.Instantiate (colliderZone, this.transform.position, this.transform.rotation);		//Only if connected...
			zoneCollision.GetComponent<impactPetard> ().createur = createur;
			// The creator allocates a view ID for its hit zone and sends it so every client's copy
			// of the zone shares it. A forced explosion does not broadcast.
			if ((RetainedUserPicksScript.Instance.multiplayerGame) && (!forceExplosion)) {
				int zoneViewID = PhotonNetwork.AllocateViewID ();
				zoneCollision.GetComponent<PhotonView> ().viewID = zoneViewID;

				GetComponent<PhotonView>().RPC ("explodeMulti", PhotonTargets.Others, zoneViewID);
			}
		}
		Destroy (gameObject);
	}

	void Update () {
	}
}
