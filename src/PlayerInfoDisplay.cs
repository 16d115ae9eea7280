using UnityEngine;

public class PlayerInfoDisplay : MonoBehaviour {

    // Reference du personnage que l'on ppasse en paramètre
    public Transform joueur;
}
