/*
 * Drives the multiplayer menu over Photon: it connects and joins the lobby, lists open rooms on
 * paged buttons, creates and joins rooms, fills the waiting-room panel and player slots, and
 * starts the race. A room carries its settings in its name as type;distance;creator
 * nickname;optional obs marker, and the listing, the waiting room and the race loader all split
 * that name on ';'. Photon callbacks drive the flow: connecting leads to OnConnectedToMaster,
 * which joins the lobby, and each room list update then refreshes the buttons. The master client
 * picks a 1 or 5 minute countdown and replays it to newcomers; when it runs out, the master closes
 * the room and has every client load the level by RPC.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Photon;
using System.Collections;
using System.Collections.Generic;

public class PUNMenu : PunBehaviour
{
	public Transform btStart;

	public Transform carPanel;
	public Transform nickPanel;
	public Transform racesPanel;
	public Transform roomWaintingPanel;

	public bool wantToLeaveRoom;
	public Sprite[] carTextures;
	public Sprite noCar;
	public Transform[] playerMenus;


	public InputField edtNickname;
	public Text messages;
	
	public Sprite[] trackTextures;
	public Transform[] trackButtons;
	public Image trackSprite;
	public Text textStartTime;

	public int startTimeIn;

	/// <summary>
	/// Objects instantiated into the waiting-room panel while inside a room;
	/// flushLobbyCreatedObjects destroys and forgets them when the room is left.
	/// </summary>
	private List<GameObject> lobbyCreatedObjects;

	public RoomJoiner[] roomsButton;
	/// <summary>
	/// Buttons currently showing a joinable room, rebuilt on each updateRoomsButtons call.
	/// </summary>
	private List<RoomJoiner> rooms = new List<RoomJoiner>();
	/// <summary>
	/// Zero-based page of the room list, 15 rooms per page; a page past the last room leaves every
	/// button blank and not joinable.
	/// </summary>
	public int selectedRoomsPage = 0;



	/// <summary>
	/// Slot tints: rose for human players and gris for slots filled by AI, both applied in
	/// UpdatePlayerList.
	/// </summary>
	public Color rose;
	public Color gris;


	/// <summary>
	/// Hides every player slot until UpdatePlayerList fills them, and creates the list that the
	/// room callbacks append to, which must exist before OnJoinedRoom runs.
	/// </summary>
	private void Start(){
		selectedRoomsPage = 0;
		lobbyCreatedObjects = new List<GameObject> ();
		for(int i=0; i < playerMenus.Length; i++){
			playerMenus [i].gameObject.SetActive(false);
		}
		Debug.Log ("Photon send Rate : " + PhotonNetwork.sendRate+" "+PhotonNetwork.sendRateOnSerialize);
	}



	public void afficheNextRooms(){
		selectedRoomsPage += 1;
		updateRoomsButtons ();
	}

	public void affichePreviousRooms(){
		if (selectedRoomsPage > 0) {
			selectedRoomsPage -= 1;
			updateRoomsButtons ();
		} else {
			return;
		}
	}

	/// <summary>
	/// Rebuilds the room buttons from Photon's cached room list in two passes: the first counts
	/// open rooms, and the second fills the buttons for the selected page. With no open room it
	/// leaves the buttons as they are; if the rooms panel is showing, it closes it and sends the
	/// player back to the selection panel with a message. Button indexing uses j % 15, so
	/// roomsButton needs at least 15 entries.
	/// </summary>
	public void updateRoomsButtons(){
		int numActiveRooms=0;
		int j=0;

		foreach(RoomInfo room in PhotonNetwork.GetRoomList()){
			if(room.IsOpen){
				numActiveRooms += 1;
			}
		}

		if(numActiveRooms==0){				//if no room active display "no room active and let create one"
			if (gameObject.GetComponent<MenuControl> ().isShowingMultiplayerRoomsPanel) {
				gameObject.GetComponent<MenuControl> ().hideMultiplayerRoomsPanel ();
				gameObject.GetComponent<MenuControl> ().showSelectionPanel ();
				gameObject.GetComponent<MenuControl> ().afficheInfo ("There is no open room currently. Please create your own one.", 3);
			}

		}else{
			rooms.Clear ();								//and then empty list

			// Every button is reset to blank and not joinable, so buttons past the last room on
			// this page do not keep a stale room.
			for (int i=0; i<roomsButton.Length; i++) {
				roomsButton[i].icone.sprite = roomsButton [i].transparent;
				roomsButton [i].texte.text = "";
				roomsButton [i].is_joinable = false;
			}

			j=0;
			foreach(RoomInfo room in PhotonNetwork.GetRoomList()){
				if(room.IsOpen){
					char[] delimiterChars = {';'};
					string[] infos = room.Name.Split (delimiterChars);

					// Names with fewer than three fields are skipped and do not advance j, so they
					// take no slot on any page.
					if (infos.Length >= 3){
						// A Track room flagged obs is shown as Steeple, both in its label and in
						// the icon picked below.
						if (infos.Length >= 4 && infos [3].Equals ("obs")) {
							if (infos [0].Equals ("Track")) {
								infos [0] = "Steeple";
							}
						}

						// j counts every listed open room, so page p shows rooms 15p to 15p+14 in
						// buttons 0..14.
						if (j/15 == selectedRoomsPage) {
							// Example: on page 1, the 17th listed room has j = 16; 16 / 15 = 1
							// matches the page, and 16 % 15 puts it in button 1.
							roomsButton [j % 15].RoomName = room.Name;

							// For a room named Track;100;Nick; with 2 of 6 players, the label
							// reads Nick on the first line and Track 100 (2/6) on the second.
							string roomText = infos [2] + "\n" + infos [0] + " " + infos [1] + " (" + room.PlayerCount + "/" + room.MaxPlayers + ")";

							roomsButton[j % 15].texte.text = roomText;			//we update text to the righ text

							rooms.Add (roomsButton[j % 15]);					//we add it into list
							roomsButton[j % 15].is_joinable = true;
							// Types outside these five keep the transparent sprite set during the
							// reset.
							switch(infos[0]){
							case  "Track" : 
								roomsButton[j % 15].icone.sprite = roomsButton[j % 15].track;
								break;
							case  "Steeple" : 
								roomsButton[j % 15].icone.sprite = roomsButton[j % 15].steeple;
								break;
							case  "Trail" : 
								roomsButton[j % 15].icone.sprite = roomsButton[j % 15].trail;
								break;
							case  "Castle" : 
								roomsButton[j % 15].icone.sprite = roomsButton[j % 15].castle;
								break;
							case  "Space" : 
								roomsButton[j % 15].icone.sprite = roomsButton[j % 15].space;
								break;
							}

						}

						j += 1;
					}
					
				}
			}
		}
	}


	/// <summary>
	/// Photon raises this whenever the lobby's room list changes, so the buttons follow the live
	/// list.
	/// </summary>
	public override void OnReceivedRoomListUpdate(){
		updateRoomsButtons ();
	}


	/// <summary>
	/// Sets the Photon nickname from the saved player choice, then reuses an existing connection or
	/// starts a new one. When already connected, it shows the rooms panel if the player is in the
	/// lobby; otherwise it joins the lobby and lets OnJoinedLobby show the panel.
	/// </summary>
	public void EnteredNickname(){
		Debug.Log ("Connecting to Arcade Fitness...");
		int numero = PlayerPrefs.GetInt ("selectedPlayer", 0);
		PhotonNetwork.player.NickName = Preferences.selectedPlayerToNom(numero);

		if (PhotonNetwork.connected) {
			Debug.Log ("Already Connected to Arcade Fitness...");
			if (PhotonNetwork.insideLobby) {
				gameObject.GetComponent<MenuControl> ().showMultiplayerRoomsPanel ();
			} else {
				PhotonNetwork.JoinLobby ();
			}
			return;
		}
		
		GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Connecting to Arcade Fitness...");
		// Photon keeps clients with different game version strings apart; success continues in
		// OnConnectedToMaster.
		PhotonNetwork.ConnectUsingSettings("v1.0");
	}

	public override void OnLeftRoom(){
		Debug.Log ("Room left, onLeftRoom called !!!");
		// This runs however the room was left, so the panel objects are cleared even when
		// ResetToMenu did not run.
		flushLobbyCreatedObjects ();
	}

	/// <summary>
	/// Both connection failure callbacks show the cause and take the interface back to the menu.
	/// </summary>
	public override void OnFailedToConnectToPhoton(DisconnectCause cause){
		GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Failed to connect to server. Cause : " + cause.ToString () + ". Please verify your web connection and check that UDP connection is not blocked by the router or firewall.");
		GameObject.Find ("Interface").GetComponent<MenuControl> ().backToMenu ();
	}

	public override void OnConnectionFail(DisconnectCause cause){
		GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Connection to server failed. Cause : " + cause.ToString ());
		GameObject.Find ("Interface").GetComponent<MenuControl> ().backToMenu ();
	}

	public override void OnConnectedToMaster(){
		PhotonNetwork.JoinLobby ();
	}

	/// <summary>
	/// Only the master client can choose the countdown. startTimeIn is kept so shareStartTime can
	/// repeat the choice to later joiners, and the RPC sent to All also runs on the master.
	/// </summary>
	public void onSet5MinStart(){
		if (PhotonNetwork.isMasterClient) {
			startTimeIn = 5;
			photonView.RPC ("set5MinStart", PhotonTargets.All);
		}
	}

	public void onSet1MinStart(){
		if (PhotonNetwork.isMasterClient) {
			startTimeIn = 1;
			photonView.RPC ("set1MinStart", PhotonTargets.All);
		}
	}

	/// <summary>
	/// Re-broadcasts the chosen countdown; while startTimeIn is still 0, nothing is sent. Each
	/// broadcast restarts the full countdown on every client.
	/// </summary>
	public void shareStartTime(){
		if (PhotonNetwork.isMasterClient) {

			switch (startTimeIn) {
			case 1:
				photonView.RPC ("set1MinStart", PhotonTargets.All); 
				break;
			case 5:
				photonView.RPC ("set5MinStart", PhotonTargets.All);
				break;
			default:
				break;
			}
		}
	}

	[PunRPC] void playerStillConnected(int num){
		Debug.Log ("Player "+num+" still connected");
	}

	/// <summary>
	/// Runs on every client and sets the countdown in seconds, here 300 and 60 in the 1 minute
	/// version, which FixedUpdate then ticks down.
	/// </summary>
	[PunRPC] void set5MinStart(){
		textStartTime.text = "Start < 5min";
		decompteRestant = 300;
		decompteEnCours = true;
	}

	[PunRPC] void set1MinStart(){
		textStartTime.text = "Start < 1min";
		decompteRestant = 60;
		decompteEnCours = true;
	}

	/// <summary>
	/// Turns off automatic cleanup of a leaving player's networked objects, makes sure the speed
	/// indicator panel is on and shows the room list. The message depends on wantToLeaveRoom, which
	/// ResetToMenu sets.
	/// </summary>
	public override void OnJoinedLobby(){
		PhotonNetwork.autoCleanUpPlayerObjects = false;

		if (!gameObject.GetComponent<MenuControl> ().SpeedIndicatorIsOn) {
			gameObject.GetComponent<MenuControl> ().ToggleSensorIndicatorPanel ();
		}

		gameObject.GetComponent<MenuControl> ().showMultiplayerRoomsPanel ();

		//si joueur venait de quitter une room : afficher "Room successfully left"
		if (wantToLeaveRoom) {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Room successfully left", 1f);
			wantToLeaveRoom = false;
		} else {	// sinon : afficher "Successfully connected !"
			GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Successfully connected!", 1f);
		}

		Debug.Log ("Connected to Arcade Fitness...");
	}
		

	/// <summary>
	/// Encodes the settings in the room name. For example, Track, 400, Nick with steeple on gives
	/// Track;400;Nick;obs, and with steeple off the name ends in ';' with an empty fourth field.
	/// </summary>
	public void CreateGame(){
		//allow max number of players
		RoomOptions roomOptions = new RoomOptions ();
		roomOptions.MaxPlayers = 6;
		// At most six players; the room's event cache is kept when a player leaves.
		roomOptions.CleanupCacheOnLeave = false;
		PhotonNetwork.CreateRoom(Preferences.Instance.levelType+";"+Preferences.Instance.levelDistance+";"+PhotonNetwork.player.NickName+";"+((Preferences.Instance.isSteeple)?"obs":""), roomOptions, TypedLobby.Default);
	}

	public override void OnPhotonCreateRoomFailed (object [] codeMessage){
		// Only a name clash is handled: "-2" is appended to playerName and CreateGame runs again.
		// Other error codes are ignored.
		if ((short)codeMessage [0] == ErrorCode.GameIdAlreadyExists) {
			PhotonNetwork.playerName += "-2";
			Debug.Log ("Error creating game");
			CreateGame ();
		}
	}

	private bool checkSameNameOnPlayersList(string name){
		// Only other players are compared, so the local player's own name never counts as a match.
		foreach (PhotonPlayer player in PhotonNetwork.otherPlayers) {
			if (player.NickName.Equals (name)) {
				return true;
			}
		}
		return false;
	}

	public void flushLobbyCreatedObjects(){
		foreach (GameObject go in lobbyCreatedObjects) {
			Destroy (go);
		}
		lobbyCreatedObjects.Clear ();
	}

	public override void OnJoinedRoom(){					//called when a room is successfully joined
		// If another player already uses the name, "-2" is appended until it is unique: Nick
		// becomes Nick-2, or Nick-2-2 if Nick-2 is also taken.
		if (checkSameNameOnPlayersList (PhotonNetwork.playerName)) {								//si deja utilisé
			string proposition = PhotonNetwork.playerName;			
			do{
				proposition += "-2";
			}while( checkSameNameOnPlayersList(proposition) );						//tant qu'il existe deja
			PhotonNetwork.playerName = proposition;							//on assigne celui
		} 

		// The slot comes from the player count at join time, and the nth player present passes n -
		// 1 to num2MultiplayerPosition.
		SetCustomProperties (PhotonNetwork.player, Preferences.Instance.joueurChoisi, Preferences.num2MultiplayerPosition (PhotonNetwork.playerList.Length - 1), PlayerPrefs.GetInt ("FitnessLevel", 3));

		char[] delimiterChars = {';'};
		string[] infos = PhotonNetwork.room.Name.Split (delimiterChars);

		if(infos.Length >= 4 && infos[3].Equals ("obs")){				//if landscape spectacular : we do not authorize track 100
			if (infos [0].Equals ("Track")) {
				infos [0] = "Steeple";
			}
		}

		// The prefab is "RoomEnv" plus the type field, so each level type needs a matching
		// resource. Every object created here is added to lobbyCreatedObjects so leaving destroys
		// it.
		GameObject typeSelect = GameObject.Instantiate (Resources.Load<GameObject> ("RoomEnv" + infos[0]));
		lobbyCreatedObjects.Add (typeSelect);
		if (infos.Length >= 3) {
			typeSelect.GetComponentInChildren<Text> ().text = infos [0];
		}
		typeSelect.transform.SetParent(roomWaintingPanel,false);

		GameObject distanceSelect = GameObject.Instantiate (Resources.Load<GameObject> ("RoomDstInfo"));
		lobbyCreatedObjects.Add (distanceSelect);
		if (infos.Length >= 3) {
			// In riding mode the label goes through running2CyclingDst, but the raw distance field
			// is what gets stored in levelDistance.
			if (!Preferences.Instance.ridingMode) {
				distanceSelect.GetComponentInChildren<Text> ().text = infos [1];
			} else {
				distanceSelect.GetComponentInChildren<Text> ().text = gameObject.GetComponent<NavigationMenuPrincipal> ().running2CyclingDst(infos [1]);
			}
			Preferences.Instance.levelDistance = infos [1];
		}

		distanceSelect.transform.SetParent(roomWaintingPanel,false);

		//instanciation des boutons start 5 min et 1 min
		majMultiplaterStartButtonColor();
		
		// display the infos for the select of station
		GameObject.Find ("Interface").GetComponent<MenuControl> ().showMultiplayerLobbyRoomPanel ();

		// if training mode is in the room : display training selector panel
		if(PlayerPrefs.GetInt("isTrainingModeOn", 1)==1){
			gameObject.GetComponent<MenuControl> ().showTrainingSelectorPanel ();
		}
	}

	/// <summary>
	/// The master client gets the two countdown buttons, tracked for destruction, and a blue play
	/// button; other clients get a grey one. It is called again on each disconnect, so a client
	/// that has become master then gets the buttons.
	/// </summary>
	public void majMultiplaterStartButtonColor(){
		if (PhotonNetwork.isMasterClient) {
			GameObject button5min = GameObject.Instantiate (Resources.Load<GameObject> ("StartIn5MinButton"));
			button5min.transform.SetParent (roomWaintingPanel, false);
			GameObject button1min = GameObject.Instantiate (Resources.Load<GameObject> ("StartIn1MinButton"));
			button1min.transform.SetParent (roomWaintingPanel, false);
			ColorBlock cb = multiplayerPlayButton.colors;
			cb.normalColor = Preferences.Instance.CouleurBleu;
			cb.highlightedColor = Preferences.Instance.CouleurBleuClair;
			cb.pressedColor = Preferences.Instance.CouleurBleu;
			multiplayerPlayButton.colors = cb;
			lobbyCreatedObjects.Add (button5min);
			lobbyCreatedObjects.Add (button1min);
		}else{
			ColorBlock cb = multiplayerPlayButton.colors;
			cb.normalColor = Color.grey;
			cb.highlightedColor = Color.grey;
			cb.pressedColor = Color.grey;
			multiplayerPlayButton.colors = cb;
		}
	}

	public override void OnCreatedRoom(){					//called when the creator of the room enter the room just created
		// The creator's properties are set here and again in OnJoinedRoom, which Photon also calls
		// for the room's creator.
		SetCustomProperties (PhotonNetwork.player, Preferences.Instance.joueurChoisi, Preferences.num2MultiplayerPosition (PhotonNetwork.playerList.Length - 1), PlayerPrefs.GetInt ("FitnessLevel", 3));
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer){			//called when a player connects by another device
		if (PhotonNetwork.isMasterClient) {
			// The master assigns the newcomer's slot only; the newcomer sets its own character and
			// fitness level in OnJoinedRoom.
			newPlayer.SetCustomProperties (new ExitGames.Client.Photon.Hashtable { { "spawn", Preferences.num2MultiplayerPosition (PhotonNetwork.playerList.Length - 1) } });
			// Repeats the chosen countdown so the newcomer sees it too.
			shareStartTime ();
		}
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer disconnetedPlayer){				//called when a player disconnects
		// The master renumbers the remaining players' slots from 0 in list order and keeps each
		// player's character and fitness level. The direct casts require every player to have set
		// character and fitlev.
		if (PhotonNetwork.isMasterClient) {
			int count = 0;
			foreach(PhotonPlayer player in PhotonNetwork.playerList){
				SetCustomProperties (player, (int)player.CustomProperties ["character"], Preferences.num2MultiplayerPosition( count++ ), (int)player.CustomProperties ["fitlev"]);
			}
		}

		majMultiplaterStartButtonColor ();
	}

	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps){
		UpdatePlayerList ();
	}


	/// <summary>
	/// Fills one slot per player in playerList order, then labels every remaining slot AI in grey.
	/// The local player's slot shows before its properties arrive, and other players' slots show
	/// once they have a character property. The index i addresses playerMenus directly, so there
	/// cannot be more players than slots.
	/// </summary>
	public void UpdatePlayerList(){
		Debug.Log ("updating");
		ClearPlayersGUI ();

		int i = 0;
		foreach (PhotonPlayer player in PhotonNetwork.playerList) {
			Transform view = playerMenus [i++];

			if (player == PhotonNetwork.player) {
				view.gameObject.SetActive (true);
				view.GetComponentInChildren<Text> ().text = player.NickName;

				view.GetComponent<Image> ().color = rose;
			}

			if (player.CustomProperties.ContainsKey ("character")) {
				view.gameObject.SetActive (true);
				view.GetComponentInChildren<Text> ().text = player.NickName;

				view.GetComponent<Image> ().color = rose;
			}
		}

		//ia will come after
		for (int e = i; e < playerMenus.Length; e++) {
			playerMenus [e].gameObject.SetActive (true);
			playerMenus [e].GetComponentInChildren<Text> ().text = "AI";

			playerMenus [e].GetComponent<Image> ().color = gris;
		}

	}


	/// <summary>
	/// Clears only the texts, inactive slots included; activation and colour are left to
	/// UpdatePlayerList.
	/// </summary>
	private void ClearPlayersGUI(){
		foreach (Transform view in playerMenus) {
			view.GetComponentInChildren<Text> (true).text = "";
		}
	}
		

	/// <summary>
	/// Republishes the chosen car and fitness level while keeping the slot already assigned;
	/// nothing is sent before a spawn property exists.
	/// </summary>
	public void multiplayerCharacterUpdate(){				//called when player changes color or name

		if (PhotonNetwork.player == null) {
			Debug.Log ("Player Null !!!");
		}

		//car color
		if(PhotonNetwork.player.CustomProperties.ContainsKey("spawn")){
			SetCustomProperties (PhotonNetwork.player, Preferences.Instance.joueurChoisi, (int)PhotonNetwork.player.CustomProperties ["spawn"], PlayerPrefs.GetInt ("FitnessLevel", 3));
		}
	}
		

	/// <summary>
	/// The loading panel guard makes repeated calls from button presses or the countdown load the
	/// race only once. The master closes the room so it drops out of the open-room lists, then
	/// tells every client to load.
	/// </summary>
	public void CallLoadRace(){
		//prevent call multiple times
		if (gameObject.GetComponent<MenuControl> ().isShowingLoadingGamePanel) {
			return;
		}

		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.room.IsOpen = false;
			photonView.RPC ("LoadRace", PhotonTargets.All);
		} else {
			gameObject.GetComponent<MenuControl> ().afficheInfo ("Only room creator can start the race", 2);
		}
	}

	[PunRPC]public void LoadRace(){
		gameObject.GetComponent<MenuControl> ().showLoadingGamePanel ();
		StartCoroutine ("LoadRaceDecale");
	}

	/// <summary>
	/// Waits 0.2 s, then loads the level named type plus distance, so a room Track;400;... loads
	/// Track400. The message queue is paused so no network messages are handled during the load;
	/// PUNMultiplayerManager.Start turns it back on.
	/// </summary>
	private IEnumerator LoadRaceDecale(){
		yield return new WaitForSeconds (0.2f);

		char[] delimiterChars = {';'};
		string[] niveauCharge = PhotonNetwork.room.Name.Split (delimiterChars);

		PhotonNetwork.isMessageQueueRunning = false;
		PhotonNetwork.LoadLevelAsync (niveauCharge [0] + niveauCharge [1]);
	}

	/// <summary>
	/// The three keys are always written together, and other code reads spawn, character and fitlev
	/// back with direct int casts.
	/// </summary>
	void SetCustomProperties(PhotonPlayer player, int car, int position, int fitlev){
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable {
			{ "spawn", position },
			{ "character", car },
			{ "fitlev", fitlev }
		};
		player.SetCustomProperties (properties);
	}

	/// <summary>
	/// wantToLeaveRoom is set before leaving so a later OnJoinedLobby shows the left-room message.
	/// The panel objects are destroyed at once rather than waiting for OnLeftRoom.
	/// </summary>
	public void ResetToMenu(){
		wantToLeaveRoom = true;
		flushLobbyCreatedObjects ();
		PhotonNetwork.LeaveRoom (true);
		PhotonNetwork.Disconnect ();

		gameObject.GetComponent<MenuControl> ().hideMultiplayerLobbyRoomPanel ();
		gameObject.GetComponent<MenuControl> ().hideMultiplayerRoomsPanel ();
	}

	/// <summary>
	/// Countdown state, in seconds, set by the set1MinStart and set5MinStart RPCs and run on each
	/// client.
	/// </summary>
	public bool decompteEnCours = false;
	public float decompteRestant = 0;


	/// <summary>
	/// Ticks the countdown by the fixed step. At zero, only the master clears the flag and calls
	/// CallLoadRace; other clients keep the flag set and wait for the LoadRace RPC.
	/// </summary>
	private void FixedUpdate(){
		if(decompteEnCours){
			if(decompteRestant > 0){
				decompteRestant -= Time.fixedDeltaTime;
				textStartTime.text = "Start in " + ((int)decompteRestant) + "s";
			}else{
				if (PhotonNetwork.isMasterClient) {
					decompteEnCours = false;
					CallLoadRace ();
				}
			}
		}
	}

	/// <summary>
	/// Recoloured by majMultiplaterStartButtonColor to show whether this client may start the race.
	/// </summary>
	public Button multiplayerPlayButton;
}
