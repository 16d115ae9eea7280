/*
 * Pickup that heals the player only when the player is below maximum health.
 */
using UnityEngine;

public class Heart : Collectable 
{
	public int value = 1;
	public GameObject fx;
	public AudioClip sfx;

	public override void Effect(GameObject player)
	{

		// At full health nothing happens and the heart stays in the scene.
		if(player.GetComponent<Health>().currentHealth < player.GetComponent<Health>().healthMax)
		{
			if(fx)
			{
				GameObject newfx = Instantiate(fx);
				newfx.transform.position = transform.position;
			}

			if(sfx != null)
			{
				GameObject.Find ("Sound Handler").GetComponent<AudioSource>().clip = sfx;
				GameObject.Find ("Sound Handler").GetComponent<AudioSource> ().Play ();
			}

			player.GetComponent<Health> ().Heal (value);

			// The parent object is destroyed, so the heart must sit under a parent in the
			// hierarchy.
			Destroy(transform.parent.gameObject);
		}
	}
}
