/*
 * Attached to each networked runner, this component sets up the player when it spawns and keeps
 * remote copies in line with their owners. In a multiplayer game, Start registers the instance in
 * Niveau.TableauJoueur at the index given by the owner's "spawn" custom property. For the local
 * player it then hooks up the camera, HUD, level and mobile input. For remote copies it retags the
 * object, disables local-only components and labels it with the owner's name and level.
 * OnPhotonSerializeView sends the owner's path state and receives it on the other side.
 * FixedUpdate then steers each remote copy by adjusting its path speed toward an extrapolated
 * distance, and snaps it into place when it drifts too far.
 */
using UnityEngine;
using TMPro;

public class NetworkPlayer : Photon.PunBehaviour
{
    /// <summary>
    /// Last position received from the owner; FixedUpdate teleports the remote copy here once it
    /// drifts more than 10 units away in the x-z plane.
    /// </summary>
    private Vector3 correctPlayerPos;
    public Vector3 currentVelocity;
    private CharacterController _controller;
    private float updateTime;
    /// <summary>
    /// The same MoveOnPath3 component as mop, but fetched in Awake so it is also set outside
    /// multiplayer; mop is only assigned in Start when multiplayer is on.
    /// </summary>
    private MoveOnPath3 moveOnPath;

    public GameObject titre;
    public TextMeshPro text1;
    public TextMeshPro text2;

    private float converge_multiplayer = 0.2f;
    private float kp_erreur = 0.4f;


    /// <summary>
    /// On the owner this is copied from mop.sensDirect just before sending; on a remote copy it
    /// holds the last received direction, which FixedUpdate compares with the local path direction.
    /// </summary>
    private bool isSensDirect;

    //Différentes variables pour les prédictions
    private PlayerExtras pe;
    private MoveOnPath3 mop;
    private Animator _anim;
    private PUNMultiplayerManager _punManager;
    private PlayerExtras _localPe;
    /// <summary>
    /// Waypoint index received from the owner, applied through mop.ChangementWaypoint only when the
    /// remote copy is snapped.
    /// </summary>
    private int currentWaypoint;

    public float ySpeed;
    public Vector3 _velocity;

    /// <summary>
    /// Path parameter received with currentWaypoint; copied into mop.ti and used for the facing
    /// direction only on a snap.
    /// </summary>
    private float ti;


    private const float DELTAX_MAX = 70;
    private const float DELTAY_MAX = 10;
    private const float DELTA_MAX_MULTI = 10;

    /// <summary>
    /// Set by the first received packet and never cleared, so the speed correction runs on every
    /// FixedUpdate once any data has arrived.
    /// </summary>
    private bool newPlayerPos;

    Vector3 lastPredictedPos;
    Vector3 lastPredictedDir;

    float velocityMagnitude;
    float ka;
    float pente;
    float theta;
    float oldPente;
    float receivedSpeed;

    public bool jumpInMultiplayer;

    public float dist;
    public float distProj;

    /// <summary>
    /// These three fields form the baseline for extrapolation: the distance and sender race time of
    /// the newest packet, and the speed derived from the last two packets.
    /// </summary>
    public float lastKnownDst;
    public float timeLastData;
    public float estimatedSpeed;

    public float erreur;

    void Awake()
    {
        moveOnPath = GetComponent<MoveOnPath3>();
    }


