/*
 * Holds one runner's race state in a Photon-networked race: speed, endurance and recovery factors,
 * progress, ranking and counters, plus the handlers that buttons and pickups call. setNumber
 * applies the shirt, helmet and bib visuals for a runner number and, for the newer character rig,
 * calls setPlayerParameters to pick a speed factor; Start then randomises the factors. Each
 * FixedUpdate measures the gap to the nearest networked rival, turns it into the drafting factor
 * kAero through getKaero, and refreshes the displayed and averaged speeds. Boosts, knock-outs and
 * falls change kSpeed directly, and coroutines undo the timed ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class PlayerExtras : Photon.PunBehaviour
{
    /// <summary>
    /// Runner number, 1-based: it is used as index number-1 into finJoueur and into the shirts and
    /// helmets arrays.
    /// </summary>
    public int number;
    /// <summary>
    /// Speed multiplier, changed in place by reduceSpeed (-0.1 once), powerBoost (+0.15 for 30 s)
    /// and getKilled (0 for kRecovery seconds).
    /// </summary>
    public float kSpeed;
    /// <summary>
    /// Seconds that getKilled holds kSpeed at zero; the same value is passed to the menu's
    /// dead-bonus display.
    /// </summary>
    public float kRecovery;
    public float kJump;
    public float kMasse = 1f;
    /// <summary>
    /// Scaled by a random 0.95–1.05 in Start and raised by 0.075 on each enduranceBoost.
    /// </summary>
    public float kEndurance;
    public float yTitre;
    public int rang;
    public bool abandon;
    public bool pretACourir = true;
    public bool arrive;
    public float ftempsFinal;// Temps de l'athlète à la fin de la course

    public float tempsCourse;// Temps en cours de course de l'athlete  
    public int classementFinal;
    public string nom;
    public string id;
    public GameObject petard;
    public bool sensDirect=true;
    public int nbImpactPetard;
    public int nbRabbitCatched;
    public float tempsAttente;
    public float jumpFactor = 1;
    public float timeLastPetard;
    /// <summary>
    /// Latch that lets reduceSpeed apply its penalty only once per runner instance.
    /// </summary>
    public bool speedAlreadyReduced;
    public float maxHeight;
    /// <summary>
    /// Overwritten each FixedUpdate; it holds 100 when no rival qualifies in getDistanceNextPlayer.
    /// </summary>
    public float distanceNextPlayer = 11;
    /// <summary>
    /// Drafting factor from getKaero; it is 1 when no rival is close enough.
    /// </summary>
    public float kAero = 1f;
    public int nbContactHaie;
    public MoveOnPath3 mop;
    /// <summary>
    /// Stays -1 until ten one-second speed samples have been collected.
    /// </summary>
    public float averageSpeed = -1f;
    public MainMenuControl mmc;

    // Distance parcourue par le joueur
    public float distanceParcourue;
    /// <summary>
    /// kSpeed saved by getKilled so getKilledEnd can put it back.
    /// </summary>
    private float oldkSpeed;
    public float virtualSpeed;
    private float prevDist;
    /// <summary>
    /// Countdown in seconds between virtual speed samples.
    /// </summary>
    private float _timer;
    /// <summary>
    /// Sum and count of the stride speed samples in the current ten-sample window.
    /// </summary>
    private float totalSpeed;
    private int averageTimer;
    public Material[] shirts;
    public SkinnedMeshRenderer shirtRenderer;
    public Material[] helmets;
    public MeshRenderer helmetRenderer;
    public bool test = false;
    /// <summary>
    /// Real-time stamps of the last left and right lane changes; zero means no pending tap for the
    /// turn-around gesture.
    /// </summary>
    private float timeLeftLineChange;
    private float timeRightLineChange;
    /// <summary>
    /// Selects the material slot layout used by setNumber.
    /// </summary>
    public bool isNewCharacterType = false;
    public TMP_Text[] dossards;

    /// <summary>
    /// Picks a speed factor from fixed tables: the "Player"-tagged runner uses the chosen character
    /// index, any other runner its own number, and indices outside the table keep 1. AI runners
    /// also get a name and a random spread; for example, number 2 gives 0.85 times a value in
    /// 0.92–1.08, so 0.782 to 0.918.
    /// </summary>
    public void setPlayerParameters(int playerNumber) { 

        float coefSpeed=1;

        if (tag == "Player")
        {
            switch (Preferences.Instance.joueurChoisi)
            {
                case 0:
                    coefSpeed = 1f;
                    //pas de changement de vitesse si c'est le joueur.
                    break;
                case 1:
                    coefSpeed = 1.09f;
                    break;
                case 2:
                    coefSpeed = 1.01f;
                    break;
                case 3:
                    coefSpeed = 1.04f;
                    break;
                case 4:
                    coefSpeed = 0.98f;
                    break;
                case 5:
                    coefSpeed = 0.85f;
                    break;
                case 6:
                    coefSpeed = 1.06f;
                    break;
            }
        }
        else
        {
            switch (playerNumber)
            {
                case 1:
                    coefSpeed = 1.04f;
                    break;
                case 2:
                    coefSpeed = 0.85f;
                    break;
                case 3:
                    coefSpeed = 1f;
                    break;
                case 4:
                    coefSpeed = 1.09f;
                    break;
                case 5:
                    coefSpeed = 1.01f;
                    break;
                case 6:
                    coefSpeed = 0.98f;
                    break;
            }
        }

        if (tag != "Player")
        {
            nom = "AI Player " + playerNumber;
            kSpeed = Random.Range(.92f, 1.08f)*coefSpeed;
        }
        else
        {
            // The player takes the table value as is, though Start may still scale it.
            kSpeed = coefSpeed;
        }
    }

    /// <summary>
    /// Expects playerNumber of at least 1, because only the upper bounds of shirts and helmets are
    /// checked. The material arrays are copied, edited and reassigned, since Unity's
    /// renderer.materials hands back a copy. The new rig puts the shirt in slot 0 and the helmet in
    /// slot 2 of the shirt renderer; the old rig uses shirt slot 1 and a separate helmet renderer.
    /// </summary>
    public void setNumber(int playerNumber)
    {
        Debug.Log("Player set number");
        if (isNewCharacterType)
        {
            if (playerNumber - 1 < shirts.Length)
            {
                var m = shirtRenderer.materials;
                m[0] = shirts[playerNumber - 1];
                shirtRenderer.materials = m;
            }
            number = playerNumber;

            if (playerNumber - 1 < helmets.Length)
            {
                var m = shirtRenderer.materials;
                m[2] = helmets[playerNumber - 1];
                shirtRenderer.materials = m;
            }
        }
        else {
            if (playerNumber - 1 < shirts.Length)
            {
                var m = shirtRenderer.materials;
                m[1] = shirts[playerNumber - 1];
                shirtRenderer.materials = m;
            }
            number = playerNumber;

            if (playerNumber - 1 < helmets.Length)
            {
                var m = helmetRenderer.materials;
                m[0] = helmets[playerNumber - 1];
                helmetRenderer.materials = m;
            }
        }
        // copyPlayerExtra calls this before it copies kSpeed, so the copied speed replaces the one
        // picked here.
        if (isNewCharacterType)
        {
            setPlayerParameters(playerNumber);
        }

        for (int i = 0; i < dossards.Length; i++)
        {


            dossards[i].SetText(playerNumber.ToString(), true);

        }
    }

    void Awake()
    {
        sensDirect = true;
    }

    /// <summary>
    /// Returns the smallest gap (their distance minus ours) among remote network runners that are
    /// less than 2 behind, or 100 outside multiplayer or when none qualifies. For example, rivals
    /// at +5 and -1 give -1.
    /// </summary>
    float getDistanceNextPlayer()
    {
        float dst = 100;
        
            if (RetainedUserPicksScript.Instance.multiplayerGame && mop !=null && mop._niveau != null && mop._niveau.TableauJoueur != null)
            {
                for (int i = 0; i < mop._niveau.nbJoueurs; i++)
                {
                    if (mop._niveau.TableauJoueur[i] != null && (mop._niveau.TableauJoueur[i].distanceParcourue > distanceParcourue - 2) && (mop._niveau.TableauJoueur[i].mop!=null) && mop._niveau.TableauJoueur[i].mop.isOtherNetworkPlayer && ( mop._niveau.TableauJoueur[i].distanceParcourue - distanceParcourue < dst))
                    {
                        dst = mop._niveau.TableauJoueur[i].distanceParcourue - distanceParcourue;
                    }
                }
            }
        return dst;
    }

    /// <summary>
    /// Maps the gap to a factor. Above 20, or at -2 and below, it is 1. Between -2 and 2 it is
    /// 0.88. From 2 to 3 it falls linearly from 0.88 toward 0.75. From 3 on it rises from about
    /// 0.794 and is capped at 0.999; for example, gap 10 gives 0.75 + 10/17 × 0.25 ≈ 0.897.
    /// </summary>
    float getKaero(float dst)
    {
        float maxDist = 20;

        // This local shadows the field; FixedUpdate stores the returned value in the field.
        float kAero = 1;

        if (dst > maxDist)
        {
            return kAero;
        }
        if (dst <= -2)
        {
            return kAero;
        }

        if (dst < 2)
            return kAero = 0.88f;

        if (dst >= 2 && dst < 3)
            kAero = 0.75f + (3 - dst) * 0.13f;
        else
            kAero = Mathf.Clamp(0.75f + dst / (maxDist - 3) * (0.25f), 0, 0.999f);
        
        return kAero;
    }

    // Use this for initialization
    void Start()
    {
        rang = 0;
        arrive = false;
        sensDirect = true;
        // Applies to every runner whenever the chosen character index is not 0, multiplying
        // whatever kSpeed holds at that moment.
        if (Preferences.Instance.joueurChoisi != 0)
        {
            kSpeed = Random.Range(.92f, 1.08f) * kSpeed;
        }
        kEndurance = Random.Range(.95f, 1.05f) * kEndurance;
        nbImpactPetard = 0;
        mop = GetComponent<MoveOnPath3>();
        // Needs a scene object named "Interface" that carries MainMenuControl; many handlers below
        // dereference mmc without a check.
        mmc = GameObject.Find("Interface").GetComponent<MainMenuControl>();
    }

    /// <summary>
    /// The penalty is permanent: unlike the boost, no coroutine restores it.
    /// </summary>
    public void reduceSpeed()
    {
        if (!speedAlreadyReduced)
        {
            speedAlreadyReduced = true;
            kSpeed -= 0.1f;
            if (mmc != null)
            {
                mmc.afficherInGameInfo("Speed reduced due to falling",3f);
            }
        }
    }

    public void onScreenPetard()
    {
        // Ignored while the stride component reports moonRunTrouve.
        if (!GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve)
        {
            onPetard();
        }
    }

    public void onPetard()
    {
        cacheAideBoutons();
        // Requires a bomb in stock, 10 real-time seconds since the last one, a started race, no
        // open menu and this runner not yet finished.
        if (Preferences.Instance.nbBombes > 0 && Time.realtimeSinceStartup - timeLastPetard > 10 && mop._niveau.depart_donne && !mmc.affichageMenuEnCours() && !mop._niveau.finJoueur[number-1])
        {
            Preferences.Instance.nbBombes--;
            timeLastPetard = Time.realtimeSinceStartup;

            // In multiplayer every client spawns the firecracker through an RPC that carries the
            // position 1.5 above the runner, the nickname and a freshly allocated view id; solo
            // play instantiates it locally.
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {

                int vuePetardId = PhotonNetwork.AllocateViewID();
                GameObject.Find("PUNManager").GetComponent<PhotonView>().RPC("instanciePetard",PhotonTargets.All, new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z), PhotonNetwork.player.NickName, vuePetardId, transform.rotation);

                
            }
            else {
                Instantiate(petard, new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z), transform.rotation);
            }

        }
    }



    /// <summary>
    /// Boosts stack: each call schedules its own -0.15 after 30 s of scaled time, so overlapping
    /// boosts add up and then unwind one by one.
    /// </summary>
    public void powerBoost()
    {
        kSpeed += 0.15f;

        if (mmc)
        {
            mmc.boostBonus(true);
        }

        StartCoroutine(powerBoostEnd());
    }

    IEnumerator powerBoostEnd()
    {
        yield return new WaitForSeconds(30);
        kSpeed -= 0.15f;
    }


    public void enduranceBoost()
    {
        kEndurance += 0.075f;
        if (mop!=null && mop._niveau != null)
        {
            mop._niveau.Cmd_commentaireNiveau("Endurance regenerate");
        }
    }

    public void coin()
    {
        Preferences.Instance.nbPieces += 2;

        if (mop != null && mop._niveau != null)
        {
            mop._niveau.Cmd_commentaireNiveau("Got 2 coins");
        }
    }

    /// <summary>
    /// Restores the saved value rather than adding back, so any change made to kSpeed during the
    /// wait is overwritten when it ends.
    /// </summary>
    public void getKilled()
    {
        oldkSpeed = kSpeed;
        kSpeed = 0;
        if (mmc!=null)
        {
            mmc.deadBonusFunct(true,kRecovery);
        }
        StartCoroutine(getKilledEnd());
    }

    IEnumerator getKilledEnd()
    {
        yield return new WaitForSeconds(kRecovery);
        kSpeed = oldkSpeed;
    }

    public void onDemiTour()
    {
        cacheAideBoutons();
        if (mop._niveau.depart_donne && !mmc.affichageMenuEnCours() && !mop._niveau.finJoueur[number - 1])
        {
            mop.demitour();
        }
    }

    public void onJump()
    {
        if (mop!=null && !mmc.affichageMenuEnCours())
        {
            // Only raises the jump flag on MoveOnPath3; requires mmc to be set.
            mop.jump = true;
        }
    }

    public void cacheAideBoutons()
    {
        // Acts only while the "firstJumpDone" preference is still 0.
        if (PlayerPrefs.GetInt("firstJumpDone", 0) == 0)
        {
            GameObject.Find("Interface").GetComponentInChildren<AfficheBouton>().onTouchButton();
        }
    }

    /// <summary>
    /// Copies only the listed fields; others, such as kMasse, kAero, distanceParcourue and
    /// nbContactHaie, keep the destination's values. setNumber must run first so that the kSpeed it
    /// may pick is then replaced.
    /// </summary>
    public static void copyPlayerExtra(PlayerExtras source,PlayerExtras dest)
    {
        dest.setNumber(source.number);
        dest.kSpeed=source.kSpeed;
        dest.kRecovery=source.kRecovery;
        dest.kJump=source.kJump;
        dest.kEndurance=source.kEndurance;
        dest.yTitre=source.yTitre;
        dest.rang=source.rang;
        dest.abandon=source.abandon;
        dest.pretACourir=source.pretACourir;
        dest.arrive=source.arrive;
        dest.ftempsFinal=source.ftempsFinal;
        dest.tempsCourse=source.tempsCourse;
        dest.classementFinal=source.classementFinal;
        dest.nom=source.nom;
        dest.id=source.id;
        dest.petard=source.petard;
        dest.sensDirect=source.sensDirect;
        dest.nbImpactPetard=source.nbImpactPetard;
        dest.nbRabbitCatched=source.nbRabbitCatched;
    }

    /// <summary>
    /// Spawns the chosen character prefab at the respawn point, puts it in slot 0 of the runner
    /// table, copies this runner's state, points the camera at it, marks it not ready, calls Dead
    /// on its Health and destroys this object.
    /// </summary>
    public void onRespawnPlayer(Vector3 respawnPoint)
    {
        Niveau niv = GameObject.Find("Parametres").GetComponent<Niveau>();

        niv.joueurLocal= Instantiate(niv.playerPrefabs[Preferences.Instance.joueurChoisi], respawnPoint, Quaternion.identity);

        niv.TableauJoueur[0] = niv.joueurLocal.GetComponent<PlayerExtras>();
        PlayerExtras newPlayerExtra= niv.joueurLocal.GetComponent<PlayerExtras>();

        copyPlayerExtra(this, newPlayerExtra);

        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow2D>().target = niv.joueurLocal.transform;

        newPlayerExtra.pretACourir = false;
        niv.joueurLocal.GetComponent<Health>().Dead();

        Destroy(gameObject);
    }

    /// <summary>
    /// About once per second, the distance covered since the last sample is divided by 1.2 in
    /// riding mode or 3 otherwise, then multiplied by 3.6. For example, 10 covered in normal mode
    /// gives 10/3 × 3.6 = 12. On the eleventh tick the ten stride samples are averaged, the window
    /// restarts, and that tick's sample opens the new window.
    /// </summary>
    void calculateVirtualSpeed()
    {
        if (_timer <= 0)
        {
            _timer = 1;
            virtualSpeed = Mathf.Abs(distanceParcourue - prevDist) / (Preferences.Instance.ridingMode? 1.2f:3) * 3.6f;
            prevDist = distanceParcourue;
            if (averageTimer >= 10)
            {
                averageSpeed = totalSpeed / averageTimer;
                averageTimer = 0;
                totalSpeed = 0;
            }
            averageTimer++;
            if (mop != null && mop._antStride != null)
                totalSpeed += mop._antStride.valeurSpeed;
        }
        else
        {
            _timer -= Time.deltaTime;
        }
    }

    public void moveRight()
    {
        // Lane numbers run from 0 to 5; in the direct direction, "right" moves toward lower
        // numbers, and the mapping flips when running the other way.
        ChangeLine chl = GetComponent<ChangeLine>();

        if (mop._niveau.depart_donne && !arrive && chl)
        {
            timeRightLineChange = Time.realtimeSinceStartup;
            if (mop.sensDirect && chl.num > 0)
            {
                chl.sens = -1;
            }
            if (!mop.sensDirect && chl.num < 5)
            {
                chl.sens = 1;
            }

            // A right tap within 2 s after a left tap triggers the turn-around and clears both
            // stamps, so a third tap does not retrigger it.
            if (timeRightLineChange - timeLeftLineChange  < 2f && timeLeftLineChange>0 && timeRightLineChange > 0)
            {
                onDemiTour();
                timeLeftLineChange = 0;
                timeRightLineChange = 0;
            }

            // Only the owner of the photon view sends the buffered RPC, so late joiners also
            // replay the lane change.
            if (RetainedUserPicksScript.Instance.multiplayerGame && photonView.isMine)
            {
                GetComponent<PhotonView>().RPC("MoveRight", PhotonTargets.AllBuffered, number);
            }
        }
    }

    public void moveLeft()
    {
        ChangeLine chl = GetComponent<ChangeLine>();

        // Mirror of moveRight: a left tap within 2 s after a right tap turns the runner around.
        if (mop._niveau.depart_donne && !arrive && chl)
        {
            timeLeftLineChange = Time.realtimeSinceStartup;
            if (mop.sensDirect && chl.num < 5)
            {
                chl.sens = 1;
            }
            if (!mop.sensDirect && chl.num > 0)
            {
                chl.sens = -1;
            }

            if (timeLeftLineChange - timeRightLineChange < 2f && timeLeftLineChange > 0 && timeRightLineChange > 0)
            {
                onDemiTour();
                timeLeftLineChange = 0;
                timeRightLineChange = 0;
            }

            if (RetainedUserPicksScript.Instance.multiplayerGame && photonView.isMine)
            {
                GetComponent<PhotonView>().RPC("MoveLeft", PhotonTargets.AllBuffered, number);
            }

        }
    }

    void FixedUpdate()
    {
        // The gap must be computed before kAero, which derives from it.
        distanceNextPlayer = getDistanceNextPlayer();
        kAero = getKaero(distanceNextPlayer);

        calculateVirtualSpeed();

        // One-shot trigger that fires a boost and a knock-out together, then clears itself.
        if (test)
        {
            test = false;
            powerBoost();
            getKilled();
        }
    }
}
