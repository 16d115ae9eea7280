using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// The menu's user account: log-in, log-out, auto-login and the player's settings saved to the
/// server. PlayerInGameManager does the same in a race; this one reports through MenuControl.
/// </summary>
public class PlayerManager : MonoBehaviour
{

	public InputField pseudoLogInIF;
	public InputField passLogInIF;
	public Toggle autoLoginT;
	// Texte "User : nom" du panneau d'information utilisateur
	public Text playerText;

	public void wantToLogIn()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GetComponent<MenuControl>().afficheInfo("No web connexion!");
			return;
		}
		// Connexion depuis le panneau : le choix de connexion automatique est celui du toggle.
		// Sinon (connexion automatique lancée par NavigationMenuPrincipal) il reste inchangé.
		StartCoroutine(logIn(pseudoLogInIF.text, passLogInIF.text, GetComponent<MenuControl>().isShowingProLogInPanel, autoLoginT.isOn));
	}

	/// <summary>
	/// Called on the client account's log-out (NavigationMenuPrincipal.resetAccount): auto-login
	/// stops and the player is asked for on the next start.
	/// </summary>
	public void wantToLogOut()
	{
		PlayerPrefs.SetInt("askForPlayerSelection", 1);
		PlayerPrefs.SetInt("PlayerAutoLogin", 0);
		PlayerPrefs.SetString("PlayerDefaultToken", "");
		passLogInIF.text = "";
		autoLoginT.isOn = false;
		GetComponent<MenuControl>().setUserRedLed();
		GetComponent<MenuControl>().hideUserInfoPanel();
	}

	/// <summary>
	/// Writes the text on the next frame, since MenuControl calls it from Start before the UI is ready.
	/// </summary>
	public IEnumerator majPlayerText(string texte)
	{
		yield return null;
		playerText.text = texte;
	}

	public IEnumerator logIn(string pseudo, string pass, bool depuisPanneau, bool autolog)
	{
		// Chargement du site web
		var www = UnityWebRequest.Get("https://api.example/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudo));
		passLogInIF.text = "";
		www.SetRequestHeader("Content-Type", "application/json");
		www.SetRequestHeader("Authorization", Preferences.basicAuthorization(pseudo, pass));
		yield return www.SendWebRequest();
		var monNode = SimpleJSON.JSON.Parse(www.downloadHandler.text);

		if (www.isNetworkError)
		{
			GetComponent<MenuControl>().afficheInfo("Error during Log In");
			if (!depuisPanneau)
			{
				GetComponent<MenuControl>().showProLogInPanel();
			}
		}
		else
		{
			if (monNode["message"] != null)
			{
				GetComponent<MenuControl>().afficheInfo(monNode["message"]);
				// Une connexion automatique refusée laisse le joueur saisir ses identifiants
				if (!depuisPanneau)
				{
					GetComponent<MenuControl>().showProLogInPanel();
				}
			}
			else
			{
				Preferences.Instance.tordalorUserId = monNode["id"];
				PlayerPrefs.SetInt("selectedPlayer", 1);
				PlayerPrefs.SetString("Player1Name", monNode["pseudo"]);
				Preferences.Instance.tordalorUserName = monNode["pseudo"];
				Preferences.Instance.playerName = monNode["pseudo"];
				Preferences.Instance.userLoggedIn = true;
				Preferences.Instance.tordalorUserToken = www.GetResponseHeader("Authorization");
				majPlayerWithJSON(monNode);

				// Identifiants gardés pour la connexion automatique (NavigationMenuPrincipal.invitationAuLoginUser)
				if (depuisPanneau)
				{
					PlayerPrefs.SetInt("PlayerAutoLogin", autolog ? 1 : 0);
					PlayerPrefs.SetString("PlayerDefaultPseudo", pseudo);
					PlayerPrefs.SetString("PlayerDefaultToken", autolog ? www.GetResponseHeader("Authorization") : "");
				}

				GetComponent<MenuControl>().hideProLogInPanel();
				GetComponent<MenuControl>().setUserGreenLed();
				GetComponent<MenuControl>().showUserInfoPanel();
				GetComponent<NiveauGoogle>().majAffichage(false);
				GetComponent<MenuControl>().afficheInfo("User " + Preferences.Instance.tordalorUserName + " connected", 2);

				// Le joueur voulait jouer en ligne avant de se connecter : on reprend
				if (GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer)
				{
					GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer = false;
					GetComponent<NavigationMenuPrincipal>().onPlayMultiplayerGame();
				}
			}
		}
	}

	/// <summary>
	/// Takes the account's settings and progress from the server's reply.
	/// </summary>
	public void majPlayerWithJSON(SimpleJSON.JSONNode monNode)
	{
		if (monNode["time_played"] != null) {
			Preferences.Instance.timePlayed = monNode["time_played"];
		}
		else {
			Preferences.Instance.timePlayed = 0;
		}

		if (monNode["total_distance"] != null)
		{
			Preferences.Instance.dstParcourue = monNode["total_distance"];
		}

		if (monNode["cycling_distance"] != null)
		{
			Preferences.Instance.cyclingDistance = monNode["cycling_distance"];
		}

		if (monNode["horse_unlocked"] != null)
		{
			Preferences.Instance.horseUnlocked = monNode["horse_unlocked"];
		}

		if (monNode["pig_unlocked"] != null)
		{
			Preferences.Instance.pigUnlocked = monNode["pig_unlocked"];
		}

		if (monNode["frog_unlocked"] != null)
		{
			Preferences.Instance.frogUnlocked = monNode["frog_unlocked"];
		}

		if (monNode["bombs_number"] != null)
		{
			Preferences.Instance.nbBombes = monNode["bombs_number"];
		}

		if (monNode["coins_number"] != null)
		{
			Preferences.Instance.nbPieces = monNode["coins_number"];
		}
		else {
			Preferences.Instance.nbPieces = 0;
		}

		if (monNode["fitness_level"] != null && (int)monNode["fitness_level"] > 0)
		{
			PlayerPrefs.SetInt("FitnessLevel", monNode["fitness_level"]);
		}

		if (monNode["strava_token"] != null)
		{
			PlayerPrefs.SetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), (string)monNode["strava_token"]);
		}
		else
		{
			PlayerPrefs.SetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), "");
		}

		if (monNode["ai_speed"] != null && (int)monNode["ai_speed"] > 0)
		{
			PlayerPrefs.SetInt("AILevel", monNode["ai_speed"]);
		}

		if (monNode["hr_strap_active"] != null)
		{
			PlayerPrefs.SetInt("HRActive", (bool)monNode["hr_strap_active"] ? 1 : 0);
		}

		// Envoi automatique sur Strava et par mail : lus par StravaMailService en course
		if (monNode["strava_upload_active"] != null && (bool)monNode["strava_upload_active"])
		{
			PlayerPrefs.SetInt("stravaAuto", 1);
		}
		else
		{
			PlayerPrefs.SetInt("stravaAuto", 0);
		}

		if (monNode["send_f_i_t_per_mail"] != null && (bool)monNode["send_f_i_t_per_mail"])
		{
			PlayerPrefs.SetInt("mailAuto", 1);
		}
		else
		{
			PlayerPrefs.SetInt("mailAuto", 0);
		}

		if (monNode["mail"] != null)
		{
			PlayerPrefs.SetString("mailAdress", monNode["mail"]);
		}

		if (monNode["ftp"] != null && (int)monNode["ftp"] > 0)
		{
			PlayerPrefs.SetFloat("FTPValue", monNode["ftp"]);
		}
	}

	public void savePlayerSettings()
	{
		StartCoroutine(savePlayerSettingsCoroutine());
	}

	public IEnumerator savePlayerSettingsCoroutine()
	{
		yield return new WaitForSeconds(1);
		JSONPlayerSettings settings = new JSONPlayerSettings() {
			id = Preferences.Instance.tordalorUserId,
			frog_unlocked = Preferences.Instance.frogUnlocked,
			pig_unlocked = Preferences.Instance.pigUnlocked,
			horse_unlocked = Preferences.Instance.horseUnlocked,
			bombs_number = Preferences.Instance.nbBombes,
			coins_number = Preferences.Instance.nbPieces,
			strava_token = PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0)),
			ai_speed = PlayerPrefs.GetInt("AILevel", 3),
			hr_strap_type = 0,
			hr_strap_active = PlayerPrefs.GetInt("HRActive", 0) == 1,
			strava_upload_active = PlayerPrefs.GetInt("stravaAuto", 0) == 1,
			send_f_i_t_per_mail = PlayerPrefs.GetInt("mailAuto", 0) == 1,
			ftp = (int)PlayerPrefs.GetFloat("FTPValue", 180)
		};

		string dataRaw = JsonUtility.ToJson(settings);

		/////////////// CRYPTAGE DATARAW
		byte[] encryptedData = easy.Crypto.encrypt(dataRaw, "YOUR_ENCRYPTION_KEY");

		string donneesJson = JsonUtility.ToJson(new JSONEncrypted(){ encrypted_data = System.Convert.ToBase64String(encryptedData), length = dataRaw.Length });

		byte[] donnees = System.Text.Encoding.UTF8.GetBytes(donneesJson);

		// Chargement du site web
		var www = UnityWebRequest.Put("https://api.example/api/users", donnees);
		www.method = "PUT";
		www.SetRequestHeader("Content-Type", "application/json");
		www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);
		yield return www.SendWebRequest();
		var monNode = SimpleJSON.JSON.Parse(www.downloadHandler.text);

		if (www.isNetworkError)
		{
			GetComponent<MenuControl>().afficheInfo(www.error);
		}
		else
		{
			if (monNode["message"] != null)
			{
				GetComponent<MenuControl>().afficheInfo(monNode["message"]);
			}
			else
			{
				Debug.Log("Player data saved");
			}
		}
	}
}
