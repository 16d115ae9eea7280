/*
 * Shrinks the object's scale by a factor of 1.8 at Start when shouldRescaleLevel allows it.
 */
using UnityEngine;

public class RescaleCharacter : MonoBehaviour
{
    private void Start()
    {
		if (Preferences.shouldRescaleLevel())
		{
			transform.localScale /= 1.8f;
		}
	}
}
