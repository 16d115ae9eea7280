using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dreamteck.Splines;

/// <summary>
/// Race controller, on the object "Parametres" of every race scene beside NiveauGoogle. It holds
/// the level data set in the scene, puts the racers on their start slots, gives the start at the
/// first sensor reading (or at the synchronised start online), counts the race time, follows the
/// ranks, records each finish once and ends the race for the local player.
/// </summary>
public class Niveau : MonoBehaviour {

	// ---- Données du niveau (réglées dans la scène) ----

	public int numero;						// numéro du niveau, même numérotation que Preferences.numNiveauToNom (Track 1-8, Steeple 9-16, Trail 17-24, Castle 25-32, Space 33-40)
	public Chemin[] waypoints;				// un couloir par place de départ
	public float distanceEntreWaypoints;	// 0 : l'écart est pris entre les waypoints eux-mêmes
	public bool routeElevee;
	public bool ligneDroite;
	public float distanceEntreJoueurs = -1f;	// -1 : écart par défaut entre les couloirs
	public float distanceTour;				// longueur d'un tour, en unités du monde (3 par mètre de course)
	public int nbHaies;
	public GameObject haies;				// les haies d'une piste (Track) : montrées et comptées en steeple seulement
	public int nbRabbitMax;
	public GameObject[] playerPrefabs;		// un prefab par personnage (Preferences.joueurChoisi)
	public float decalageDepart;			// délai réseau de ce joueur au départ synchronisé
	public Text texteResultats;				// résultats du joueur local, dans le panneau de fin

	// ---- État de la course ----

	public bool depart_donne;
	public bool force_depart;				// départ synchronisé reçu (PUNMultiplayerManager.forceStartChrono)
	public bool footpodConnected;
	public float ftemps_course;				// secondes de course, 0 avant le départ
	public PlayerExtras[] TableauJoueur;	// les coureurs par place de départ
	public int nbJoueurs;
	public GameObject joueurLocal;
	public bool[] finJoueur;
	public float[] tempsFinaux;
	public bool sceneresultats;				// le joueur local a fini : les résultats sont affichés

	// IA de la scène qui attendent une place libre (course en ligne)
	private List<PlayerExtras> iaEnAttente = new List<PlayerExtras>();
	// produit des réductions de vitesse déjà appliquées aux IA
	private float diviseurVitesseIA = 1f;

	private MainMenuControl _mmc;

	void Awake () {
		// Une place par couloir : les tableaux existent avant que NetworkPlayer n'y inscrive les joueurs
		TableauJoueur = new PlayerExtras[waypoints.Length];
		finJoueur = new bool[waypoints.Length];
		tempsFinaux = new float[waypoints.Length];
	}

	void Start () {
		depart_donne = false;
		force_depart = false;
		footpodConnected = false;
		sceneresultats = false;
		ftemps_course = 0f;

		_mmc = GameObject.Find ("Interface").GetComponent<MainMenuControl> ();

		// Le steeple se court sur la piste avec ses haies (Preferences.isSteeple, choisi au menu ou par la salle en ligne)
		if (haies != null && !Preferences.Instance.isSteeple) {
			haies.SetActive (false);
			nbHaies = 0;
		}

		// Les IA de la scène ; les coureurs en réseau (NetworkPlayer) n'en font pas partie
		List<PlayerExtras> ia = new List<PlayerExtras> ();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag ("OtherPlayers")) {
			if (go.GetComponent<NetworkPlayer> () == null && go.GetComponent<PlayerExtras> () != null) {
				ia.Add (go.GetComponent<PlayerExtras> ());
			}
		}

		if (RetainedUserPicksScript.Instance.multiplayerGame) {
			// En ligne, les joueurs viennent de PUNMultiplayerManager et s'inscrivent eux-mêmes ;
			// les IA attendent le départ pour prendre les places restées libres
			foreach (PlayerExtras pe in ia) {
				pe.gameObject.SetActive (false);
				iaEnAttente.Add (pe);
			}
			return;
		}

		// Course solo : le personnage choisi prend la première place
		int place = 0;
		Transform depart = waypoints [place].targets [0];
		joueurLocal = Instantiate (playerPrefabs [Preferences.Instance.joueurChoisi], depart.position, depart.rotation);
		PlayerExtras peLocal = joueurLocal.GetComponent<PlayerExtras> ();
		peLocal.setNumber (place + 1);
		peLocal.setPlayerParameters (place + 1);
		TableauJoueur [place] = peLocal;
		finJoueur [place] = false;
		nbJoueurs = 1;

