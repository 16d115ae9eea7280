using UnityEngine;

/// <summary>
/// Keeps this object on the enemy it was made with (EnemyGenerator sets aSuivre), and removes it
/// once that enemy is gone.
/// </summary>
public class FollowEnemy : MonoBehaviour
{
	public GameObject aSuivre;

	void Update()
	{
		if (aSuivre == null)
		{
			Destroy(gameObject);
			return;
		}

		transform.position = aSuivre.transform.position;
	}
}
