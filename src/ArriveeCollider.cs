/*
 * Records a player's finish when a collider with PlayerExtras enters this trigger, using the
 * Niveau found on "Parametres" at Start.
 */
using UnityEngine;

public class ArriveeCollider : MonoBehaviour {

    Niveau niv;

    void Start()
    {
        niv = GameObject.Find("Parametres").GetComponent<Niveau>();
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Arrivee joueur");

        PlayerExtras pExtra = other.GetComponent<PlayerExtras>();
        // Player numbers start at 1, hence index number - 1; the finJoueur check stops a repeat
        // entry from recording the finish again.
        if (pExtra != null && !niv.finJoueur[pExtra.number - 1])
        {
            niv.Cmd_arriveeJoueur(pExtra.number, niv.ftemps_course, false);
            niv.TableauJoueur[pExtra.number - 1].arrive = true;
            niv.finJoueur[pExtra.number - 1] = true;
        }        
    }
    
}
