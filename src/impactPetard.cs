/*
 * Handles collisions of this object, but only after the level's depart_donne flag is set. Hitting
 * an OtherPlayers object in a solo game, or when the local player is createur, shows a level
 * comment and raises the local nbImpactPetard once. Touching the local player in a multiplayer
 * game when someone else is createur sends one impactPositifPetard RPC to other clients with both
 * nicknames.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System;
using Photon;

public class impactPetard : Photon.PunBehaviour
{
    public bool impactPositif = false;
    public bool impactPositif2 = false;
    public string createur;
    public bool fromLevel;
    // Start is called before the first frame update
    void Start()
    {
        impactPositif = false;
    }

    private void OnCollisionEnter(Collision collision)
    {

        if (collision.gameObject.tag == "OtherPlayers" && GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
        {
            if (!(RetainedUserPicksScript.Instance.multiplayerGame) || PhotonNetwork.player.NickName.Equals(createur))
            {
                // A fromLevel object still sets the latch without adding a point, so a later hit
                // by it adds nothing either.
                if (!impactPositif && !fromLevel)
                {
                    Debug.Log(fromLevel);
                    GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("You got 1 extra point !");

                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbImpactPetard++;
                }
                impactPositif = true;
            }


        }

        if ((RetainedUserPicksScript.Instance.multiplayerGame) && (collision.gameObject.tag == "Player") && (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne))
        {
            if (!createur.Equals(PhotonNetwork.player.NickName))
            {
                if (!impactPositif2)
                {
                    GameObject.Find("PUNManager").GetComponent<PhotonView>().RPC("impactPositifPetard", PhotonTargets.Others, createur, PhotonNetwork.player.NickName);
                }
                impactPositif2 = true;
            }

        }


    }
}
