/*
 * Handles client log-in, log-out and account creation from the main menu against a web API, with
 * the same request and reply handling as the in-game manager. It reports through MenuControl and
 * also drives status LEDs and a PRO indicator. A successful log-in fills Preferences.Instance from
 * the reply and saves the mail, the token and the auto-login choice in PlayerPrefs. It then either
 * opens the PRO configuration lock panel, or invites the user log-in and, for PRO clients,
 * downloads three images. Log-out clears only the in-memory session data and the input fields.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ClientManager : MonoBehaviour
{
    public InputField nameCreationIF;
    public InputField firstNameCreationIF;
    public InputField mailCreationIF;
    public InputField passCreationIF;
    public InputField mailLogInIF;
    public InputField passLogInIF;
    public Toggle newsletterAgreeCreationT;
    public Toggle autoLoginT;
    protected bool wantToCheckClientExist;
    protected bool wantToCheckClientLogin;
    protected bool wantToCreateClient;
    protected bool clientCreateTraite;
    protected bool clientExistTraite;
    protected bool clientLoginTraite;
    protected bool clientAlreadyExist;
    /// <summary>
    /// Shows who is logged in; Start makes it visible and logIn fills in its text.
    /// </summary>
    public Text connectionText;

    void Start()
    {
        this.wantToCreateClient = false;
        this.wantToCheckClientExist = false;
        this.wantToCheckClientLogin = false;
        this.clientLoginTraite = true;
        this.clientCreateTraite = true;
        this.clientExistTraite = true;
        this.clientAlreadyExist = true;
        // Sets the PRO indicator from whatever Preferences.Instance already holds before any
        // log-in.
        majAffichagePROVersion();
        connectionText.gameObject.SetActive(true);
    }

    void FixedUpdate()
    {
        // This logs once for each finished creation request whatever the outcome, because
        // createClient sets clientCreateTraite to false on every path.
        if (this.wantToCreateClient == true)
        {
            if (this.clientCreateTraite == false)
            {
                Debug.Log("User created");
                this.clientCreateTraite = true;
            }
        }
    }
    /// <summary>
    /// Clears the session in Preferences.Instance and all four input fields and turns the LED red,
    /// while the mail, token and auto-login choice saved in PlayerPrefs are left as they are.
    /// </summary>
    public void wantToLogout()
    {
        Preferences.Instance.windowsClientLoggedIn = false;
        Preferences.Instance.tordalorClientToken = "";
        Preferences.Instance.tordalorClientName = "";
        mailLogInIF.text = "";
        mailCreationIF.text = "";
        passCreationIF.text = "";
        passLogInIF.text = "";
        this.GetComponent<MenuControl>().setClientRedLed();
        Preferences.Instance.tordalorClientCompany = "";
    }
    /// <summary>
    /// The same entry point logs out when a client is already logged in; otherwise it starts a
    /// log-in with the field values if the network is reachable.
    /// </summary>
    public void wantToLogIn()
    {
        if (Preferences.Instance.windowsClientLoggedIn == true)
        {

            wantToLogout();
        }
        else
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                this.GetComponent<MenuControl>().afficheInfo("No web connexion!");
                return;
            }
            StartCoroutine(logIn(mailLogInIF.text, passLogInIF.text, autoLoginT.isOn));
        }
    }
    public void wantToLogIn(string mailt, string passt)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.GetComponent<MenuControl>().afficheInfo("No web connexion!");
            return;
        }
        // Keeps the saved auto-login choice, which logIn then writes back unchanged.
        StartCoroutine(logIn(mailt, passt, PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1));
    }

    public void majPreferencesWithJson(JSONNode monNode)
    {
        // Each cast reads the reply through SimpleJSON's conversions.
        Preferences.Instance.tordalorClientId = (int)monNode["id"];
        Preferences.Instance.bullUnlocked = (bool)monNode["jason"];//utilisé pour la version TORDALOR et PRO
        Preferences.Instance.licencePurchased = (bool)monNode["full_licence"];
        Preferences.Instance.proVersion = (bool)monNode["pro_version"];
        // Remaining seconds are the expiry minus now, with now expressed as seconds since 1970
        // (ticks / 10,000,000).
        long licenceRemainingMilliseconds = ((int)monNode["multiplayer_validity_pass"] - (DateTime.Now.Ticks - (new DateTime(1970, 1, 1)).Ticks) /10000000);
        // Truncating to whole days means less than one day left is not ok: 172,800 s gives 2 days
        // and 86,399 s gives 0.
        long licenceRemainingDay = licenceRemainingMilliseconds / 60 /60 / 24;
        if (licenceRemainingDay > 0)
        {
            Debug.Log("Multiplayer licence ok " + licenceRemainingDay);
            Preferences.Instance.abonnementMultiplayerEnCours = true;
        }else
        {
            Debug.Log("Multiplayer licence not ok " + licenceRemainingDay);
            Preferences.Instance.abonnementMultiplayerEnCours = false;
        }
        long licenceProRemainingMilliseconds = ((int)monNode["p_r_o_version_subscription_validity"] - (DateTime.Now.Ticks - (new DateTime(1970, 1, 1)).Ticks) / 10000000);
        long licenceProRemainingDay = licenceProRemainingMilliseconds / 60 / 60 / 24;
        // The subscription result replaces pro_version from the reply, and an active subscription
        // also forces bullUnlocked on.
        if (licenceProRemainingDay > 0)
        {
            Debug.Log("PRO licence ok " + licenceProRemainingDay);
            Preferences.Instance.proVersion = true;
            Preferences.Instance.bullUnlocked = true;//forcement débloqué en version Pro
        }
        else
        {
            Debug.Log("PRO licence not ok " + licenceProRemainingDay);
            Preferences.Instance.proVersion = false;
        }
        // Refreshes the indicator so it matches the proVersion just set.
        majAffichagePROVersion();
    }

    /// <summary>
    /// Turns the PRO indicator on or off, and does nothing when this object has no MenuControl.
    /// </summary>
    public void majAffichagePROVersion()
    {
        if (Preferences.Instance.proVersion)
        {
            if (this.GetComponent<MenuControl>() != null)
                this.GetComponent<MenuControl>().setPROIndicatorON();
        }
        else
        {
            if (this.GetComponent<MenuControl>() != null)
                this.GetComponent<MenuControl>().setPROIndicatorOFF();
        }
    }

    /// <summary>
    /// Fetches images 1 to 3 one after another with the session token. Each success stores the raw
    /// response bytes in image1, image2 or image3, and a failure is logged and leaves that slot
    /// unchanged.
    /// </summary>
    IEnumerator getWebImages()
    {
        for (var i = 1; i <= 3; i++)
        {
            using UnityWebRequest uwr = new UnityWebRequest("https://tordalor.example/api/clientsimages/" + i);
            uwr.method = "GET";
            uwr.SetRequestHeader("Content-Type", "application/json");
            uwr.SetRequestHeader("Authorization", Preferences.Instance.tordalorClientToken);
            // A request built with the constructor has no download handler, so one is set here to
            // collect the bytes.
            uwr.downloadHandler = new DownloadHandlerBuffer();
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                Debug.Log("Arcade image data received");
                switch (i)
                {
                    case 1:
                        Preferences.Instance.image1 = uwr.downloadHandler.data;
                        break;
                    case 2:
                        Preferences.Instance.image2 = uwr.downloadHandler.data;
                        break;
                    case 3:
                        Preferences.Instance.image3 = uwr.downloadHandler.data;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the same request as the in-game version: an escaped mail query, Basic credentials,
    /// and the password field cleared before sending.
    /// </summary>
    public IEnumerator logIn(string mailt, string passt, bool autolog)
    {
        this.wantToCheckClientExist = true;
        this.clientAlreadyExist = true;
        using UnityWebRequest www = UnityWebRequest.Get("https://tordalor.example/api/clients?mail=" + UnityWebRequest.EscapeURL(mailt ?? ""));
        passLogInIF.text = "";
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.basicAuthorization(mailt, passt));
        yield return www.SendWebRequest();
        // Parsed before the error check so that a server message can follow the generic error
        // text.
        JSONNode result = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            this.clientAlreadyExist = false;
            this.GetComponent<MenuControl>().afficheInfo("Error during Log In");
            if (result["message"] != null)
            {
                this.GetComponent<MenuControl>().afficheInfo(result["message"].Value);
            }
        }
        else
        {
            // A "message" key means the log-in was refused; any other reply is taken as the client
            // record.
            if (result["message"] != null)
            {
                this.clientAlreadyExist = false;
                this.GetComponent<MenuControl>().afficheInfo((string)result["message"]);

            }
            else
            {
                majPreferencesWithJson(result);
                PlayerPrefs.SetString("WindowsMail", mailt);
                // The Authorization response header is the session token, and getWebImages later
                // sends it from Preferences.Instance.
                PlayerPrefs.SetString("WindowsToken", www.GetResponseHeader("Authorization"));
                Preferences.Instance.windowsClientLoggedIn = true;
                this.GetComponent<MenuControl>().setClientGreenLed();
                Preferences.Instance.tordalorClientToken = www.GetResponseHeader("Authorization");
                this.GetComponent<MenuControl>().hideClientLogInPanel();
                // The display name is the company when it is present and not empty, and otherwise
                // the first name and the name.
                if (result["company"] != null && !result["company"].Equals(""))
                {
                    connectionText.text = "Connected with " + (string)result["company"] + " client account";
                    Preferences.Instance.tordalorClientName = (string)result["company"];
                    // Reads the stored auto-login value before autolog is saved below, so the
                    // notice follows the previous setting.
                    if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1)
                        this.GetComponent<MenuControl>().afficheInfo("Connected with " + (string)result["company"] + " client account", 2f);
                    Preferences.Instance.tordalorClientCompany = (string)result["company"];
                }
                else
                {
                    connectionText.text = "Connected with " + (string)result["firstname"] + " " + (string)result["name"] + " client account";
                    Preferences.Instance.tordalorClientName = (string)result["firstname"] + " " + (string)result["name"];
                    if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1)
                        this.GetComponent<MenuControl>().afficheInfo("Connected with " + (string)result["firstname"] + " " + (string)result["name"] + " client account", 2f);

                }
                // Saved only on success, so failed attempts keep the previous choice.
                PlayerPrefs.SetInt("WindowsAutoLogin", autolog ? 1 : 0);
                // A PRO client who has not yet been asked about the configuration lock gets that
                // panel first, and in that case this call skips the user log-in invitation and the
                // image download.
                if (Preferences.Instance.proVersion && PlayerPrefs.GetInt("PROLockAsked", 0) == 0)
                {
                    this.GetComponent<MenuControl>().showPROConfigurationLockPanel();
                }
                else
                {
                    if (PlayerPrefs.GetInt("askForPlayerSelection", 0)== 1 || PlayerPrefs.GetInt("numberOfPlayers", 0)==0 || Preferences.Instance.proVersion)
                    {
                        GetComponent<NavigationMenuPrincipal>().invitationAuLoginUser();
                    }
                    else
                    {
                        GetComponent<NavigationMenuPrincipal>().invitationAuLoginUser();
                    }
                    if(Preferences.Instance.proVersion)
                    {
                        // Images are requested only for PRO clients and only after the token has
                        // been stored.
                        StartCoroutine(getWebImages());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rejects offline use and a first name or name of two characters or fewer, so "Jo" fails and
    /// "Joe" passes.
    /// </summary>
    public void wantToCreateClients()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.GetComponent<MenuControl>().afficheInfo("No web connexion!");
            return;
        }
        if (firstNameCreationIF.text.Length <= 2)
        {
            this.GetComponent<MenuControl>().afficheInfo("You need to specify firstname!");
            return;
        }
        if (nameCreationIF.text.Length <= 2)
        {
            this.GetComponent<MenuControl>().afficheInfo("You need to specify name!");
            return;
        }
        StartCoroutine(createClient());
    }
    public IEnumerator createClient()
    {
        this.wantToCreateClient = true;
        this.clientCreateTraite = true;
        JSONClient clientAenvoyer = new JSONClient();
        clientAenvoyer.mail = mailCreationIF.text;
        clientAenvoyer.firstname = firstNameCreationIF.text;
        clientAenvoyer.name = nameCreationIF.text;
        clientAenvoyer.pass = passCreationIF.text;
        // Newsletter agreement counts only when the toggle exists and is active in the hierarchy.
        if (newsletterAgreeCreationT != null && newsletterAgreeCreationT.IsActive())
        {
            clientAenvoyer.news_letter_agree = newsletterAgreeCreationT.isOn;
        }else
        {
            clientAenvoyer.news_letter_agree = false;
        }
        clientAenvoyer.type = 0;//compte windows
        clientAenvoyer.country = "";
        clientAenvoyer.current_online_players = 0;
        clientAenvoyer.nb_user_created = 0;
        clientAenvoyer.full_licence = false;
        clientAenvoyer.max_online_players = 1;
        clientAenvoyer.nb_max_user_created = 4;
        string json = JsonUtility.ToJson(clientAenvoyer);
        byte[] body = System.Text.Encoding.UTF8.GetBytes(json);
        // Put supplies the raw UTF-8 body, and the method is then changed to POST so the JSON is
        // sent unchanged.
        using var www = UnityWebRequest.Put("https://tordalor.example/api/clients", body);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        JSONNode result = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            this.GetComponent<MenuControl>().afficheInfo(www.error);
            passCreationIF.text = "";
        }
        else
        {
            // A "message" key means the server refused the account, and the password field is
            // emptied on every path.
            if (result["message"] != null)
            {
                this.GetComponent<MenuControl>().afficheInfo((string)result["message"]);
                passCreationIF.text = "";
            }
            else
            {
                this.GetComponent<MenuControl>().afficheInfo((string)result["mail"] + " account successfully created");
                // On success the log-in fields receive the new mail and the typed password, ready
                // for a log-in.
                mailLogInIF.text = (string)result["mail"];
                passLogInIF.text = passCreationIF.text;
                this.GetComponent<MenuControl>().hideClientCreatePanel();
                passCreationIF.text = "";
            }
        }
        // Set on every path so that FixedUpdate logs the end of the request.
        this.clientCreateTraite = false;
    }
    public IEnumerator createClientInDatabase()
    {
        // Waits one second and does nothing else.
        yield return new WaitForSeconds(1.0f);
    }
}
