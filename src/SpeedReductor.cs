using UnityEngine;

/// <summary>
/// Trigger zone that slows any Player-tagged object entering it.
/// </summary>
public class SpeedReductor : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Assumes every Player-tagged collider carries PlayerExtras.
            collision.gameObject.GetComponent<PlayerExtras>().reduceSpeed();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
