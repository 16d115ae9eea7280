/*
 * Handles what happens when the player's character controller touches something. It reads level
 * settings from the Niveau on the Parametres object and writes into the player's MoveOnPath3,
 * PlayerExtras and Health. Each hit goes through separate checks in a fixed order: slope,
 * firecracker, hedge, direction indicator, rabbit, then enemy. One collider can set off several of
 * these checks. Rabbit scoring, respawn and damage only apply once niv.depart_donne is set.
 */
using UnityEngine;

public class ColliderManager : MonoBehaviour {
	
	private Niveau niv; //récupère la parti Niveau du gameObject Parametres
	private MoveOnPath3 mop;//récupère le MoveOnPath sur le player
	private PlayerExtras pe;
	private Health health;
	// Use this for initialization
	void Start () {
		niv = GameObject.Find ("Parametres").GetComponent<Niveau> ();//récupère le gameObject Parametres
		mop = GetComponent<MoveOnPath3> ();//récupère le script MoveOnPath du rabbit
		pe = GetComponent<PlayerExtras>();
	}
	
	void FixedUpdate () {

		// References are looked up again on each physics step while they are still null. Health is
		// only looked up here, not in Start, so it stays null until the first physics step has
		// run.
		if(niv == null)
			niv = GameObject.Find ("Parametres").GetComponent<Niveau> ();
		if (mop == null)
			mop = GetComponent<MoveOnPath3> ();
		if (pe == null)
			pe = GetComponent<PlayerExtras>();
		if (health == null)
			health = GetComponent<Health>();

	}

