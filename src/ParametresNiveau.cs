using UnityEngine;
using UnityEngine.UI;

public class ParametresNiveau : MonoBehaviour {

    public float distancetour; // info de la Distance d'un tour
    public int num; // info du numéro de checkpoint de la ligne d'arrivée ( passable )
    /// <summary>
    /// Count of hurdles on the level.
    /// </summary>
    public int nbHaies;

}
