/*
 * Holds a respawn position; for a mobile enemy, Start sets it 5 units lower on x than the object.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
	public Vector3 point;

	public bool ennemyMobile;
	private void Start()
	{
		if (ennemyMobile)
		{
			point = new Vector3(transform.position.x - 5f, transform.position.y, transform.position.z);
		}
	}

	private void OnCollisionEnter(Collision C)
	{
	}
}