	void OnControllerColliderHit (ControllerColliderHit hit) { 
		
		//Gérer les pentes

		if (niv.ligneDroite) {
			// localEulerAngles.z runs from 0 to 360, and DeltaAngle re-centres it on zero; for
			// example, 330 becomes -30.
			float angleZ = Mathf.DeltaAngle (0, hit.transform.localEulerAngles.z); // de -180 à 180, comme les tests ci-dessous l'attendent
			// Surfaces tilted between 70 and 110 degrees either way are skipped, so -30 passes and
			// 90 leaves pente unchanged.
			if (angleZ < 70 && angleZ > -70 || angleZ > 110 || angleZ < -110) {
				if (mop.sensDirect) {
					// The sine is taken on the raw angle, which gives the same value as angleZ
					// would. A 30 degree slope gives pente 50, or -50 when sensDirect is false.
					mop.pente = 100*Mathf.Sin (hit.transform.localEulerAngles.z / 180 * Mathf.PI);
				} else {
					mop.pente = -100*Mathf.Sin (hit.transform.localEulerAngles.z / 180 * Mathf.PI);
				}
			}
		}

		//Gérer le conctact avec un pétard

		if (hit.collider.CompareTag ("Petard")) {
			var petard = hit.collider.GetComponent<Petard> ();
			petard.exploser = true;
			petard.forceExplosion = true;
		}

		// Gérer les contact avec la haie

		ContactHaie ch = hit.collider.GetComponent<ContactHaie> ();
		if (ch != null) {
			// This flag is shared with ContactHaie's own handlers, so a hedge is counted once,
			// whichever side sees the contact first. The coroutine runs on this component, so its
			// lifetime follows the player's object.
			if (!ch.contactComptabilise) {

				Animator chAnimator = hit.collider.GetComponentInParent<Animator> ();

				chAnimator.SetBool ("contact", true);
				ch.contactComptabilise = true;
				StartCoroutine (ch.makeDisapearAfter ());

				pe.nbContactHaie++;

			}
		}

		//Gérer le contact direction indicator 

		if (hit.collider.tag == "DirectionIndicator") {
			Debug.Log ("ForcedDirection collider");
			mop.forcedDirection = true;
			mop.forcedDirTimer = 0.05f;
			// The forced direction is the indicator's right axis, reversed when travelling in the
			// direct sense. The current rotation is kept in both cases.
			if (mop.sensDirect) {
				mop.directionToGo = -hit.collider.transform.right;
				mop.forcedRotation = mop.transform.rotation;
			} else {
				mop.directionToGo = hit.collider.transform.right;
				mop.forcedRotation = mop.transform.rotation;
			}
		}

		//Gérer le contact avec un lapin

		var rabbit = hit.collider.GetComponent<RabbitScript> ();

		if (rabbit != null) {
			if (niv.depart_donne && mop.joueurLocal) {
				if (rabbit.impactPositif == false) {
					
					// A rabbit is counted only on its first impact and only while the catch count
					// is below nbRabbitMax. It is destroyed either way.
					if (pe.nbRabbitCatched < niv.nbRabbitMax) {
						niv.Cmd_commentaireNiveau ("You catched the rabbit : 2 extra point !");
						pe.nbRabbitCatched++;
					}

				}
				rabbit.impactPositif = true;
				Destroy (hit.collider.gameObject);
			}
		}

		//Gérer le contact avec un ennemi

		if (hit.collider.gameObject.tag == "Enemy") {
			Debug.Log ("Enemy Collide");
			RespawnPoint rp = hit.collider.GetComponent<RespawnPoint>();

			if (rp && niv.depart_donne) {
				if (rp.ennemyMobile) {
					// The health respawn point set here only survives while health.invincibility
					// is true, because the damage block below overwrites it otherwise.
					if(health.invincibility == false)
						health.respawnPoint = new Vector3(hit.collider.transform.position.x-5f, hit.collider.transform.position.y, transform.position.z);
				} else
					health.respawnPoint = new Vector3(rp.point.x, rp.point.y, transform.position.z);
				
				// In ligneDroite mode the respawn point keeps the player's current z. In other
				// modes whole positions are used.
				if (niv.ligneDroite) {
					if (rp.ennemyMobile)
						mop.respawnPoint = new Vector3 (hit.collider.transform.position.x - 5, hit.collider.transform.position.y, transform.position.z);
					else
						mop.respawnPoint = new Vector3 (rp.point.x, rp.point.y, transform.position.z);
				} else {
					if (rp.ennemyMobile)
						mop.respawnPoint = transform.position;
					else
						mop.respawnPoint = rp.point;
				}
				mop.respawn = true;
				mop.waitingTime = pe.kRecovery;
				if (rp.ennemyMobile)
					Destroy (hit.gameObject, 0);
			}

			var impact = hit.collider.GetComponent<impactPetard>();
			if (impact != null) {
				if (niv.depart_donne) {
					// The point goes to the solo player, or in multiplayer only to the player
					// whose nickname matches the impact's creator. impactPositif stops it being
					// counted twice.
					if (!RetainedUserPicksScript.Instance.multiplayerGame || PhotonNetwork.player.NickName.Equals(impact.createur)) {
						if (impact.impactPositif == false && impact.fromLevel == false) {
							niv.Cmd_commentaireNiveau ("You got 1 extra point !");
							GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerExtras> ().nbImpactPetard++; //incrémentation du score (pour google play game)
						}
						impact.impactPositif = true;
					}
				}

				// Touching an impact made by someone else sends one RPC to the other clients
				// naming the creator and the local player. impactPositif2 guards it so it is sent
				// once.
				if (RetainedUserPicksScript.Instance.multiplayerGame && gameObject.tag == "Player" && niv.depart_donne && !impact.createur.Equals(PhotonNetwork.player.NickName)) {
					if (!impact.impactPositif2) {
						GameObject.Find ("PUNManager").GetComponent<PhotonView> ().RPC ("impactPositifPetard", PhotonTargets.Others, impact.createur, PhotonNetwork.player.NickName);
					}
					impact.impactPositif2 = true;

				}
			}

			// Damage applies only when the player is not invincible. A mobile enemy is then
			// removed, and the respawn point goes 5 units behind the player along its forward
			// axis.
			if (rp && niv.depart_donne && !health.invincibility) {

				if (rp.ennemyMobile) {
					health.respawnPoint = transform.position - 5 * transform.forward;
					Destroy (hit.collider.gameObject);
				} else
					health.respawnPoint = rp.point;
				
				health.respawnRotation = gameObject.transform.rotation;
				health.Damage (1, transform.position);
			}

		}

	}
}
