/*
 * Each time intervaleCreation seconds of physics steps have passed, spawns an enemy and a jumper
 * that follows it. Both appear at this object's position with the configured rotation, but only
 * while the Player-tagged object is within range behind the spawner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyGenerator : MonoBehaviour {
	

	private float deltaXJoueur = 250;
	public Object enemy;
	public Object jumper;

	public float intervaleCreation;
	private float tempsCourant;

	public Vector3 rotation;

	public float temps;
	public float xx;

	public bool overrideTempsXxValues;

	private bool enAttente= false;


	void Start() {
		enAttente = false;
	}

	void FixedUpdate() {
		tempsCourant = tempsCourant + Time.deltaTime;

		// The timer resets at every interval, whether or not anything spawns.
		if (tempsCourant > intervaleCreation) {
			tempsCourant = 0;

			GameObject newEnemy;
			GameObject player;

			player = GameObject.FindGameObjectWithTag ("Player");
			if (player != null) {
				// Spawns only when this x is more than 20 and less than 250 units past the
				// player's x. With the player at 100, that means between 120 and 350, both
				// excluded.
				if (!enAttente && transform.position.x - 20 > player.transform.position.x && transform.position.x < player.transform.position.x + deltaXJoueur) {
					newEnemy = (GameObject) Instantiate (enemy, transform.position, Quaternion.Euler(rotation));
					GameObject newJumper = (GameObject) Instantiate (jumper, transform.position, Quaternion.Euler(rotation));
					FollowEnemy follow = newJumper.GetComponent<FollowEnemy>();
					follow.aSuivre = newEnemy;

					// When this is set, the enemy's moveToStart takes this generator's temps and
					// xx in place of its own.
					if (overrideTempsXxValues) {

						newEnemy.GetComponent<moveToStart>().temps = temps;
						newEnemy.GetComponent<moveToStart>().xx = xx;

					}

				}
			}


		}
	}

	IEnumerator Attente(){
		yield return new WaitForSeconds (5);
		enAttente = false;

	}

	void Update(){
		
	}
}
