/*
 * Pickup that counts a collected piece, plays optional effects and removes itself.
 */
using UnityEngine;

public class Coin : Collectable {

	public GameObject fx;
	public AudioClip sfx;

	public override void Effect(GameObject player)
	{
		if(player.tag.Equals("Player"))
		{
			// The total is kept on the shared Preferences instance, not on the player.
			Preferences.Instance.nbPieces++;
		}

		if(fx)
		{
			GameObject newfx = Instantiate(fx);
			newfx.transform.position = transform.position;
		}

		if(sfx != null)
		{
			// The clip is swapped on the one shared "Sound Handler" source, which replaces any
			// sound playing there.
			GameObject.Find ("Sound Handler").GetComponent<AudioSource>().clip = sfx;
			GameObject.Find ("Sound Handler").GetComponent<AudioSource> ().Play ();
		}

		// As with Heart, the parent is removed along with this pickup.
		Destroy (transform.parent.gameObject);
	}
}
