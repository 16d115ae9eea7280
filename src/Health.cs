using System.Collections;
using UnityEngine;

/// <summary>
/// The player's health. A hit takes health off and leaves the player invincible for its recovery
/// time (PlayerExtras.kRecovery), the time it stands still after the hit. At no health the player
/// dies: it is put back at respawnPoint facing respawnRotation, crashes for its recovery time, then
/// runs again with full health. Hearts heal up to healthMax.
/// </summary>
public class Health : MonoBehaviour
{
	public int healthMax = 3;
	public int currentHealth;
	public bool invincibility;

	// Where and how the player comes back after dying; ColliderManager sets them before each hit.
	public Vector3 respawnPoint;
	public Quaternion respawnRotation;

	private PlayerExtras pe;

	void Awake()
	{
		currentHealth = healthMax;
		respawnPoint = transform.position;
		respawnRotation = transform.rotation;
		pe = GetComponent<PlayerExtras>();
	}

	public void Heal(int value)
	{
		currentHealth = Mathf.Min(currentHealth + value, healthMax);
	}

	/// <summary>
	/// A hit from the given position (TriggerDamage); it counts as any other hit.
	/// </summary>
	public void Damage(int damage, Vector3 position)
	{
		Damage(damage);
	}

	/// <summary>
	/// Nothing happens while invincible.
	/// </summary>
	public void Damage(int damage)
	{
		if (invincibility)
		{
			return;
		}

		currentHealth -= damage;

		if (currentHealth <= 0)
		{
			Dead();
		}
		else
		{
			StartCoroutine(Invincible());
		}
	}

	/// <summary>
	/// Also called on the body PlayerExtras.onRespawnPlayer has just made at the respawn point,
	/// which waits there (pretACourir false) until its recovery time is over.
	/// </summary>
	public void Dead()
	{
		currentHealth = 0;
		invincibility = true;
		transform.position = respawnPoint;
		transform.rotation = respawnRotation;
		pe.pretACourir = false;
		pe.getKilled();
		StartCoroutine(Respawn());
	}

	IEnumerator Invincible()
	{
		invincibility = true;
		yield return new WaitForSeconds(pe.kRecovery);
		invincibility = false;
	}

	IEnumerator Respawn()
	{
		yield return new WaitForSeconds(pe.kRecovery);
		currentHealth = healthMax;
		pe.pretACourir = true;
		invincibility = false;
	}
}
