/*
 * Spawns copies of enemy at its own position and rotation: one at Start, then one from FixedUpdate
 * each time intervaleCreation seconds have passed while it lies ahead of the player by less than
 * deltaXJoueur on x. When overrideTempsXxValues is set, each copy's RabbitScript gets temps and xx
 * before its Start runs.
 */
using System;
using UnityEngine;

public class RabbitGenerator : MonoBehaviour
{
	public UnityEngine.Object enemy;

	public float intervaleCreation;

	private float tempsCourant;

	private float deltaXJoueur = 500f;

	public Vector3 rotation;

	public float temps;

	public float xx;

	public bool overrideTempsXxValues;

	private bool creationEnCours;

	private GameObject joueur;

	private void Start()
	{
		creeRabbit();
	}

	private void creeRabbit()
	{
		if (!creationEnCours)
		{
			creationEnCours = true;
			GameObject rabbit = (GameObject)Instantiate(enemy, transform.position, Quaternion.Euler(rotation));
			if (overrideTempsXxValues)
			{
				rabbit.GetComponent<RabbitScript>().temps = temps;
				rabbit.GetComponent<RabbitScript>().xx = xx;
			}
			creationEnCours = false;
		}
	}

	private void FixedUpdate()
	{
		tempsCourant += Time.deltaTime;
		if (joueur == null)
		{
			joueur = GameObject.FindGameObjectWithTag("Player");
		}
		else if (tempsCourant > intervaleCreation && transform.position.x > joueur.transform.position.x && transform.position.x < joueur.transform.position.x + deltaXJoueur)
		{
			tempsCourant = 0f;
			creeRabbit();
		}
	}
}
