/*
 * Trigger zone that, when a Player-tagged object whose strideType is 8 or 9 enters, passes its
 * value as trainer resistance.
 */
using UnityEngine;

public class VariateurResistance : MonoBehaviour
{

    public float value;

    private void OnTriggerEnter(Collider collision)
    {
       if (collision.gameObject.tag == "Player")
        {
            if (collision.gameObject.GetComponent<ANT_Mobile_Stride_HR>().strideType == 8 || collision.gameObject.GetComponent<ANT_Mobile_Stride_HR>().strideType == 9)
            {
               collision.gameObject.GetComponent<ANT_Mobile_Stride_HR>().setTrainerResistanceValue(value);
            }
        }
    }

}
