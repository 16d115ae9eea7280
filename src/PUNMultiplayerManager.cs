/*
 * Runs the multiplayer start of a race scene: each client spawns its own networked player from the
 * spawn and character properties set in the menu, and the master then measures start delays before
 * launching the race. masterStartChrono asks every client, through the server, for half its ping
 * in seconds, and the replies fill decalageDeparts by player number. Once every player has replied
 * or 25 s have passed, FixedUpdate has the master broadcast the six delays with forceStartChrono.
 * That call creates the AI players, gives each client its own delay and forces the start.
 * Firecracker spawns and hit scores also travel through its RPCs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PUNMultiplayerManager : Photon.PunBehaviour {
	/// <summary>
	/// Start sets this to the most recently started instance.
	/// </summary>
	public static PUNMultiplayerManager instance;

	public int loadedPlayers = 0;
	public Transform[] spawnPos;

	public int playerNumber;

	// when navigation start : each player add his percieved delay compare to the server
	private int nbReponseJoueursStart = 0;				//number of players which have answer
	private bool ordreDepartDonne = false;
	/// <summary>
	/// One delay per player number 1 to 6, stored at index number - 1, in seconds.
	/// </summary>
	public float[] decalageDeparts;			// array will all the delay of all players 

	private float t0;			//time when the maser send the start orders
	private float t1;			//time when the client receive the update of chrono

	Niveau _niv;
	MainMenuControl _menu;

	/// <summary>
	/// Restarts the message queue that the menu paused before loading. In a multiplayer game it
	/// spawns the local player and sets t0 to -1, which keeps FixedUpdate from starting the race
	/// until masterStartChrono sets t0.
	/// </summary>
	void Start(){
		instance = this;
		decalageDeparts = new float[6];
		for(int i=0; i<decalageDeparts.Length; i++){
			decalageDeparts [i] = 0;
		}

		PhotonNetwork.isMessageQueueRunning = true;

		if (RetainedUserPicksScript.Instance.multiplayerGame) {
			CreatePlayer ();
			photonView.RPC ("ConfirmLoad", PhotonTargets.All);

			nbReponseJoueursStart=0;
			t0 = -1;
			ordreDepartDonne = false;
		}

		_niv = GameObject.Find ("Parametres").GetComponent<Niveau> ();
		_menu = GameObject.Find ("Interface").GetComponent<MainMenuControl> ();
	}

	void FixedUpdate(){
		if (_menu == null) {
			_menu = GameObject.Find ("Interface").GetComponent<MainMenuControl> ();
		}

		// t0 becomes positive only on the master after masterStartChrono, and ordreDepartDonne
		// makes the start order go out once.
		if(RetainedUserPicksScript.Instance.multiplayerGame && t0 > 0 && (!ordreDepartDonne)){
			// Example: with 4 players the start goes out on the 4th reply, the master's own
			// included, or 25 s after the request if a reply is missing; missing entries stay 0.
			if (Time.realtimeSinceStartup - t0 > 25.0f || nbReponseJoueursStart == PhotonNetwork.playerList.Length) {
				ordreDepartDonne = true;
				masterStartChronoApresCalculDecalage ();
			}
		}
	}

	[PunRPC]
	public void ConfirmLoad(){
		// Every client counts each confirmation it receives, its own included.
		loadedPlayers++;
	}

	private void CheckCountdown(){
	}

	/// <summary>
	/// The six delays go as separate float arguments through the server to all clients, the master
	/// included.
	/// </summary>
	public void masterStartChronoApresCalculDecalage(){
		if (PhotonNetwork.isMasterClient) {
			Debug.Log ("masterstartchrono apres calcul decalage");
			photonView.RPC ("forceStartChrono", PhotonTargets.AllViaServer, decalageDeparts [0], decalageDeparts [1], decalageDeparts [2], decalageDeparts [3],
				decalageDeparts [4], decalageDeparts [5]);
		}
	}

	[PunRPC]
	public void impactPositifPetard(string createur, string touche){
		// Only the client whose nickname matches the creator scores the point; other clients
		// ignore the call.
		if(PhotonNetwork.player.NickName.Equals (createur)){
			_niv.Cmd_commentaireNiveau (touche + " has been touched, you got 1 extra point !");
			GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerExtras>().nbImpactPetard ++;
		}
	}

	[PunRPC]
	public void instanciePetard(Vector3 position, string createur, int id, Quaternion rotation){
		GameObject petard = GameObject.Instantiate (Resources.Load<GameObject> ("Petard"), position, rotation);
		petard.GetComponent<Petard> ().createur = createur;
		// Uses the view ID chosen by the sender, so the copies on all clients share one PhotonView
		// identity.
		petard.GetComponent<PhotonView> ().viewID = id;
	}

	public void masterStartChrono(){
		if(PhotonNetwork.isMasterClient){
			t0 = Time.realtimeSinceStartup;
			t1 = Time.realtimeSinceStartup;

			//envoi demande calcul decalage		
			photonView.RPC("calculDecalageDepart", PhotonTargets.AllViaServer);
		}
	}

	[PunRPC]
	public void calculDecalageDepart(){
		if (PhotonNetwork.isMasterClient) {
			t1 = Time.realtimeSinceStartup;

			//ajouter moitie temps du ping a decalage depart
			decalageDeparts [GameObject.FindWithTag ("Player").GetComponent<PlayerExtras> ().number - 1] = PhotonNetwork.GetPing () / 2000.0f;
			nbReponseJoueursStart += 1;
			Debug.Log ("decalage depart master client : " + decalageDeparts [GameObject.FindWithTag ("Player").GetComponent<PlayerExtras> ().number - 1]);
		} else {
			Debug.Log ("envoi reponse decalage depart : ");

			//ajouter moitie temps du ping a decalage depart
			float decalage = PhotonNetwork.GetPing () / 2000.0f;
			//send back response
			photonView.RPC ("reponseDecalageDepart", PhotonTargets.AllViaServer, GameObject.FindWithTag ("Player").GetComponent<PlayerExtras> ().number, decalage);
		}
	}

	[PunRPC]
	public void reponseDecalageDepart(int numero, float decalage){
		if (PhotonNetwork.isMasterClient) {
			// Player numbers outside 1 to 6 are dropped and not counted.
			if (numero < 1 || numero > decalageDeparts.Length) {
				return;
			}
			//delay of start for player
			decalageDeparts [numero - 1] = decalage;
			nbReponseJoueursStart += 1;
			Debug.Log ("response decalage depart : " + decalageDeparts [numero - 1]);
		}
	}
		
	[PunRPC]
	public void forceStartChrono(float dec0, float dec1, float dec2, float dec3, float dec4, float dec5){
		decalageDeparts [0] = dec0;
		decalageDeparts [1] = dec1;
		decalageDeparts [2] = dec2;
		decalageDeparts [3] = dec3;
		decalageDeparts [4] = dec4;
		decalageDeparts [5] = dec5;

		_niv.MultiplayerCreateAIPlayers ();

		// Each client picks its own delay by player number; any other number leaves decalageDepart
		// unchanged.
		switch (GameObject.FindWithTag ("Player").GetComponent<PlayerExtras> ().number) {
		case 1: _niv.decalageDepart = dec0; break;
		case 2: _niv.decalageDepart = dec1; break;
		case 3: _niv.decalageDepart = dec2; break;
		case 4: _niv.decalageDepart = dec3; break;
		case 5: _niv.decalageDepart = dec4; break;
		case 6: _niv.decalageDepart = dec5; break;
		default:
		break;
		}

		_niv.force_depart = true;
	}

	/// <summary>
	/// Needs the spawn and character properties set before the scene loads. The spawn index picks a
	/// waypoint whose first target is the start point. The prefab number adds nbCharacters in
	/// riding mode, plus 14 except on Castle and on Space at 400 or 1000. For example, character 2
	/// on Track, not riding, spawns Player16.
	/// </summary>
	private void CreatePlayer() {
		int spawnNum = (int)PhotonNetwork.player.CustomProperties ["spawn"];
		playerNumber = (int)PhotonNetwork.player.CustomProperties ["character"];

		if (_niv == null) {
			_niv = GameObject.Find ("Parametres").GetComponent<Niveau> ();
		}
		Transform startPoint = _niv.waypoints [spawnNum].targets [0];
		int decalageMonture = 0;
		if (Preferences.Instance.ridingMode) {
			decalageMonture = Preferences.Instance.nbCharacters;
		}

		if ( Preferences.Instance.levelType=="Castle" || (Preferences.Instance.levelType=="Space" && (Preferences.Instance.levelDistance=="400" || Preferences.Instance.levelDistance=="1000"))) {
			PhotonNetwork.Instantiate ("Player" + (decalageMonture + playerNumber), startPoint.position, startPoint.rotation, 0);
		} else {
			PhotonNetwork.Instantiate ("Player" + (14 + decalageMonture + playerNumber), startPoint.position, startPoint.rotation, 0);
		}
	}

	[PunRPC]
	public void StartCountdown(double startTimestamp){
		Debug.Log ("Countdown");
	}


	public override void OnPhotonPlayerDisconnected (PhotonPlayer disconnetedPlayer) {
		Debug.Log (disconnetedPlayer.NickName + " disconnected...");
		_menu.afficherInGameInfo (disconnetedPlayer.NickName + " disconnected...");
	}

}
