/*
 * Handles a hedge obstacle. The first contact by a Player or OtherPlayers object sets the parent
 * Animator's contact flag and adds one to that player's nbContactHaie. After dureeBlocage seconds
 * (3 by default) it disables the hedge's BoxCollider. contactComptabilise makes any later
 * rigidbody collision or controller hit do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContactHaie : MonoBehaviour {


	public bool contactComptabilise = false;

	public float dureeBlocage = 3;

	public IEnumerator makeDisapearAfter(){

		yield return new WaitForSeconds (dureeBlocage);
		
		this.gameObject.GetComponent<BoxCollider> ().enabled = false;

	}

	void OnCollisionEnter(Collision C){

		if (C.gameObject.tag.Equals ("Player") || C.gameObject.tag.Equals ("OtherPlayers")) {

			if (!contactComptabilise) {

				Animator chAnimator = GetComponentInParent<Animator> ();

				chAnimator.SetBool ("contact", true);
				contactComptabilise = true;
				StartCoroutine (makeDisapearAfter ());

				C.transform.GetComponent<PlayerExtras> ().nbContactHaie++;
			}
		}
	}

	void OnControllerColliderHit(ControllerColliderHit hit){

		Debug.Log ("collider hit");

		// The tag checked here belongs to the object carrying the moving controller, not to this
		// hedge.
		if (hit.controller.gameObject.tag.Equals ("Player") || hit.controller.gameObject.tag.Equals ("OtherPlayers")) {

			if (!contactComptabilise) {

				Animator chAnimator = GetComponentInParent<Animator> ();

				chAnimator.SetBool ("contact", true);
				contactComptabilise = true;
				StartCoroutine (makeDisapearAfter ());

				hit.controller.transform.GetComponent<PlayerExtras> ().nbContactHaie++;
			}
		}
	}

}
