/*
 * Moves a rabbit along x away from its spawn and back. It runs xx units toward lower x over 2 *
 * temps seconds, turns once when the player's trigger touches it, and returns faster. It is
 * destroyed on reaching either end, or on solid contact with the player after the start, which may
 * score it.
 */
using System;
using UnityEngine;

public class RabbitScript : MonoBehaviour
{
	public float xx = 400f;

	public float temps = 60f;

	public float x0;

	public float x0ini;

	public float xfin;

	private bool demitoureffectue;

	public bool impactPositif;

	private float vitesse;

	private void Start()
	{
		x0 = transform.position.x;
		x0ini = x0;
		vitesse = xx / (2f * temps);
		iTween.MoveTo(gameObject, iTween.Hash("x", x0 - xx, "time", 2f * temps, "easeType", "linear"));
	}

	private void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.tag == "Player" && !demitoureffectue)
		{
			demitoureffectue = true;
			demitour();
		}
	}

	private void demitour()
	{
		GetComponent<Animator>().SetBool("demitour", true);
		x0 = transform.position.x;
		// Return time is the distance covered so far divided by xx, times temps, so the return
		// speed is xx / temps, twice the outbound speed; e.g. turned 200 in with the defaults, it
		// takes 30 back. The target sits 1 past x0ini so that the FixedUpdate check x > x0ini
		// fires before the tween ends.
		iTween.MoveTo(gameObject, iTween.Hash("x", x0ini + 1f, "time", (x0ini - x0) / xx * temps, "easeType", "linear"));
		// iTween RotateBy amounts are fractions of a full turn, so 0.5 turns the rabbit half
		// around.
		iTween.RotateBy(gameObject, iTween.Hash("y", 0.5f, "time", 0.2f, "easeType", "linear"));
		GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("Follow the rabbit...");
	}

	private void OnTriggerExit(Collider collision)
	{
		if (collision.gameObject.tag != "Player")
		{
			_ = collision.gameObject.tag == "OtherPlayers";
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		// In riding mode the player collider sits on a child, so the tag is read from the parent,
		// if there is one.
		bool contactJoueur = ((!Preferences.Instance.ridingMode) ? (collision.gameObject.tag == "Player" && GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne) : (collision.transform.parent != null && collision.transform.parent.gameObject.tag.Equals("Player") && GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne));
		if (contactJoueur)
		{
			if (!impactPositif)
			{
				int nbRabbitMax = GameObject.Find("Parametres").GetComponent<Niveau>().nbRabbitMax;
				if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbRabbitCatched < nbRabbitMax)
				{
					GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("You catched the rabbit : 2 extra point !");
					GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbRabbitCatched++;
				}
			}
			impactPositif = true;
			Destroy(gameObject);
		}
	}

	private void FixedUpdate()
	{
		if (transform.position.x < x0ini - xx + 1f)
		{
			Destroy(gameObject);
		}
		if (transform.position.x > x0ini)
		{
			Destroy(gameObject);
		}
	}
}
