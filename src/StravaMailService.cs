using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;
using SimpleJSON;

/// <summary>
/// Sends the race's .FIT file (from sauvegarderFIT) by mail and to Strava, and marks each send as
/// done for the end screen (RotateSample). mail and strava follow the mailAuto and stravaAuto settings.
/// </summary>
public class StravaMailService : MonoBehaviour
{
	public bool mail;
	public bool strava;
	// 1 quand l'envoi Strava de la course est terminé, réussi ou non (ou impossible hors ligne)
	public int stravaDone;
	// Contenu du fichier .FIT envoyé
	public byte[] uploadData;

	MainMenuControl _mainMenuControl;
	bool envoiStravaEnCours;

	// Use this for initialization
	void Start()
	{
		mail = PlayerPrefs.GetInt("mailAuto", 0) == 1;
		strava = PlayerPrefs.GetInt("stravaAuto", 0) == 1;
		stravaDone = 0;
		envoiStravaEnCours = false;
		_mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();
	}

	// Update is called once per frame
	void Update()
	{
		// Le joueur a quitté la course pendant l'envoi Strava (stravaEnCoursUpload) : on quitte
		// quand il est terminé
		if (stravaDone == 1 && _mainMenuControl.wantToQuitAfterStrava)
		{
			_mainMenuControl.wantToQuitAfterStrava = false;
			_mainMenuControl.quitterPourDeVrai();
		}
	}

	void chargeFichierFIT()
	{
#if UNITY_TVOS
		// uploadData est rempli en mémoire par sauvegarderFIT.EncodeMonitoringFileTVOS
#else
		uploadData = File.ReadAllBytes(Application.persistentDataPath + "/" + "Activity1.fit");
#endif
	}

	public void sendEmail()
	{
		StartCoroutine(envoiMail());
	}

	IEnumerator envoiMail()
	{
		chargeFichierFIT();
		string adresse = PlayerPrefs.GetString("mailAdress", "");

		WWWForm form = new WWWForm();
		form.AddField("to", adresse);
		form.AddBinaryData("file", uploadData, "Activity1.fit", "application/octet-stream");

		WWW www = new WWW("https://mail.example/send", form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			JSONNode reponse = JSON.Parse(www.text);
			Debug.Log("Error while sending mail : " + www.error);
			_mainMenuControl.afficherInGameInfo(".FIT file not sent per mail : " + (reponse["message"] != null ? (string)reponse["message"] : www.error));
		}
		else
		{
			Debug.Log(".FIT file sent to " + adresse);
			_mainMenuControl.afficherInGameInfo(".FIT file sent to " + adresse);
		}
		_mainMenuControl.temoinFinJeu.mailSend = true;
	}

	public void stravaUpload()
	{
		StartCoroutine(envoiStrava());
	}

	IEnumerator envoiStrava()
	{
		envoiStravaEnCours = true;
		chargeFichierFIT();

		WWWForm form = new WWWForm();
		form.AddBinaryData("file", uploadData, "Activity1.fit", "application/octet-stream");
		form.AddField("data_type", "fit");
		form.AddField("name", Preferences.Instance.levelType + " " + Preferences.Instance.levelDistance);

		Dictionary<string, string> entetes = form.headers;
		entetes["Authorization"] = "Bearer " + PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), "");
		WWW www = new WWW("https://strava.example/api/v3/uploads", form.data, entetes);
		yield return www;
		JSONNode reponse = JSON.Parse(www.text);

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("Error while uploading to Strava : " + www.error);
			_mainMenuControl.afficherInGameInfo("Strava upload failed : " + (reponse["message"] != null ? (string)reponse["message"] : www.error));
		}
		else
		{
			Debug.Log("Strava upload " + (string)reponse["id"] + " : " + (string)reponse["status"]);
			_mainMenuControl.afficherInGameInfo("Strava : " + (string)reponse["status"]);
		}
		_mainMenuControl.temoinFinJeu.stravaUpload = true;
		envoiStravaEnCours = false;
		stravaDone = 1;
	}

	public void infoInternetNotReachable()
	{
		_mainMenuControl.afficherInGameInfo("No web connexion! The .FIT file can't be sent per mail or to Strava.");
		// Rien ne sera envoyé : l'écran de fin n'attend pas
		_mainMenuControl.temoinFinJeu.mailSend = true;
		_mainMenuControl.temoinFinJeu.stravaUpload = true;
	}

	/// <summary>
	/// The end screen's Strava button (MainMenuControl.uploadOnStravaWithoutAuthorization) when
	/// auto-upload is off.
	/// </summary>
	public void connectToStravaWithUploadInGame()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			infoInternetNotReachable();
			return;
		}
		_mainMenuControl.stravaObject.SetActive(false);
		stravaUpload();
	}

	/// <summary>
	/// Quitting a started race with Strava auto-upload on (MainMenuControl.verifierSiEnregistrerStrava):
	/// the race is saved and sent, and Update leaves the scene once the upload is done.
	/// </summary>
	public void stravaEnCoursUpload()
	{
		_mainMenuControl.wantToQuitAfterStrava = true;
		if (stravaDone == 1 || envoiStravaEnCours)
		{
			return;
		}
		_mainMenuControl.afficherInGameInfo("Uploading to Strava");
		GetComponent<sauvegarderFIT>().EncodeMonitoringFile();
		stravaUpload();
	}
}
