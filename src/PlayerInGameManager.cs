/*
 * Serializable classes mirror the user records exchanged with a remote REST user service, and
 * PlayerInGameManager drives account actions from the menu UI. wantToLogIn and wantToCreatePlayer
 * check reachability, then start coroutines that send UnityWebRequests. A successful creation
 * fills the log-in fields and logs in at once; a successful log-in stores the id, the pseudo and
 * the returned Authorization header in Preferences and applies the server record through
 * majPlayerWithJSON. savePlayerSettingsCoroutine sends the current settings, encrypted and
 * base64-wrapped, with that stored token. Results appear through the MainMenuControl on the same
 * object, and a response carrying a "message" field is shown instead of taking the success path.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;

// Classe de transfert des données relevés pendant la course
[System.Serializable]
public class JSONPlayer
{
    public int id;
    public int coins_number;
    public int bombs_number;
    public int time_played;
    public int total_distance;
    public int cycling_distance;
    public int fitness_level;
    public double experience;
    public double success;
    public bool frog_unlocked;
    public bool pig_unlocked;
    public bool horse_unlocked;
    public string strava_token;
    public int ai_speed;
    public int hr_strap_type;
    public int nb_points;
    public int nb_gems;
    public int online_race_number;
    public string pseudo;
    public string mail;
    public string firstname;
    public string name;
    public string pass;
    public int sellerid;
    public bool agree_to_share_mail_with_client;
}

[System.Serializable]
public class JSONPlayerSettings
{
    public int id;
    public int coins_number;
    public int bombs_number;
    public bool frog_unlocked;
    public bool pig_unlocked;
    public bool horse_unlocked;
    public string strava_token;
    public int ai_speed;
    public int hr_strap_type;
    public bool hr_strap_active;
    public bool strava_upload_active;
    public bool send_f_i_t_per_mail;
    public int ftp;
    public int nb_gems;
}

[System.Serializable]
public class JSONPlayerComplet
{
    public int id;
    public int coins_number;
    public int bombs_number;
    public int time_played;
    public int total_distance;
    public int cycling_distance;
    public int fitness_level;
    public double experience;
    public double success;
    public bool frog_unlocked;
    public bool pig_unlocked;
    public bool horse_unlocked;
    public string strava_token;
    public int ai_speed;
    public int hr_strap_type;
    public bool hr_strap_active;
    public bool strava_upload_active;
    public bool send_f_i_t_per_mail;
    public int nb_points;
    public int nb_gems;
    public int online_race_number;
    public string pseudo;
    public string mail;
    public string firstname;
    public string name;
    public string pass;
    public bool name_agree;
    public bool news_letter_agree;
    public int sellerid;
    public int ftp;
    public bool agree_to_share_mail_with_client;
    public string team;
}


public class PlayerInGameManager : MonoBehaviour
{

    public InputField pseudoCreationIF;
    public InputField nameCreationIF;
    public InputField firstNameCreationIF;
    public InputField mailCreationIF;
    public InputField passCreationIF;
    public InputField pseudoLogInIF;
    public InputField passLogInIF;
    public Toggle newsletterAgreeCreationT;
    public Toggle nameAgreeCreationT;
    /// <summary>
    /// Progress flags; within this class, FixedUpdate is the only reader, and it reads just
    /// wantToCreateUser and userCreateTraite.
    /// </summary>
    protected bool wantToCheckUserExist;
    protected bool wantToCheckUserLogin;
    protected bool wantToCreateUser;
    protected bool userCreateTraite;
    protected bool userExistTraite;
    protected bool userLoginTraite;
    protected bool userAlreadyExist;

	// Use this for initialization
	void Start () {
        wantToCreateUser = false;
        wantToCheckUserExist = false;
        wantToCheckUserLogin = false;
        // The "Traite" flags start true, meaning no result is waiting to be handled.
        userLoginTraite = true;
        userCreateTraite = true;
        userExistTraite = true;
        userAlreadyExist = true;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        // Logs once after each createPlayer run, whatever its outcome, because createPlayer clears
        // userCreateTraite at its end; the flag is then latched back to true.
        if(wantToCreateUser && !userCreateTraite)
        {
            Debug.Log("User created");
            userCreateTraite = true;
        }
    }

    /// <summary>
    /// Looks a pseudo up and shows the raw response text. userAlreadyExist drops to false only on a
    /// network error, and userExistTraite is cleared once the request completes.
    /// </summary>
    public IEnumerator checkUserExist(string pseudo)
    { 
        wantToCheckUserExist = true;
        userAlreadyExist = true;
        // Chargement du site web
        var www = UnityWebRequest.Get("https://api.example/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudo));
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        GetComponent<MainMenuControl>().afficherInGameInfo(www.downloadHandler.text);

    #pragma warning disable CS0618
        if (www.isNetworkError)
        {
            userAlreadyExist = false;
        }

        userExistTraite = false;
    }

    public void wantToLogOut()
    {
        // Only sets a preference asking for player selection; no session state in Preferences is
        // cleared here.
        PlayerPrefs.SetInt("askForPlayerSelection",1);
    }

    public void wantToLogIn()
    {      
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
            return;
        }
        StartCoroutine(logIn());
    }


    public void savePlayerSettings()
    {
        
        // Fire and forget: the caller gets no result, and the outcome is shown only through the
        // menu.
        StartCoroutine(savePlayerSettingsCoroutine());
    }

    public IEnumerator savePlayerSettingsCoroutine()
    {
        // The one-second wait uses scaled time, and the settings are read only after it.
        yield return new WaitForSeconds(1);
        JSONPlayerSettings settings = new JSONPlayerSettings() {
            id = Preferences.Instance.tordalorUserId,
            frog_unlocked = Preferences.Instance.frogUnlocked,
            pig_unlocked = Preferences.Instance.pigUnlocked,
            horse_unlocked = Preferences.Instance.horseUnlocked,
            bombs_number = Preferences.Instance.nbBombes,
            coins_number = Preferences.Instance.nbPieces,
            strava_token = PlayerPrefs.GetString("stravaToken"+PlayerPrefs.GetInt("selectedPlayer",0)),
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


        var decryptedData = easy.Crypto.decrypt(encryptedData, "");



        // The request body wraps the base64 ciphertext together with the character count of the
        // plain JSON.
        string donneesJson = JsonUtility.ToJson(new JSONEncrypted(){ encrypted_data = System.Convert.ToBase64String(encryptedData), length = dataRaw.Length });



        byte[] donnees = System.Text.Encoding.UTF8.GetBytes(donneesJson);

        // Chargement du site web
        var www = UnityWebRequest.Put("https://api.example/api/users", donnees);
        www.method = "PUT";
        www.SetRequestHeader("Content-Type", "application/json");

        // Uses the token that logIn read from the response header.
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);
        yield return www.SendWebRequest();
        var monNode = SimpleJSON.JSON.Parse(www.downloadHandler.text);

    #pragma warning disable CS0618
        // HTTP error statuses do not count as network errors in UnityWebRequest, so they reach the
        // "message" branch if their body has that field.
        if (www.isNetworkError)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
        }
        else {

            if (monNode["message"] != null)
            {
                GetComponent<MainMenuControl>().afficherInGameInfo(monNode["message"]);

            }
            else
            {
                Debug.Log("Player data saved");
                
            }
        }
    }

    /// <summary>
    /// Copies only the fields present in the server record, with fixed resets when some are absent:
    /// time_played and coins_number fall to 0, the Strava token to an empty string, stravaAuto and
    /// mailAuto to 0. Fitness level, AI speed and FTP are taken only when above 0. Only the branch
    /// for a missing strava_upload_active checks that a "Player"-tagged object exists; the other
    /// StravaMailService writes assume one.
    /// </summary>
    public void majPlayerWithJSON(SimpleJSON.JSONNode monNode)
    {

		if (monNode ["time_played"] != null) {
			Preferences.Instance.timePlayed = monNode ["time_played"];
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

        if(monNode["hr_strap_active"]!=null)
        {
            if((bool)monNode["hr_strap_active"])
            {
                PlayerPrefs.SetInt("HRActive", 1);
            }
            else
            {
                PlayerPrefs.SetInt("HRActive", 0);
            }
        }

        if(monNode["strava_upload_active"]!=null)
        {
            if((bool)monNode["strava_upload_active"])
            {
                PlayerPrefs.SetInt("stravaAuto", 1);
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().strava = true;

            }
            else
            {
                PlayerPrefs.SetInt("stravaAuto", 0);
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().strava = false;

            }
        }
        else
        {
            PlayerPrefs.SetInt("stravaAuto", 0);
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().strava = false;
            }
        }

        if (monNode["send_f_i_t_per_mail"] != null)
        {
            if ((bool)monNode["send_f_i_t_per_mail"])
            {
                PlayerPrefs.SetInt("mailAuto", 1);
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().mail = true;
            }
            else
            {
                PlayerPrefs.SetInt("mailAuto", 0);
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().mail = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("mailAuto", 0);
            GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().mail = false;
        }

        if(monNode["mail"]!=null)
        {
            PlayerPrefs.SetString("mailAdress", monNode["mail"]);
        }

        if(monNode["ftp"]!=null && (int)monNode["ftp"]>0)
        {
            PlayerPrefs.SetFloat("FTPValue",monNode["ftp"]);
        }
    }

    /// <summary>
    /// Sends a basic-auth GET built from the log-in fields. On success it stores the user id,
    /// player slot 1, the name and the Authorization response header, applies the record, closes
    /// the account panels and restarts the local game.
    /// </summary>
    public IEnumerator logIn()
    {

        wantToCheckUserExist = true;
        userAlreadyExist = true;
        // Chargement du site web
        var www = UnityWebRequest.Get("https://api.example/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudoLogInIF.text));
        www.SetRequestHeader("Authorization", Preferences.basicAuthorization(pseudoLogInIF.text, passLogInIF.text));
        // The header is already built, so the password can be cleared here. createPlayer relies on
        // this: StartCoroutine runs up to the first yield at once, so the field it filled is read
        // before anything clears it.
        passLogInIF.text = "";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        var monNode = SimpleJSON.JSON.Parse(www.downloadHandler.text);

        // On a network error the generic text is shown first, then the server message if one was
        // parsed.
        if (www.isNetworkError)
        {
            userAlreadyExist = false;
            GetComponent<MainMenuControl>().afficherInGameInfo("Error during Log In");
            if (monNode["message"] != null)
            {
                GetComponent<MainMenuControl>().afficherInGameInfo(monNode["message"].Value);
            }
        }
        else
        {
            if (monNode["message"] != null)
            {
                userAlreadyExist = false;
                GetComponent<MainMenuControl>().afficherInGameInfo(monNode["message"]);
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
                GetComponent<MainMenuControl>().afficherInGameInfo("User "+ Preferences.Instance.tordalorUserName +" connected",2);
                majPlayerWithJSON(monNode);
                GetComponent<MainMenuControl>().hideChangeUserPanel();
                GetComponent<MainMenuControl>().hideCreateUserPanel();
                GetComponent<MainMenuControl>().hideLogInUserPanel();
                GetComponent<MainMenuControl>().forceReplayLocalGame();
                passCreationIF.text = "";
                passLogInIF.text = "";

                if (GameObject.FindGameObjectWithTag("Player") != null)
                {
                    // The local runner's display name follows the logged-in pseudo.
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nom=monNode["pseudo"];
                }
            }
        }
    }


    /// <summary>
    /// Checks credentials with a basic-auth GET and shows the raw response; apart from
    /// wantToCheckUserLogin, no state changes.
    /// </summary>
    public IEnumerator checkUserAccount(string pseudo, string pass)
    {

        wantToCheckUserLogin = true;
        // Chargement du site web
        var www = UnityWebRequest.Get("https://api.example/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudo));
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.basicAuthorization(pseudo, pass));
        yield return www.SendWebRequest();
        GetComponent<MainMenuControl>().afficherInGameInfo(www.downloadHandler.text);
    }

    public void wantToCreatePlayer()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
            return;
        }
        // Accounts created from this entry point always decline sharing the mail with the client.
        StartCoroutine(createPlayer(false));
    }

    /// <summary>
    /// Builds the account record from the creation form, with the seller id from Preferences. On
    /// success it copies the pseudo and password into the log-in fields and logs in; every path
    /// clears the creation password.
    /// </summary>
    public IEnumerator createPlayer(bool agreeToShare)
    {
        wantToCreateUser = true;
        userCreateTraite = true;

        string donneesJson = JsonUtility.ToJson(new JSONPlayerComplet() {
            pseudo = pseudoCreationIF.text,
            mail = mailCreationIF.text,
            firstname = firstNameCreationIF.text,
            name = nameCreationIF.text,
            pass= passCreationIF.text,
            name_agree=nameAgreeCreationT.isOn,
            news_letter_agree = newsletterAgreeCreationT.isOn,
            sellerid=Preferences.Instance.tordalorClientId,
            send_f_i_t_per_mail=false,
            agree_to_share_mail_with_client=agreeToShare
        });

        byte[] donnees = System.Text.Encoding.UTF8.GetBytes(donneesJson);

        // Chargement du site web
        var www = UnityWebRequest.Put("https://api.example/api/users", donnees);
        // Put supplies the byte body; the method is then switched to POST for creation.
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        var monNode = SimpleJSON.JSON.Parse(www.downloadHandler.text);

    #pragma warning disable CS0618
        if (www.isNetworkError)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
            passCreationIF.text = "";
        } else
        {

            if (monNode["message"] != null)
            {
                GetComponent<MainMenuControl>().afficherInGameInfo(monNode["message"]);
                passCreationIF.text = "";
            } else
            {
                GetComponent<MainMenuControl>().afficherInGameInfo("User "+monNode["pseudo"] +" successfully created");
                pseudoLogInIF.text = monNode["pseudo"];
                passLogInIF.text = passCreationIF.text;
                passCreationIF.text = "";
                GetComponent<MainMenuControl>().hideCreateUserPanel();
                wantToLogIn();
            }
        }
        // Cleared on every path, which wakes FixedUpdate's one-time log.
        userCreateTraite = false;


    }

    public IEnumerator createUserInDatabase()
    {
       
        yield return new WaitForSeconds(1); //demande 1 seconde d'attente entre 2 execution des instructions
        



    }


}