    // Use this for initialization
    void Start()
    {
        ySpeed = 0.0f;
        oldPente = 0f;
        pente = 0f;
        ka = 1.0f;
        theta = 0f;
        dist = 0f;
        distProj = 0f;
        // Outside a multiplayer game none of the cached components are fetched, so pe, mop,
        // _controller and _anim stay null.
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            pe = GetComponent<PlayerExtras>();
            mop = GetComponent<MoveOnPath3>();
            _controller = GetComponent<CharacterController>();
            _anim = GetComponent<Animator>();
            _punManager = GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>();
            isSensDirect = true;


            if (photonView.isMine)
            {
                gameObject.layer = 2;//IgnoreRaycast
                // The spawn property is a 0-based slot in TableauJoueur, while player numbers are
                // 1-based, hence setNumber(myPlayerNumber + 1); joueurParNumero relies on the same
                // offset.
                int myPlayerNumber = (int)photonView.owner.CustomProperties["spawn"];

                GameObject.Find("Player Camera").GetComponent<SmoothFollow2D>().target = this.transform; 
                GameObject.Find("BandeauBas").GetComponent<InfoJoueursRace>().joueurLocal = this.transform;
                GameObject.Find("Parametres").GetComponent<Niveau>().joueurLocal = this.gameObject;
                GameObject.Find("Mobile Canvas").GetComponent<MobileInput>().input = this.gameObject;

                pe.nom = PhotonNetwork.playerName;
                pe.setNumber(myPlayerNumber + 1);

                GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[myPlayerNumber] = GetComponent<PlayerExtras>();
                // nbJoueurs is incremented once per player instance that starts, both the local
                // one here and each remote one below.
                GameObject.Find("Parametres").GetComponent<Niveau>().nbJoueurs++;
                if (titre != null)
                {
                    titre.SetActive(false);
                }
                if (text1 != null)
                {
                    text1.text = PhotonNetwork.playerName;
                }
                if (text2 != null)
                {
                    text2.text = PhotonNetwork.playerName;
                }

            }
            else
            {
                // After retagging, the remote copies no longer carry the tag that FixedUpdate
                // searches for when it looks up _localPe.
                gameObject.tag = "OtherPlayers";
                int playerNumber = (int)photonView.owner.CustomProperties["spawn"];
                int otherPlayerChar = (int)photonView.owner.CustomProperties["character"];
                int otherPlayerLevel = (int)photonView.owner.CustomProperties["fitlev"];

                GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[playerNumber] = GetComponent<PlayerExtras>();
                GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[playerNumber].setNumber(playerNumber + 1);
                GameObject.Find("Parametres").GetComponent<Niveau>().finJoueur[playerNumber] = false;
                GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[playerNumber].rang = 1;
                


                GameObject.Find("Parametres").GetComponent<Niveau>().nbJoueurs++;

                GetComponent<PlayerExtras>().nom = photonView.owner.NickName;
                GetComponent<PlayerExtras>().setNumber(playerNumber + 1);

                // These components are turned off on remote copies, so they run only on the
                // instance this client owns.
                GetComponent<ANT_Mobile_Stride_HR>().enabled = false;
                GetComponent<FlicButtonClic>().enabled = false;
                GetComponent<StravaMailService>().enabled = false;
                GetComponent<sauvegarderFIT>().enabled = false;




                if (text1 != null)
                {
                    // Remote labels show the owner's "fitlev" property before the nickname, for
                    // example "3 Runner".
                    text1.text = otherPlayerLevel.ToString() + " " + photonView.owner.NickName;
                }
                if (text2 != null)
                {
                    text2.text = otherPlayerLevel.ToString() + " " + photonView.owner.NickName;
                }
            }

            Dreamteck.Splines.SplineFollower follower;
            follower = GameObject.Find("Parametres").GetComponent<Dreamteck.Splines.SplineFollower>();

            // When Parametres carries a SplineFollower, Niveau.CopyFollower receives both that
            // follower and this player object.
            if (follower != null) {
                GameObject.Find ("Parametres").GetComponent<Niveau> ().CopyFollower (follower, gameObject);
			}

        }
       

    }
   

    //Appelée côté serveur
    [PunRPC]
    public void arriveeJoueur(int num, float temps)
    {
        // Forwards the finish of player num with time temps to Niveau, passing true as the third
        // argument.
        GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_arriveeJoueur(num, temps,true);

    }

    [PunRPC]
    public void MoveLeft(int num)
    {
        // The call is ignored when num is the local player's own number. _localPe is only filled
        // lazily in FixedUpdate.
        if (_localPe.number != num)
        {
            PlayerExtras joueur = joueurParNumero(num);
            if (joueur != null)
            {
                joueur.moveLeft();
            }
        }
    }

    [PunRPC]
    public void MoveRight(int num)
    {
        if (_localPe.number != num)
        {
            PlayerExtras joueur = joueurParNumero(num);
            if (joueur != null)
            {
                joueur.moveRight();
            }
        }
    }

    /// <summary>
    /// Converts a 1-based player number to its TableauJoueur slot, so num 3 reads index 2; it
    /// returns null for a missing array or a number below 1 or above the array length.
    /// </summary>
    private PlayerExtras joueurParNumero(int num)
    {
        PlayerExtras[] joueurs = mop._niveau.TableauJoueur;
        if (joueurs == null || num < 1 || num > joueurs.Length)
        {
            return null;
        }
        return joueurs[num - 1];
    }



    private void FixedUpdate()
    {
        // These lookups are repeated each tick until they succeed, so they also cover objects that
        // did not exist yet when Start ran.
        if(_punManager ==null)
        {
            _punManager = GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>();
        }

        if (_localPe == null)
        {
            _localPe = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>();
        }

        // Only remote copies are steered here; the owner's instance is moved by its own path and
        // input code.
        if (!photonView.isMine)
        {
            mop.isOtherNetworkPlayer = true;
            mop.joueurLocal = false;

            // When the received direction differs from the local path direction, pe.onDemiTour is
            // called to turn the copy around.
            if((isSensDirect && !moveOnPath.sensDirect) || (!isSensDirect && moveOnPath.sensDirect))
            {
                pe.onDemiTour();
            }

            if (newPlayerPos)
            {
                // The owner's distance is extrapolated to the local race time. For example,
                // lastKnownDst 100 at sender time 50, local race time 51 and estimatedSpeed 4 give
                // dstCorrected 104.
                float dstCorrected = lastKnownDst + (mop._niveau.ftemps_course - timeLastData) * estimatedSpeed;
                // The error sign depends on the direction, so a positive error always means the
                // copy should speed up. Forward example: dstCorrected 104 and distanceParcourue
                // 102 give erreur 2, so a receivedSpeed of 4 becomes 4 + 0.4 * 2 = 4.8, kept
                // within 0 to 20.
                if (!mop.sensDirect)
                {
                    erreur = pe.distanceParcourue - dstCorrected;
                    mop.speed = Mathf.Clamp(receivedSpeed + kp_erreur * erreur, 0.0f, 20.0f);
                }
                else
                {
                    erreur = dstCorrected - pe.distanceParcourue;
                    mop.speed = Mathf.Clamp(receivedSpeed + kp_erreur * erreur, 0.0f, 20.0f);

                }
                // A received jump is replayed once and the flag is cleared, so the same packet
                // cannot trigger it again.
                if (jumpInMultiplayer)
                {
                    jumpInMultiplayer = false;
                    pe.onJump();
                }
                // This compares the squared horizontal distance with 100, which means a drift of
                // more than 10 units ignoring height; for example, a gap of 8 in x and 7 in z
                // gives 113 and forces a snap.
                if((correctPlayerPos.x - transform.position.x)* (correctPlayerPos.x - transform.position.x) + (correctPlayerPos.z - transform.position.z) * (correctPlayerPos.z - transform.position.z) > 100f)
                {
                    transform.position = correctPlayerPos;
                    mop.ti = ti;
                    mop.ChangementWaypoint(currentWaypoint);
                    transform.rotation = Quaternion.LookRotation(mop.GetDirection(ti));

                    // After the snap, only the time elapsed since the packet, multiplied by
                    // estimatedSpeed, remains as error, with the sign set by the direction as
                    // above.
                    if (!mop.sensDirect)
                    {
                        erreur = -(mop._niveau.ftemps_course - timeLastData) * estimatedSpeed;
                    }else
                    {
                        erreur = (mop._niveau.ftemps_course - timeLastData) * estimatedSpeed;
                    }
                    mop.speed = Mathf.Clamp(receivedSpeed + kp_erreur * erreur, 0.0f, 20.0f);
                }
            }
        }
    }

    /// <summary>
    /// Fields are read back in exactly the order they are written, with matching types. Adding,
    /// removing or reordering a field on one side only would shift every later value.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

        if (stream.isWriting)
        {
            //nous devons envoyer le mouvement de nos joueurs
            isSensDirect = mop.sensDirect;

            stream.SendNext(transform.position);
            stream.SendNext(isSensDirect);
            stream.SendNext(mop.currentWaypoint);
            stream.SendNext(mop.ti);
            stream.SendNext(mop.speed);
            stream.SendNext(mop.jumpInMultiplayer);
            stream.SendNext(pe.distanceParcourue);
            stream.SendNext(mop._niveau.ftemps_course);
            stream.SendNext(mop.follower != null?mop.follower.result.percent:0);
            // The jump flag is sent once and then cleared, so each jump goes out in a single
            // packet.
            mop.jumpInMultiplayer = false;

        }
        else
        {
            //pouvons utiliser ces informations pour mettre à jour les autres joueurs
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            isSensDirect = (bool)stream.ReceiveNext();
            currentWaypoint = (int)stream.ReceiveNext();
            ti = (float)stream.ReceiveNext();
            receivedSpeed = (float)stream.ReceiveNext();
            
            jumpInMultiplayer = (bool)stream.ReceiveNext();
            dist = (float)stream.ReceiveNext();
            float senderRaceTime = (float)stream.ReceiveNext();
            // The spline percentage is applied straight to the remote copy's path, without the
            // sequencing check below.
            mop.percentSpline = (double)stream.ReceiveNext();
            // Only packets with a newer sender race time update the baseline, which also prevents
            // a division by zero. Example: dist 120 at time 52 after 100 at time 50 gives
            // estimatedSpeed 10 and a deltaTime of 2.
            if(senderRaceTime> timeLastData) {
                mop.deltaTime = senderRaceTime - timeLastData;
                estimatedSpeed = (dist - lastKnownDst) / (senderRaceTime - timeLastData);
                timeLastData = senderRaceTime;
                lastKnownDst = dist;
            }else
            {
                Debug.Log("Donnees pas dans bon ordre");
            }
            // Stamps the local real time of the latest packet, including packets that arrive out
            // of order.
            updateTime = Time.realtimeSinceStartup;
            newPlayerPos = true;
        }
    }




}