		// Sur un niveau à spline, le joueur suit la même spline que le modèle de Parametres
		SplineFollower follower = GetComponent<SplineFollower> ();
		if (follower != null) {
			CopyFollower (follower, joueurLocal);
		}

		// Les IA prennent les autres places
		iaEnAttente.AddRange (ia);
		placerIA ();
	}

	void FixedUpdate () {
		if (!depart_donne) {
			return;
		}

		ftemps_course += Time.deltaTime;
		majClassement ();
	}

	/// <summary>
	/// Rank during the race: those who finished keep their final rank, the others come after them in
	/// the order of the distance covered.
	/// </summary>
	void majClassement () {
		int nbArrives = 0;
		for (int i = 0; i < TableauJoueur.Length; i++) {
			if (TableauJoueur [i] != null && finJoueur [i]) {
				nbArrives++;
			}
		}

		for (int i = 0; i < TableauJoueur.Length; i++) {
			PlayerExtras pe = TableauJoueur [i];
			if (pe == null) {
				continue;
			}
			if (finJoueur [i]) {
				pe.rang = pe.classementFinal;
				continue;
			}
			int rang = nbArrives + 1;
			for (int j = 0; j < TableauJoueur.Length; j++) {
				if (j != i && TableauJoueur [j] != null && !finJoueur [j] && TableauJoueur [j].distanceParcourue > pe.distanceParcourue) {
					rang++;
				}
			}
			pe.rang = rang;
		}
	}

	/// <summary>
	/// First reading of the local sensor (ANT_Mobile_Stride_HR), or the synchronised start once
	/// force_depart is set. Online, the master's first call only asks PUNMultiplayerManager for the
	/// synchronised start; the race starts on every client when force_depart comes back.
	/// </summary>
	public void onFootpodConnected () {
		if (RetainedUserPicksScript.Instance.multiplayerGame && !force_depart) {
			if (PhotonNetwork.isMasterClient) {
				GameObject.Find ("PUNManager").GetComponent<PUNMultiplayerManager> ().masterStartChrono ();
			}
			return;
		}

		// le départ n'est donné qu'une fois
		if (depart_donne) {
			return;
		}
		footpodConnected = true;
		depart_donne = true;
		// le temps déjà écoulé depuis l'ordre de départ (0 en solo)
		ftemps_course = decalageDepart;
		Debug.Log ("Depart donne, decalage : " + decalageDepart);
	}

	/// <summary>
	/// Online: the AI racers of the scene take the slots that no player holds.
	/// </summary>
	public void MultiplayerCreateAIPlayers () {
		placerIA ();
	}

	void placerIA () {
		for (int i = 0; i < TableauJoueur.Length && iaEnAttente.Count > 0; i++) {
			if (TableauJoueur [i] != null) {
				continue;
			}
			PlayerExtras ia = iaEnAttente [0];
			iaEnAttente.RemoveAt (0);

			ia.setNumber (i + 1);
			ia.setPlayerParameters (i + 1);
			ia.kSpeed /= diviseurVitesseIA;
			TableauJoueur [i] = ia;
			finJoueur [i] = false;
			nbJoueurs++;
			ia.gameObject.SetActive (true);
		}

		// plus de place : les IA restantes ne courent pas
		foreach (PlayerExtras ia in iaEnAttente) {
			Destroy (ia.gameObject);
		}
		iaEnAttente.Clear ();
	}

	/// <summary>
	/// Records a finish once: time, final rank, and for the local player the end of the race.
	/// fromNetwork is true when another client sent it (NetworkPlayer.arriveeJoueur).
	/// </summary>
	public void Cmd_arriveeJoueur (int num, float temps, bool fromNetwork) {
		int i = num - 1;
		if (finJoueur [i]) {
			return;
		}

		// Rang : un de plus que ceux qui ont fini en moins de temps ; ceux déjà enregistrés avec
		// un temps plus long (arrivée réseau en retard) reculent d'une place
		int classement = 1;
		for (int j = 0; j < TableauJoueur.Length; j++) {
			if (j != i && finJoueur [j] && TableauJoueur [j] != null) {
				if (tempsFinaux [j] <= temps) {
					classement++;
				} else {
					TableauJoueur [j].classementFinal++;
					TableauJoueur [j].rang = TableauJoueur [j].classementFinal;
				}
			}
		}

		PlayerExtras pe = TableauJoueur [i];
		finJoueur [i] = true;
		tempsFinaux [i] = temps;
		pe.ftempsFinal = temps;
		pe.classementFinal = classement;
		pe.rang = classement;
		pe.arrive = true;

		Debug.Log ("Arrivee joueur " + num + " en " + temps + " s, classement " + classement);

		if (pe.gameObject == joueurLocal) {
			// En ligne, l'arrivée du joueur local est envoyée aux autres
			if (RetainedUserPicksScript.Instance.multiplayerGame && !fromNetwork) {
				joueurLocal.GetComponent<PhotonView> ().RPC ("arriveeJoueur", PhotonTargets.Others, num, temps);
			}
			finCourseJoueurLocal (pe);
		}
	}

	/// <summary>
	/// The local player finished: totals, quests and points, then the end-of-race panel with the
	/// results.
	/// </summary>
	void finCourseJoueurLocal (PlayerExtras pe) {
		sceneresultats = true;

		// Totaux du joueur : distance (en vélo, la distance vélo) et temps de jeu
		float distance = joueurLocal.GetComponent<ANT_Mobile_Stride_HR> ().valeurdst;
		if (Preferences.Instance.ridingMode) {
			Preferences.Instance.cyclingDistance += distance;
		} else {
			Preferences.Instance.dstParcourue += distance;
		}
		Preferences.Instance.timePlayed += Mathf.RoundToInt (pe.ftempsFinal);
		// un niveau fini ouvre le jeu en ligne (NavigationMenuPrincipal.onPlayMultiplayerGame)
		PlayerPrefs.SetInt ("oneLevelFinished", 1);

		// Quêtes et points
		NiveauGoogle ng = GetComponent<NiveauGoogle> ();
		ng.majQuetes ();
		ng.majPointsJoueur (joueurLocal.transform.position.x / 2000f, pe.classementFinal == 1, pe.nbImpactPetard);
		_mmc.temoinFinJeu.googleSaved = true;

		if (Preferences.Instance.userLoggedIn) {
			GameObject.Find ("Interface").GetComponent<DataBaseManager> ().startMAJPlayerInfo ();
		}

		// Résultats
		texteResultats.text = Preferences.numNiveauToNom (numero) + "\nTime : " + tempsEnTexte (pe.ftempsFinal) + "\nRank : " + pe.classementFinal + "/" + nbJoueurs;

		TrainingIndicator ti = _mmc.GetComponentInChildren<TrainingIndicator> ();
		if (ti != null) {
			ti.finalWorkout = true;
		}

		_mmc.ToggleFinJeuPanel ();
		_mmc.temoinFinJeu.topDepartAffichage ();
	}

	// 83.456 s donne "1:23.46"
	string tempsEnTexte (float t) {
		int centiemes = Mathf.RoundToInt (t * 100f);
		int minutes = centiemes / 6000;
		int secondes = (centiemes / 100) % 60;
		int reste = centiemes % 100;
		return minutes + ":" + (secondes < 10 ? "0" : "") + secondes + "." + (reste < 10 ? "0" : "") + reste;
	}

	/// <summary>
	/// Shows a line of comment to the player (in-game info of MainMenuControl).
	/// </summary>
	public void Cmd_commentaireNiveau (string texte) {
		if (_mmc == null) {
			_mmc = GameObject.Find ("Interface").GetComponent<MainMenuControl> ();
		}
		_mmc.afficherInGameInfo (texte);
	}

	/// <summary>
	/// Restarts the solo race: back to the menu, which launches the same level again
	/// (Preferences.redemarrer, read by NavigationMenuPrincipal).
	/// </summary>
	public void restartLocalGame () {
		Preferences.Instance.redemarrer = true;
		SceneManager.LoadScene ("MenuPrincipal");
	}

	/// <summary>
	/// Slows the AI racers: their speed factor is divided, now and for those that join later.
	/// </summary>
	public void reduceAISpeed (float diviseur) {
		diviseurVitesseIA *= diviseur;
		for (int i = 0; i < TableauJoueur.Length; i++) {
			PlayerExtras pe = TableauJoueur [i];
			if (pe != null && pe.tag == "OtherPlayers" && pe.GetComponent<NetworkPlayer> () == null) {
				pe.kSpeed /= diviseur;
			}
		}
	}

	/// <summary>
	/// Gives a racer the set-up of the spline follower held by Parametres: same spline, clip,
	/// direction, motion and start point.
	/// </summary>
	public void CopyFollower (SplineFollower follower, GameObject joueur) {
		SplineFollower copie = joueur.GetComponent<SplineFollower> ();
		if (copie == null) {
			copie = joueur.AddComponent<SplineFollower> ();
		}
		copie.spline = follower.spline;
		copie.clipFrom = follower.clipFrom;
		copie.clipTo = follower.clipTo;
		copie.direction = follower.direction;
		copie.motion = follower.motion;
		copie.SetPercent ((follower.result.percent - follower.clipFrom) / (follower.clipTo - follower.clipFrom), false);
	}
}
