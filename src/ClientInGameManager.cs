/*
 * Handles client account log-in and account creation from the in-game menu against a web API,
 * using UnityWebRequest coroutines and SimpleJSON to read the replies. A successful log-in copies
 * licence flags, the display name and the session token into Preferences.Instance, and saves the
 * mail, the token and the auto-login choice in PlayerPrefs. Messages go through the
 * MainMenuControl on the same object. Any reply that carries a "message" key is treated as a
 * refusal from the server. When the creation coroutine ends it sets clientCreateTraite to false,
 * and FixedUpdate then logs once and sets the flag back to true.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ClientInGameManager : MonoBehaviour
{
    public InputField nameCreationIF;
    public InputField firstNameCreationIF;
    public InputField mailCreationIF;
    public InputField passCreationIF;
    public InputField mailLogInIF;
    public InputField passLogInIF;
    public Toggle newsletterAgreeCreationT;
    public Toggle autoLoginT;
    /// <summary>
    /// These are request state flags: createClient and FixedUpdate use wantToCreateClient and
    /// clientCreateTraite, and logIn sets wantToCheckClientExist and clientAlreadyExist.
    /// </summary>
    protected bool wantToCheckClientExist;
    protected bool wantToCheckClientLogin;
    protected bool wantToCreateClient;
    protected bool clientCreateTraite;
    protected bool clientExistTraite;
    protected bool clientLoginTraite;
    protected bool clientAlreadyExist;
    public Text connectionText;

    void Start()
    {
        this.wantToCreateClient = false;
        this.wantToCheckClientExist = false;
        this.wantToCheckClientLogin = false;
        // The "traite" flags start true, meaning nothing is pending, so FixedUpdate logs nothing
        // until a creation request has finished.
        this.clientLoginTraite = true;
        this.clientCreateTraite = true;
        this.clientExistTraite = true;
        this.clientAlreadyExist = true;
        connectionText.gameObject.SetActive(true);
    }

    void FixedUpdate()
    {
        if (this.wantToCreateClient == true)
        {
            if (this.clientCreateTraite == false)
            {
                Debug.Log("User created");
                this.clientCreateTraite = true;
            }
        }
    }

    public void wantToLogIn()
    {
        // Reachability is checked first so that no coroutine starts offline, and the field values
        // are read at this moment and passed to logIn.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
            return;
        }
        StartCoroutine(logIn(mailLogInIF.text, passLogInIF.text, autoLoginT.isOn));
    }
    public void wantToLogIn(string mailt, string passt)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
            return;
        }
        // This reuses the saved auto-login choice, so logIn writes the same value back.
        StartCoroutine(logIn(mailt, passt, PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1));
    }

    /// <summary>
    /// Reads the client record from a successful log-in into Preferences.Instance, with each cast
    /// going through SimpleJSON's conversions.
    /// </summary>
    public void majPreferencesWithJson(JSONNode monNode)
    {
            Preferences.Instance.tordalorClientId = (int)monNode["id"];
            Preferences.Instance.bullUnlocked = (bool)monNode["jason"];//utilisé pour la version TORDALOR et PRO
            Preferences.Instance.licencePurchased = (bool)monNode["full_licence"];
            Preferences.Instance.proVersion = (bool)monNode["pro_version"];
        // Now is converted to seconds since 1970 (ticks are 100 ns, so they are divided by
        // 10,000,000) and subtracted from the expiry value, which makes the result a number of
        // remaining seconds.
        long licenceRemainingMilliseconds = ((int)monNode["multiplayer_validity_pass"] - (DateTime.Now.Ticks - (new DateTime(1970, 1, 1)).Ticks) / 10000000);
        // Integer division truncates to whole days, so less than one full day left counts as
        // expired: 90,000 s gives 1 day (ok) and 80,000 s gives 0.
        long licenceRemainingDay = licenceRemainingMilliseconds / 60 / 60 / 24;
        if (licenceRemainingDay > 0)
        {
            Debug.Log("Multiplayer licence ok " + licenceRemainingDay);
            Preferences.Instance.abonnementMultiplayerEnCours = true;
        }
        else
        {
            Debug.Log("Multiplayer licence not ok " + licenceRemainingDay);
            Preferences.Instance.abonnementMultiplayerEnCours = false;
        }
        long licenceProRemainingMilliseconds = ((int)monNode["p_r_o_version_subscription_validity"] - (DateTime.Now.Ticks - (new DateTime(1970, 1, 1)).Ticks) / 10000000);
        long licenceProRemainingDay = licenceProRemainingMilliseconds / 60 / 60 / 24;
        // This overrides the pro_version value read above, so only the subscription expiry decides
        // proVersion.
        if (licenceProRemainingDay > 0)
        {
            Debug.Log("PRO licence ok " + licenceProRemainingDay);
            Preferences.Instance.proVersion = true;
        }
        else
        {
            Debug.Log("PRO licence not ok " + licenceProRemainingDay);
            Preferences.Instance.proVersion = false;
        }
    }

    /// <summary>
    /// Sends the mail as an escaped query parameter, with null treated as empty, together with
    /// Basic credentials built by Preferences.basicAuthorization.
    /// </summary>
    public IEnumerator logIn(string mailt, string passt, bool autolog)
    {
        this.wantToCheckClientExist = true;
        this.clientAlreadyExist = true;
        using UnityWebRequest www = UnityWebRequest.Get("https://tordalor.example/api/clients?mail=" + UnityWebRequest.EscapeURL(mailt ?? ""));
        // Clears the password field; the password itself has already been passed in as passt.
        passLogInIF.text = "";
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.basicAuthorization(mailt, passt));
        yield return www.SendWebRequest();
        // The body is parsed before the error check so that a server message can still be shown
        // after a network error.
        JSONNode result = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            this.clientAlreadyExist = false;
            this.GetComponent<MainMenuControl>().afficherInGameInfo("Error during Log In");
            if (result["message"] != null)
            {
                this.GetComponent<MainMenuControl>().afficherInGameInfo(result["message"].Value);
            }
        }
        else
        {
            // On a reply that is not a network error, a "message" key means the log-in was
            // refused, and anything else is taken as the client record.
            if (result["message"] != null)
            {
                this.clientAlreadyExist = false;
                this.GetComponent<MainMenuControl>().afficherInGameInfo((string)result["message"]);
            }
            else
            {
                majPreferencesWithJson(result);
                PlayerPrefs.SetString("WindowsMail", mailt);
                // The session token is the Authorization response header; it is saved in
                // PlayerPrefs and also kept in Preferences.Instance.
                PlayerPrefs.SetString("WindowsToken", www.GetResponseHeader("Authorization"));
                Preferences.Instance.windowsClientLoggedIn = true;
                Preferences.Instance.tordalorClientToken = www.GetResponseHeader("Authorization");
                this.GetComponent<MainMenuControl>().hideChangeUserPanel();
                // The display name is the company when that key is present and not empty, and
                // otherwise the first name followed by the name.
                if (result["company"] != null &&!result["company"].Equals(""))
                {
                    connectionText.text = "Connected with " + (string)result["company"] + " client account";
                    Preferences.Instance.tordalorClientName = (string)result["company"];
                    // This reads the stored auto-login value before autolog is saved below, so the
                    // notice follows the previous setting.
                    if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1)
                        this.GetComponent<MainMenuControl>().afficherInGameInfo("Connected with " + (string)result["company"] + " client account", 2f);
                    Preferences.Instance.tordalorClientCompany = (string)result["company"];
                }
                else
                {
                    connectionText.text = "Connected with " + (string)result["firstname"] + " " + (string)result["name"] + " client account";
                    Preferences.Instance.tordalorClientName = (string)result["firstname"] + " " + (string)result["name"];
                    if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1)
                        this.GetComponent<MainMenuControl>().afficherInGameInfo("Connected with " + (string)result["firstname"] + " " + (string)result["name"] + " client account", 2f);

                }
                // Saved only after a successful log-in, so a failed attempt leaves the stored
                // choice unchanged.
                PlayerPrefs.SetInt("WindowsAutoLogin", autolog ? 1 : 0);

                if (PlayerPrefs.GetInt("askForPlayerSelection", 0) == 1 || PlayerPrefs.GetInt("numberOfPlayers", 0) == 0 || Preferences.Instance.proVersion)
                {
                    GetComponent<MainMenuControl>().showLogInUserPanel();
                }
                else
                {
                    GetComponent<MainMenuControl>().showLogInUserPanel();
                }
            }
        }
    }

    /// <summary>
    /// Validation runs before any request: offline use, or a first name or name of two characters
    /// or fewer, shows a message and stops. "Al" is rejected and "Ali" passes.
    /// </summary>
    public void wantToCreateClients()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
            return;
        }
        if (firstNameCreationIF.text.Length <= 2)
        {
            this.GetComponent<MainMenuControl>().afficherInGameInfo("You need to specify firstname!");
            return;
        }
        if (nameCreationIF.text.Length <= 2)
        {
            this.GetComponent<MainMenuControl>().afficherInGameInfo("You need to specify name!");
            return;
        }
        StartCoroutine(createClient());
    }
    /// <summary>
    /// Posts a new client record built from the creation fields, and JSONClient fields not set here
    /// keep their C# defaults.
    /// </summary>
    public IEnumerator createClient()
    {
        this.wantToCreateClient = true;
        this.clientCreateTraite = true;
        JSONClient clientAenvoyer = new JSONClient();
        clientAenvoyer.mail = mailCreationIF.text;
        clientAenvoyer.firstname = firstNameCreationIF.text;
        clientAenvoyer.name = nameCreationIF.text;
        clientAenvoyer.pass = passCreationIF.text;
        // The newsletter choice counts only when the toggle exists and is active in the hierarchy;
        // otherwise it is sent as false.
        if (newsletterAgreeCreationT != null && newsletterAgreeCreationT.IsActive())
        {
            clientAenvoyer.news_letter_agree = newsletterAgreeCreationT.isOn;
        }
        else
        {
            clientAenvoyer.news_letter_agree = false;
        }
        clientAenvoyer.country = "";
        clientAenvoyer.current_online_players = 0;
        clientAenvoyer.nb_user_created = 0;
        clientAenvoyer.full_licence = false;
        clientAenvoyer.max_online_players = 1;
        clientAenvoyer.nb_max_user_created = 4;
        // JsonUtility writes each public field of JSONClient under its own name, and those names
        // are the keys the API receives.
        string json = JsonUtility.ToJson(clientAenvoyer);
        byte[] body = System.Text.Encoding.UTF8.GetBytes(json);
        // Put attaches the UTF-8 bytes as a raw body, and switching the method to POST keeps that
        // raw JSON body rather than a form encoding.
        using var www = UnityWebRequest.Put("https://tordalor.example/api/clients", body);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        JSONNode result = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            this.GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
            passCreationIF.text = "";
        }
        else
        {
            // A "message" key means the account was refused; the password field is emptied on this
            // path as on the others.
            if (result["message"] != null)
            {
                this.GetComponent<MainMenuControl>().afficherInGameInfo((string)result["message"]);
                passCreationIF.text = "";
            }
            else
            {
                this.GetComponent<MainMenuControl>().afficherInGameInfo((string)result["mail"] + " account successfully created");
                // The log-in fields are filled with the created mail and the typed password so the
                // user can log in straight away, and then the creation password field is emptied.
                mailLogInIF.text = (string)result["mail"];
                passLogInIF.text = passCreationIF.text;
                this.GetComponent<MainMenuControl>().hideChangeUserPanel();
                passCreationIF.text = "";
            }
        }
        // This is reached on every path, which lets FixedUpdate log the end of the request.
        this.clientCreateTraite = false;
    }
    public IEnumerator createClientInDatabase()
    {
        // Only waits one second and does nothing else.
        yield return new WaitForSeconds(1.0f);
    }
}
/// <summary>
/// Serializable shape of a client record; JsonUtility maps each public field to a JSON key of the
/// same name.
/// </summary>
[Serializable]
public class JSONClient
{
    public int id;
    public string mail;
    public string firstname;
    public string name;
    public string pass;
    public string country;
    public bool full_licence;
    public bool pro_version;
    public bool jason;
    /// <summary>
    /// The log-in reply's key of the same name is compared against seconds since 1970.
    /// </summary>
    public long multiplayer_validity_pass;
    public int max_online_players;
    public int current_online_players;
    public int nb_max_user_created;
    public int nb_user_created;
    public bool news_letter_agree;
    public string token;//pour l'instant non utilisé
    public string company;
    public string street;
    public int zip_code;
    public string tva_number;
    public int type;
}
