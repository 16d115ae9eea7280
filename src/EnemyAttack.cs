/*
 * Sets the Animator's enemyProche flag while a Player or OtherPlayers object is inside the
 * trigger.
 */
using UnityEngine;

public class EnemyAttack : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "OtherPlayers") {
			this.gameObject.GetComponent<Animator> ().SetBool ("enemyProche", true);
		}
	}

	/// <summary>
	/// Any one such object leaving clears the flag, even if another is still inside.
	/// </summary>
	void OnTriggerExit(Collider collision){
		if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "OtherPlayers") {
			this.gameObject.GetComponent<Animator> ().SetBool ("enemyProche", false);
		}
	}

	void FixedUpdate () {
		
	}

	void Update(){
		
	}
}
