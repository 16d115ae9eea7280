/*
 * Damages a "Player"-tagged collider when it enters this trigger.
 */
using UnityEngine;

public class TriggerDamage : MonoBehaviour 
{

	public int damage = 5;
	public bool instaKill;

	void OnTriggerEnter(Collider C)
	{
		if (C.transform.tag == "Player")
        {
			
			int _damage = damage;

			if(instaKill) {
				// Instant kill deals exactly the remaining health. At 7 health, the damage is 7.
				_damage = C.GetComponent<Health>().currentHealth;
			}
				
			C.GetComponent<Health>().Damage(_damage);
        }
    }

}
