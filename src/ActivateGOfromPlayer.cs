/*
 * Hides the referenced object at Start, shows it while a collider tagged Player is inside this
 * trigger, and hides it again when that collider leaves.
 */
using UnityEngine;

public class ActivateGOfromPlayer : MonoBehaviour
{
    public GameObject Object;

	void Start ()
    {
        Object.SetActive(false);
    }
	

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Object.SetActive(true);      
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Object.SetActive(false);
        }
    }
}
