using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NavigationMenuPrincipal : MonoBehaviour, MPLobbyListener
{

    public string niveauACharger = "";
    AndroidJavaClass jcReceveur;
    AndroidJavaObject receveur;
    AndroidJavaClass jcActivite;
    AndroidJavaObject playerActivityContext;

    public GUISkin guiSkin;
    public bool mAuthenticating;
    private float compteur;
    private bool demarrerJeu;

    public Image juny;
    public Image jason;
    public Image ingy;
    public Image dan;
    public Image junyM;
    public Image jasonM;
    public Image danM;
    public Image ingyM;

    public Image[] imageCadenasNiveau;
    public Image[] masquesGrisPlayer;
    public Image[] masquesGrisDistances;
    public GameObject[] playerButtons;
    public bool estSurTV;
    public Text[] texteNiveau;
    public Sprite spriteLocked;
    public Sprite spriteUnlocked;

    public bool wantToStayOffline;
    public bool wantToPlayMultiplayer;
    public bool wantToCreateMultiplayerRoom;
    private float timeLogin;
    public int indiceAffichageMultiplayerRooms;

    public GameObject d100;
    public GameObject d400;
    public GameObject d1000;
    public GameObject d2000;
    public GameObject d5000;
    public GameObject d10000;
    public GameObject d21097;
    public GameObject d42195;
    public GameObject txtSelection;

    private string m_PublicKey_Base64 = "YOUR_LICENSE_PUBLIC_KEY_BASE64";

    private float loginTimeout = 40;

    private void Awake()
    {

    }

    private void Start()
    {
        authetificationEnCours = false;
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
        timeLogin = 0;
        majTxtNiveau();
        StartCoroutine(CheckVersion());
        majCouleurPlayer();
        majCouleursDistance();
        majCouleursLevel();
        majDistancesNiveau();
        actionDemarrageRealisee = false;
    }

    public void downloadNewVersion()
    {
        Application.OpenURL("https://fitness-game.example/download-arcade-fitness-windows");
        GetComponent<MenuControl>().hideDownloadPanel();
    }

    private IEnumerator downloadNewVersionCoroutine()
    {
        Application.OpenURL("https://fitness-game.example/lastWorkouts");
        WWW w = new WWW("https://fitness-game.example");
        yield return w;

        Debug.Log("Download new version");
    }

    private IEnumerator CheckVersion()
    {

        using WWW w = new WWW("https://fitness-game.example/Arcade_Fitness_Version.txt");
        yield return w;
        String texteVersion = w.text.Trim();
        float versionOnServer = 1.0f;
        try
        {
            versionOnServer = float.Parse(texteVersion, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch
        {
            Debug.Log("Error with version convertion");
            versionOnServer = Preferences.VERSION;
        }

        if (versionOnServer > Preferences.VERSION)
        {
            this.GetComponent<MenuControl>().showDownloadPanel();
            Preferences.Instance.versionUpToDate = false;
        }

    }

    private bool IsMAC(string MAC)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(MAC, @"(([a-f]|[0-9]|[A-F]){2}\:){5}([a-f]|[0-9]|[A-F]){2}\b");
    }

    public void Authenticate1()
    {

    }


    public void askForLocationPermission()
    {

    }

    public void playWithoutSensor()
    {

        GetComponent<MenuControl>().hideWithoutSensorAskPanel();
        PlayerPrefs.SetInt("playWithoutSensorAsked", 1);
        PlayerPrefs.SetInt("strideType", 11);
        launchGame();

    }

    public void playWithSensor()
    {
        GetComponent<MenuControl>().hideWithoutSensorAskPanel();
        PlayerPrefs.SetInt("playWithoutSensorAsked", 1);
        launchGame();
    }

    public void launchGame()
    {

        if (estSurAndroidTV())
        {
            if (PlayerPrefs.GetInt("ArcadeRunningSettings", 0) == 0)
            { setManualMode(); }
        }


        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
#if UNITY_ANDROID
            if (Preferences.Instance.androidTV)
            {
                GetComponent<MenuControl>().hideMultiplayerBoardListPanel();
            }
            else
            {
                GetComponent<MenuControl>().hideConnectionChecksPanel();
            }
#elif UNITY_WEBGL
            GetComponent<MenuControl>().hideConnectionChecksPanel();
#else
            GetComponent<MenuControl>().hideTrainingSelectorPanel();
#endif
            return;
        }
        if (GetComponent<MenuControl>() != null)
        {
            GetComponent<MenuControl>().showLoadingGamePanel();
        }

        Destroy(GameObject.Find("SensorManager"));
        demarrerJeu = true;
    }

    public void onPlayGame()
    {


        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            Debug.Log("Want to play multiplayer");
            GetComponent<PUNMenu>().CreateGame();
            return;
        }

        if (GetComponent<MenuControl>().isShowingLoadingGamePanel)
        {
            return;
        }
        else
        {
            RetainedUserPicksScript.Instance.multiplayerGame = false;
            niveauACharger = Preferences.Instance.levelType + Preferences.Instance.levelDistance;
#if UNITY_WEBGL
            launchGame();
            return;
#endif

            if (PlayerPrefs.GetInt("isTrainingModeOn", 1) == 0)
            {
                launchGame();
            }
            else
            {
#if UNITY_ANDROID
                if (Preferences.Instance.androidTV)
                {
                    GetComponent<MenuControl>().hideMultiplayerBoardListPanel();
                }
                else
                {
                    GetComponent<MenuControl>().showTrainingSelectorPanel();
                }
#elif UNITY_WEBGL
#else
                GetComponent<MenuControl>().showTrainingSelectorPanel();
#endif

            }
        }
    }

    public void setManualMode()
    {
        PlayerPrefs.SetInt("strideType", 11);
        PlayerPrefs.SetInt("firstJumpDone", 1);

    }

    public static bool estSurAndroidTV()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
                return Preferences.Instance.androidTV;
#elif UNITY_EDITOR
                return false;
#else
                return false;
#endif
    }

    public void onFacebookPageLoad()
    {
        Application.OpenURL("https://www.facebook.com/examplefitnessgame");
    }

    public void onDiscordPageLoad()
    {
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    public void onStravaPageLoad()
    {
        Application.OpenURL("https://www.strava.com/clubs/arcade-fitness-cycling");
    }

    public void onSignIn()
    {
        Preferences.Instance.googleConnected = false;
        GetComponent<MenuControl>().setClientRedLed();
    }

    public void invitationAuLoginUser()
    {
        if (Preferences.Instance.proVersion)
        {

            GameObject.Find("Interface").GetComponent<MenuControl>().showProLogInPanel();

        }
        else
        {
            if (PlayerPrefs.GetInt("PlayerAutoLogin", 0) == 1)
            {
                GetComponent<PlayerManager>().pseudoLogInIF.text = PlayerPrefs.GetString("PlayerDefaultPseudo", "");
                GetComponent<PlayerManager>().passLogInIF.text = PlayerPrefs.GetString("PlayerDefaultToken", "");
                GetComponent<PlayerManager>().wantToLogIn();
            }
            else
            {
                GameObject.Find("Interface").GetComponent<MenuControl>().showProLogInPanel();
            }
        }
    }

    public void onPlayMultiplayerGame()
    {
        RetainedUserPicksScript.Instance.multiplayerGame = true;

        if (PlayerPrefs.GetInt("oneLevelFinished", 0) == 0)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You need to complete a level in Training Mode before being able to play Online.");
            return;
        }
        if (!Preferences.Instance.windowsClientLoggedIn)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You need to be logged in with your client account in order to access Online Mode.");
            return;
        }



        PlayerPrefs.SetInt("ElementInUse", Preferences.Instance.joueurChoisi);
        RetainedUserPicksScript.Instance.multiplayerGame = true;
        if (PhotonNetwork.connected)
        {
            wantToPlayMultiplayer = true;
#if UNITY_ANDROID
            if (Preferences.Instance.androidTV)
            {
                GetComponent<MenuControl>().showMultiplayerBoardListPanel();
            }
            else
            {
                GetComponent<MenuControl>().showMultiplayerRoomsPanel();
            }
#elif UNITY_WEBGL
            GetComponent<MenuControl>().showMultiplayerBoardListPanel();
#else
            GetComponent<MenuControl>().showMultiplayerRoomsPanel();
#endif
        }
        else
        {
            if (PlayerPrefs.GetInt("strideType", 7) == 11 && Preferences.Instance.userLoggedIn)
            {
                //on coche directement le capteur comme correct puisque manual mode
                Preferences.Instance.multiplayerSensorStatus = Preferences.SENSOR_CHECKED;
                GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().OnMultiplayerSensorChecked();
            }
            else
            {

                if (Preferences.Instance.userLoggedIn)
                {
                    if (GameObject.Find("SensorManager").GetComponent<SensorManager>().strideType != 7)
                    {
                        GetComponent<MenuControl>().afficheInfo("Scanning for sensor...", 2);

                    }
                    GameObject.Find("Interface").GetComponent<MenuControl>().showSensorCheckPanel();
                    GameObject.Find("SensorManager").GetComponent<SensorManager>().searchSensor();
                }
                else
                {
                    if ((PlayerPrefs.GetInt("askForPlayerSelection", 0) == 1) || (PlayerPrefs.GetInt("numberOfPlayers", 0) == 0))
                    {
                        wantToPlayMultiplayer = true;

                        invitationAuLoginUser();

                    }
                    else
                    {
                        if (Preferences.Instance.proVersion)
                        {
                            wantToPlayMultiplayer = true;
                            GameObject.Find("Interface").GetComponent<MenuControl>().showProLogInPanel();
                        }
                        else
                        {
                            wantToPlayMultiplayer = true;
                            invitationAuLoginUser();
                        }
                    }
                }
            }
        }

    }

    //Delegates after connection checks
    public void OnMultiplayerSensorChecked()
    {

        if (Preferences.Instance.multiplayerSensorStatus == Preferences.SENSOR_CHECKED)
        {
            GetComponent<MenuControl>().hideSensorCheckPanel();
            Debug.Log("Before Entered nickname...");
            GetComponent<PUNMenu>().EnteredNickname();
            Debug.Log("After Entered nickname...");
        }
        else
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Sensor needs to be connected before playing online");
        }
    }

    public void startMultiplayerGameForReal()
    {
        GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Starting multiplayer Game");
    }
    public void onLeaderBoardShow()
    {

        Application.OpenURL("https://fitness-game.example/lastWorkouts");
    }

    public void onQuitApp()
    {
        resetAccount();

        Application.Quit();
    }

    public void onShowAchievments()
    {
        Application.OpenURL("https://fitness-game.example/best-scores");
    }

    public void onStatisticsView()
    {
    }

    public void resetUserAccount()
    {

        Preferences.Instance.nbBombes = 0;
        Preferences.Instance.nbPieces = 0;
        Preferences.Instance.savedGameLoading = false;
        Preferences.Instance.savedGameLoaded = false;
        Preferences.Instance.dstParcourue = 0;
        Preferences.Instance.cyclingDistance = 0;
        Preferences.Instance.timePlayed = 0;
        Preferences.Instance.niveauChoisi = 0;
        Preferences.Instance.joueurChoisi = 0;
        Preferences.Instance.tordalorUserToken = null;
        Preferences.Instance.userLoggedIn = false;
        Preferences.Instance.tordalorUserName = "";
        Preferences.Instance.playerName = "";
        PlayerPrefs.SetInt("FitnessLevel", 3);
        PlayerPrefs.SetString("stravaToken0", "");
        PlayerPrefs.SetString("stravaToken1", "");
        PlayerPrefs.SetString("stravaToken2", "");
        PlayerPrefs.SetString("stravaToken3", "");
        PlayerPrefs.SetString("stravaToken4", "");
        PlayerPrefs.SetInt("AILevel", 6);
        PlayerPrefs.SetInt("HRActive", 0);
        PlayerPrefs.SetInt("stravaAuto", 0);
        PlayerPrefs.SetInt("mailAuto", 0);
        PlayerPrefs.SetString("mailAdress", "");
        PlayerPrefs.SetFloat("FTPValue", 180);

    }

    public void resetAccount()
    {
        resetUserAccount();
        GetComponent<MenuControl>().setClientRedLed();
        Preferences.Instance.googleConnected = false;

        Preferences.Instance.windowsClientLoggedIn = false;
        Preferences.Instance.tordalorClientCompany = "";

        Preferences.Instance.validiteMultiplayer = 0;
        Preferences.Instance.validitePRO = 0;

        Preferences.Instance.licencePurchased = false;
        Preferences.Instance.bullUnlocked = false;
        Preferences.Instance.proVersion = false;

        Preferences.Instance.levelType = "Steeple";
        Preferences.Instance.levelDistance = "400";

        Preferences.Instance.tordalorClientName = "";
        Preferences.Instance.abonnementMultiplayerEnCours = false;
        Preferences.Instance.tordalorClientToken = null;


        GetComponent<ClientManager>().connectionText.text = "Non connected";
        wantToStayOffline = true;
        GetComponent<MenuControl>().setPROIndicatorOFF();
    }

    public void onInfo()
    {
        if (!estSurAndroidTV())
        {
            Application.OpenURL("https://fitness-game.example/arcade-running-howto");
        }
        else
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Get more info and help on our webpage : www.fitness-game.example");
        }

    }
    public void onPreSignOut()
    {
        if (Preferences.Instance.proVersion && PlayerPrefs.GetInt("PROConfigurationLock", 0) == 1)
        {
            GetComponent<MenuControl>().showPROLogoutPassPanel();
        }
        else
        {
            onSignOut();
        }
    }

    public void onSignOut()
    {
        if (wantToStayOffline)
        {

            wantToStayOffline = false;
            mAuthenticating = false;
            this.GetComponent<MenuControl>().showClientLogInPanel();
        }
        else
        {

            Preferences.Instance.windowsClientLoggedIn = false;
            GetComponent<MenuControl>().afficheInfo("Successfully signed out !");
            PlayerPrefs.SetInt("WindowsAutoLogin", 0);
            PlayerPrefs.SetString("WindowsToken", "");
            resetAccount();

            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You are logged out, your game and scores will not be saved...");
            GameObject.Find("Interface").GetComponent<PlayerManager>().wantToLogOut();
        }
    }

    void Update()
    {
        if (Preferences.Instance.googleConnected)
        {
            if (!Preferences.Instance.savedGameLoaded && !Preferences.Instance.savedGameLoading)
            {
                Preferences.Instance.savedGameLoading = true;
                GameObject.Find("Interface").GetComponent<NiveauGoogle>().LoadFromCloud();
            }
        }
        else
        {
            if (!mAuthenticating && !wantToStayOffline)
            {
                Authenticate1();
                authetificationEnCours = true;
            }
        }
        HideLobby();

        if (Input.GetKeyDown(KeyCode.Return) && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
        {
            if (EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null)
            {
                if (GetComponent<MenuControl>().isShowingProLogInPanel)
                {
                    GetComponent<PlayerManager>().wantToLogIn();
                    return;
                }
                else if (GetComponent<MenuControl>().isShowingClientLogInPanel)
                {
                    GetComponent<ClientManager>().wantToLogIn();
                }
            }
            if (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() != null)
            {
                EventSystem.current.currentSelectedGameObject.GetComponent<Button>().onClick.Invoke();
            }
        }
    }

    public void majCadenasJoueurs()
    {
        if (Preferences.Instance.bullUnlocked)
        {
            jason.sprite = spriteUnlocked;
            jasonM.sprite = spriteUnlocked;
        }
        else
        {
            jasonM.sprite = spriteLocked;
            jason.sprite = spriteLocked;
        }

        if (Preferences.Instance.horseUnlocked)
        {
            juny.sprite = spriteUnlocked;
            junyM.sprite = spriteUnlocked;
        }
        else
        {
            juny.sprite = spriteLocked;
            junyM.sprite = spriteLocked;
        }

        if (Preferences.Instance.frogUnlocked)
        {
            ingy.sprite = spriteUnlocked;
            ingyM.sprite = spriteUnlocked;
        }
        else
        {
            ingyM.sprite = spriteLocked;
            ingy.sprite = spriteLocked;
        }

        if (Preferences.Instance.pigUnlocked)
        {
            dan.sprite = spriteUnlocked;
            danM.sprite = spriteUnlocked;
        }
        else
        {
            dan.sprite = spriteLocked;
            danM.sprite = spriteLocked;
        }

    }

    public void majDistancesNiveau()
    {
        if (Preferences.Instance.ridingMode)
        {
            texteNiveau[0].text = "250m";
            texteNiveau[1].text = "1k";
            texteNiveau[2].text = "2.5k";
            texteNiveau[3].text = "5k";
            texteNiveau[4].text = "12.5k";
            texteNiveau[5].text = "25k";
            texteNiveau[6].text = "53k";
            texteNiveau[7].text = "106k";

        }
        else
        {
            texteNiveau[0].text = "100";
            texteNiveau[1].text = "400";
            texteNiveau[2].text = "1000";
            texteNiveau[3].text = "2000";
            texteNiveau[4].text = "5000";
            texteNiveau[5].text = "10000";
            texteNiveau[6].text = "21097";
            texteNiveau[7].text = "42195";

        }
    }

    public void majMasquesGris()
    {
        float alpha = 1.0f;
        //if players not unlocked, they should be grey
        if (!Preferences.Instance.horseUnlocked)
        {
            masquesGrisPlayer[3].color = new Color(masquesGrisPlayer[3].color.r, masquesGrisPlayer[3].color.g, masquesGrisPlayer[3].color.b, alpha);
            masquesGrisPlayer[10].color = new Color(masquesGrisPlayer[10].color.r, masquesGrisPlayer[10].color.g, masquesGrisPlayer[10].color.b, alpha);
        }
        if (!Preferences.Instance.bullUnlocked)
        {
            masquesGrisPlayer[4].color = new Color(masquesGrisPlayer[4].color.r, masquesGrisPlayer[4].color.g, masquesGrisPlayer[4].color.b, alpha);
            masquesGrisPlayer[11].color = new Color(masquesGrisPlayer[11].color.r, masquesGrisPlayer[11].color.g, masquesGrisPlayer[11].color.b, alpha);
        }
        if (!Preferences.Instance.frogUnlocked)
        {
            masquesGrisPlayer[5].color = new Color(masquesGrisPlayer[5].color.r, masquesGrisPlayer[5].color.g, masquesGrisPlayer[5].color.b, alpha);
            masquesGrisPlayer[12].color = new Color(masquesGrisPlayer[12].color.r, masquesGrisPlayer[12].color.g, masquesGrisPlayer[12].color.b, alpha);
        }
        if (!Preferences.Instance.pigUnlocked)
        {
            masquesGrisPlayer[6].color = new Color(masquesGrisPlayer[6].color.r, masquesGrisPlayer[6].color.g, masquesGrisPlayer[6].color.b, alpha);
            masquesGrisPlayer[13].color = new Color(masquesGrisPlayer[13].color.r, masquesGrisPlayer[13].color.g, masquesGrisPlayer[13].color.b, alpha);
        }
    }

    public void majCadenasNiveau()
    {
        float alpha = 1.0f;
        float halfAlpha = 0.5f;
        majMasquesGris();

        masquesGrisDistances[6].color = new Color(masquesGrisDistances[6].color.r, masquesGrisDistances[6].color.g, masquesGrisDistances[6].color.b, alpha);
        masquesGrisDistances[7].color = new Color(masquesGrisDistances[7].color.r, masquesGrisDistances[7].color.g, masquesGrisDistances[7].color.b, alpha);
        if (!RetainedUserPicksScript.Instance.multiplayerGame)
        {
            if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
            {
                foreach (Image item in imageCadenasNiveau)
                {
                    item.sprite = (spriteUnlocked);
                }
                return;
            }
            masquesGrisDistances[0].color = Preferences.Instance.CouleurGris;
            masquesGrisDistances[1].color = Preferences.Instance.CouleurGris;

            imageCadenasNiveau[0].sprite = (spriteUnlocked);
            imageCadenasNiveau[1].sprite = (spriteUnlocked);
            if (Preferences.Instance.levelType.Equals("Space") || Preferences.Instance.levelType.Equals("Castle"))
            {
                imageCadenasNiveau[2].sprite = (spriteLocked);
                imageCadenasNiveau[3].sprite = (spriteLocked);
                imageCadenasNiveau[4].sprite = (spriteLocked);
                imageCadenasNiveau[5].sprite = (spriteLocked);
                imageCadenasNiveau[6].sprite = (spriteLocked);
                imageCadenasNiveau[7].sprite = (spriteLocked);
                masquesGrisDistances[2].color = Preferences.Instance.CouleurGrisLocked;
                masquesGrisDistances[3].color = Preferences.Instance.CouleurGrisLocked;
                masquesGrisDistances[4].color = Preferences.Instance.CouleurGrisLocked;
                masquesGrisDistances[5].color = Preferences.Instance.CouleurGrisLocked;
            }
            else if (Preferences.Instance.levelType.Equals("Trail") || Preferences.Instance.levelType.Equals("Steeple"))
            {
                imageCadenasNiveau[2].sprite = (spriteUnlocked);
                imageCadenasNiveau[3].sprite = (spriteLocked);
                imageCadenasNiveau[4].sprite = (spriteLocked);
                imageCadenasNiveau[5].sprite = (spriteLocked);
                imageCadenasNiveau[6].sprite = (spriteLocked);
                imageCadenasNiveau[7].sprite = (spriteLocked);
                masquesGrisDistances[2].color = Preferences.Instance.CouleurGris;
                masquesGrisDistances[3].color = Preferences.Instance.CouleurGrisLocked;
                masquesGrisDistances[4].color = Preferences.Instance.CouleurGrisLocked;
                masquesGrisDistances[5].color = Preferences.Instance.CouleurGrisLocked;
            }
            else
            {
                imageCadenasNiveau[2].sprite = (spriteUnlocked);
                imageCadenasNiveau[3].sprite = (spriteUnlocked);
                imageCadenasNiveau[4].sprite = (spriteLocked);
                imageCadenasNiveau[5].sprite = (spriteLocked);
                imageCadenasNiveau[6].sprite = (spriteLocked);
                imageCadenasNiveau[7].sprite = (spriteLocked);
                masquesGrisDistances[2].color = Preferences.Instance.CouleurGris;
                masquesGrisDistances[3].color = Preferences.Instance.CouleurGris;
                masquesGrisDistances[4].color = Preferences.Instance.CouleurGrisLocked;
                masquesGrisDistances[5].color = Preferences.Instance.CouleurGrisLocked;
            }
        }
        else
        {
            for (int i = 0; i < masquesGrisDistances.Length; i++)
            {
                masquesGrisDistances[i].color = new Color(masquesGrisDistances[i].color.r, masquesGrisDistances[i].color.g, masquesGrisDistances[i].color.b, alpha);
            }


            if ((Preferences.Instance.validiteMultiplayer >= (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond)) || Preferences.Instance.abonnementMultiplayerEnCours)
            {
                if (Preferences.Instance.licencePurchased)
                {
                    for (int i = 0; i < masquesGrisDistances.Length; i++)
                    {
                        masquesGrisDistances[i].color = new Color(masquesGrisDistances[i].color.r, masquesGrisDistances[i].color.g, masquesGrisDistances[i].color.b, halfAlpha);
                    }
                }
                else
                {
                    masquesGrisDistances[0].color = new Color(masquesGrisDistances[0].color.r, masquesGrisDistances[0].color.g, masquesGrisDistances[0].color.b, halfAlpha);

                    masquesGrisDistances[1].color = new Color(masquesGrisDistances[1].color.r, masquesGrisDistances[1].color.g, masquesGrisDistances[1].color.b, halfAlpha);

                    if (Preferences.Instance.levelType.Equals("Space") || Preferences.Instance.levelType.Equals("Castle"))
                    {
                        masquesGrisDistances[2].color = new Color(masquesGrisDistances[2].color.r, masquesGrisDistances[2].color.g, masquesGrisDistances[2].color.b, alpha);
                        masquesGrisDistances[3].color = new Color(masquesGrisDistances[3].color.r, masquesGrisDistances[3].color.g, masquesGrisDistances[3].color.b, alpha);
                        masquesGrisDistances[4].color = new Color(masquesGrisDistances[4].color.r, masquesGrisDistances[4].color.g, masquesGrisDistances[4].color.b, alpha);
                        masquesGrisDistances[5].color = new Color(masquesGrisDistances[5].color.r, masquesGrisDistances[5].color.g, masquesGrisDistances[5].color.b, alpha);
                    }
                    else if (Preferences.Instance.levelType.Equals("Trail") || Preferences.Instance.levelType.Equals("Steeple"))
                    {
                        masquesGrisDistances[2].color = new Color(masquesGrisDistances[2].color.r, masquesGrisDistances[2].color.g, masquesGrisDistances[2].color.b, halfAlpha);
                        masquesGrisDistances[3].color = new Color(masquesGrisDistances[3].color.r, masquesGrisDistances[3].color.g, masquesGrisDistances[3].color.b, alpha);
                        masquesGrisDistances[4].color = new Color(masquesGrisDistances[4].color.r, masquesGrisDistances[4].color.g, masquesGrisDistances[4].color.b, alpha);
                        masquesGrisDistances[5].color = new Color(masquesGrisDistances[5].color.r, masquesGrisDistances[5].color.g, masquesGrisDistances[5].color.b, alpha);
                    }
                    else
                    {
                        masquesGrisDistances[2].color = new Color(masquesGrisDistances[2].color.r, masquesGrisDistances[2].color.g, masquesGrisDistances[2].color.b, halfAlpha);
                        masquesGrisDistances[3].color = new Color(masquesGrisDistances[3].color.r, masquesGrisDistances[3].color.g, masquesGrisDistances[3].color.b, halfAlpha);
                        masquesGrisDistances[4].color = new Color(masquesGrisDistances[4].color.r, masquesGrisDistances[4].color.g, masquesGrisDistances[4].color.b, alpha);
                        masquesGrisDistances[5].color = new Color(masquesGrisDistances[5].color.r, masquesGrisDistances[5].color.g, masquesGrisDistances[5].color.b, alpha);
                    }
                }

            }
            else
            {
                masquesGrisDistances[0].color = new Color(masquesGrisDistances[0].color.r, masquesGrisDistances[0].color.g, masquesGrisDistances[0].color.b, halfAlpha);

            }

            if ((Preferences.Instance.validiteMultiplayer >= (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond)) || Preferences.Instance.abonnementMultiplayerEnCours || Preferences.Instance.proVersion)
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    foreach (Image item in imageCadenasNiveau)
                    {
                        item.sprite = (spriteUnlocked);
                    }
                }
                else
                {
                    imageCadenasNiveau[0].sprite = (spriteUnlocked);
                    imageCadenasNiveau[1].sprite = (spriteUnlocked);

                    if (Preferences.Instance.levelType.Equals("Space") || Preferences.Instance.levelType.Equals("Castle"))
                    {
                        imageCadenasNiveau[2].sprite = (spriteLocked);
                        imageCadenasNiveau[3].sprite = (spriteLocked);
                        imageCadenasNiveau[4].sprite = (spriteLocked);
                        imageCadenasNiveau[5].sprite = (spriteLocked);
                        imageCadenasNiveau[6].sprite = (spriteLocked);
                        imageCadenasNiveau[7].sprite = (spriteLocked);
                    }
                    else if (Preferences.Instance.levelType.Equals("Trail") || Preferences.Instance.levelType.Equals("Steeple"))
                    {
                        imageCadenasNiveau[2].sprite = (spriteUnlocked);
                        imageCadenasNiveau[3].sprite = (spriteLocked);
                        imageCadenasNiveau[4].sprite = (spriteLocked);
                        imageCadenasNiveau[5].sprite = (spriteLocked);
                        imageCadenasNiveau[6].sprite = (spriteLocked);
                        imageCadenasNiveau[7].sprite = (spriteLocked);
                    }
                    else
                    {
                        imageCadenasNiveau[2].sprite = (spriteUnlocked);
                        imageCadenasNiveau[3].sprite = (spriteUnlocked);
                        imageCadenasNiveau[4].sprite = (spriteLocked);
                        imageCadenasNiveau[5].sprite = (spriteLocked);
                        imageCadenasNiveau[6].sprite = (spriteLocked);
                        imageCadenasNiveau[7].sprite = (spriteLocked);
                    }
                }

            }

            else
            {
                foreach (Image item in imageCadenasNiveau)
                {
                    item.sprite = (spriteLocked);
                }
                //et on passe le 100m pour imitation
                imageCadenasNiveau[0].sprite = (spriteUnlocked);
            }
        }

    }

    public string running2CyclingDst(string dst)
    {
        switch (dst)
        {
            case "100": return "250m";
            case "400": return "1k";
            case "1000": return "2.5k";
            case "2000": return "5k";
            case "5000": return "12.5k";
            case "10000": return "25k";
            case "21097": return "53k";
            case "42195": return "106k";
            default: return "unknown";
        }
    }

    public void majTxtNiveau()
    {
        if (GameObject.Find("TxtSelection") != null)
        {
            if (!Preferences.Instance.ridingMode)
            {

                txtSelection.GetComponent<Text>().text = "Selected : " + Preferences.numJoueurToNom(Preferences.Instance.joueurChoisi) + " on " + ((Preferences.Instance.isSteeple) ? "Steeple" : Preferences.Instance.levelType) + " level for " + Preferences.Instance.levelDistance + " m";
            }
            else
            {
                txtSelection.GetComponent<Text>().text = "Selected : " + Preferences.numJoueurToNom(Preferences.Instance.joueurChoisi) + " on " + ((Preferences.Instance.isSteeple) ? "Steeple" : Preferences.Instance.levelType) + " level for " + running2CyclingDst(Preferences.Instance.levelDistance);
            }
        }

    }

    private bool _showLobbyDialog, authetificationEnCours;
    private string _lobbyMessage;
    private bool affichageScore = false;

    public void FixedUpdate()
    {

        if (!actionDemarrageRealisee)
        {
            actionDemarrageRealisee = true;
            if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1 && !Preferences.Instance.windowsClientLoggedIn)
            {
                ClientManager cltManager = GetComponent<ClientManager>();
                GetComponent<MenuControl>().afficheInfo("Logging in to Arcade Fitness...");
                Debug.Log("Logging in to Arcade Fitness");
                cltManager.wantToLogIn(PlayerPrefs.GetString("WindowsMail", ""), PlayerPrefs.GetString("WindowsToken", ""));
            }
            else if (!Preferences.Instance.windowsClientLoggedIn)
            {
                GetComponent<MenuControl>().showClientLogInPanel();
            }
            else if (Preferences.Instance.userLoggedIn)
            {
                GetComponent<NiveauGoogle>().majAffichage(GameObject.Find("Interface").GetComponent<MenuControl>().googleLoadingOn);
                GetComponent<MenuControl>().showUserInfoPanel();
                StartCoroutine(GetComponent<PlayerManager>().majPlayerText("User : " + Preferences.Instance.tordalorUserName));
                GetComponent<ClientManager>().connectionText.text = "Connected with " + Preferences.Instance.tordalorClientName + " client account";
            }
        }
        if (!niveauACharger.Equals("") && demarrerJeu)
        {
            compteur = compteur + Time.deltaTime;

            if (compteur > 0.2f)
            {
                SceneManager.LoadScene(niveauACharger);
            }
        }

        if (mAuthenticating)
        {
            timeLogin += Time.deltaTime;
            if (timeLogin > loginTimeout)
            {
                if (GameObject.Find("Interface").GetComponent<MenuControl>().googleLoadingOn)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().hideGoogleLoadingPanel();
                }
                GameObject.Find("Interface").GetComponent<MenuControl>().showToggleGoogleImpossiblePanel();
                wantToStayOffline = true;
                timeLogin = 0;
                mAuthenticating = false;
                resetAccount();
            }
        }

        //si on redemarre 
        if (Preferences.Instance.redemarrer)
        {
            compteur = compteur + Time.deltaTime;
            if (compteur > 0.5)
            {

                compteur = 0;
                Preferences.Instance.redemarrer = false;
                onPlayGame();
            }
        }
    }

    bool actionDemarrageRealisee;

    public void SetLobbyStatusMessage(string message)
    {
        _lobbyMessage = message;

    }
    public void HideLobby()
    {

        _lobbyMessage = "";
        _showLobbyDialog = false;
    }


    public void OnGUI()
    {
        if (_showLobbyDialog)
        {
            GUI.skin = guiSkin;
            GUI.Box(new Rect(
                Screen.width * .25f, Screen.height * .4f,
                Screen.width * .5f, Screen.height * .5f),
                _lobbyMessage);
        }
    }

    public void selectBoy()
    {
        if (Preferences.joueurUnlocked(0))
        {
            Preferences.Instance.joueurChoisi = 0;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().infoPlayerLocked();
        }
    }

    public void selectCow()
    {
        if (Preferences.joueurUnlocked(2))
        {
            Preferences.Instance.joueurChoisi = 2;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().infoPlayerLocked();
        }
    }
    public void selectHorse()
    {
        if (Preferences.joueurUnlocked(3))
        {
            Preferences.Instance.joueurChoisi = 3;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().infoJunyLocked();
        }
    }

    public void selectSheep()
    {
        if (Preferences.joueurUnlocked(5))
        {
            Preferences.Instance.joueurChoisi = 5;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().infoPlayerLocked();
        }
    }
    public void selectPig()
    {
        if (Preferences.joueurUnlocked(4))
        {
            Preferences.Instance.joueurChoisi = 4;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().infoDanLocked();
        }
    }

    public void selectBull()
    {
        if (Preferences.joueurUnlocked(1))
        {
            Preferences.Instance.joueurChoisi = 1;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().showJasonPanel();
        }
    }
    public void selectFrog()
    {
        if (Preferences.joueurUnlocked(6))
        {
            Preferences.Instance.joueurChoisi = 6;
            majTxtNiveau();
            majCouleurPlayer();
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                GetComponent<PUNMenu>().multiplayerCharacterUpdate();
            }
        }
        else
        {
            if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                GameObject.Find("Interface").GetComponent<MenuControl>().infoIngyLocked();
        }
    }

    public void majCouleurPlayer()
    {
        GameObject buttonTout;
        GameObject buttonTeteOnly;

        buttonTout = playerButtons[0];
        buttonTeteOnly = playerButtons[7];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        buttonTout = playerButtons[1];
        buttonTeteOnly = playerButtons[8];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        buttonTout = playerButtons[2];
        buttonTeteOnly = playerButtons[9];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        buttonTout = playerButtons[3];
        buttonTeteOnly = playerButtons[10];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        buttonTout = playerButtons[4];
        buttonTeteOnly = playerButtons[11];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        buttonTout = playerButtons[5];
        buttonTeteOnly = playerButtons[12];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        buttonTout = playerButtons[6];
        buttonTeteOnly = playerButtons[13];
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurGris;

        switch (Preferences.Instance.joueurChoisi)
        {
            case 0:
                buttonTout = playerButtons[Preferences.Instance.joueurChoisi];
                buttonTeteOnly = playerButtons[Preferences.Instance.joueurChoisi + 7];
                break;
            case 1:
                buttonTout = playerButtons[4];
                buttonTeteOnly = playerButtons[11];
                break;
            case 2:
                buttonTout = playerButtons[1];
                buttonTeteOnly = playerButtons[8];
                break;
            case 3:
                buttonTout = playerButtons[3];
                buttonTeteOnly = playerButtons[10];
                break;
            case 4:
                buttonTout = playerButtons[6];
                buttonTeteOnly = playerButtons[13];
                break;
            case 5:
                buttonTout = playerButtons[2];
                buttonTeteOnly = playerButtons[9];
                break;
            case 6:
                buttonTout = playerButtons[5];
                buttonTeteOnly = playerButtons[12];
                break;
        }
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurBleu;
        buttonTeteOnly.GetComponent<Image>().color = Preferences.Instance.CouleurBleu;
    }

    public void selectTrack()
    {
        hideCharactersName();
        if (Preferences.Instance.ridingMode)
        {
            showNewCharactersCycling();
        }
        else
        {
            showNewCharacters();
        }
        Preferences.Instance.levelType = "Track";
        Preferences.Instance.isSteeple = false;
        if (!RetainedUserPicksScript.Instance.multiplayerGame)
        {
            select400();
        }
        else
        {

            select100();
        }
        majTxtNiveau();
        majCadenasNiveau();
        majCouleursLevel();
        majCouleursDistance();
    }

    public void selectSteeple()
    {
        hideCharactersName();
        if (Preferences.Instance.ridingMode)
        {
            showNewCharactersCycling();
        }
        else
        {
            showNewCharacters();
        }

        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            Preferences.Instance.isSteeple = true;
            Preferences.Instance.levelType = "Track";
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                select400();
            }
            else
            {
                select100();
            }
            majTxtNiveau();
            majCadenasNiveau();
            majCouleursLevel();
            majCouleursDistance();
        }
    }

    public void selectTrail()
    {
        if (Preferences.Instance.ridingMode)
        {
            showNewCharactersCycling();
        }
        else
        {
            showNewCharacters();
        }
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            Preferences.Instance.isSteeple = false;
            Preferences.Instance.levelType = "Trail";
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                select400();
            }
            else
            {

                select100();
            }
            majTxtNiveau();
            majCadenasNiveau();
            majCouleursLevel();
            majCouleursDistance();
        }
    }

    public void selectCastle()
    {
        if (Preferences.Instance.ridingMode)
        {
            showNewCharactersCycling();
        }
        else
        {
            showNewCharacters();
        }
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            Preferences.Instance.isSteeple = false;
            Preferences.Instance.levelType = "Castle";
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                select400();
            }
            else
            {

                select100();
            }
            majTxtNiveau();
            majCadenasNiveau();
            majCouleursLevel();
            majCouleursDistance();
        }
    }

    public void selectSpace()
    {
        if (Preferences.Instance.ridingMode)
        {
            showNewCharactersCycling();
        }
        else
        {
            showNewCharacters();
        }
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            Preferences.Instance.isSteeple = false;
            Preferences.Instance.levelType = "Space";
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                select400();
            }
            else
            {

                select100();
            }
            majTxtNiveau();
            majCadenasNiveau();
            majCouleursLevel();
            majCouleursDistance();
        }
    }

    public void majCouleursLevel()
    {
        GameObject buttonTout;
        buttonTout = GameObject.Find("Track");
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = GameObject.Find("Steeple");
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = GameObject.Find("Trail");
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = GameObject.Find("Castle");
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = GameObject.Find("Space");
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = GameObject.Find(Preferences.Instance.levelType);
        if (Preferences.Instance.isSteeple)
        {
            buttonTout = GameObject.Find("Steeple");
        }
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurBleu;
    }

    public void select100()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk() && Preferences.Instance.levelType != "Track")
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "100"))
            {
                Preferences.Instance.levelDistance = "100";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                {
                    if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                    {
                        GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                    }
                    else
                    {
                        GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                    }
                }
            }
        }
    }
    public void select400()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "400"))
            {
                Preferences.Instance.levelDistance = "400";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }

    public void select1000()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "1000"))
            {
                Preferences.Instance.levelDistance = "1000";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }

    public void select2000()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "2000"))
            {
                Preferences.Instance.levelDistance = "2000";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }

    public void select5000()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "5000"))
            {
                Preferences.Instance.levelDistance = "5000";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }

    public void select10000()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "10000"))
            {
                Preferences.Instance.levelDistance = "10000";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }
    public void select21097()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "21097"))
            {
                Preferences.Instance.levelDistance = "21097";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }
    public void select42195()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame && !Preferences.multiplayerOk())
        {
            GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
        else
        {
            if (Preferences.levelUnlocked(Preferences.Instance.levelType + "42195"))
            {
                Preferences.Instance.levelDistance = "42195";
                majTxtNiveau();
                majCouleursDistance();
            }
            else
            {
                if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Level is currently under development !");
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().infoItemLocked();
                }
            }
        }
    }

    public void majCouleursDistance()
    {
        GameObject buttonTout;
        buttonTout = d100;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d400;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d1000;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d2000;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d5000;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d10000;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d21097;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        buttonTout = d42195;
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurGris;
        switch (int.Parse(Preferences.Instance.levelDistance))
        {
            case 100:
                buttonTout = d100;
                break;
            case 400:
                buttonTout = d400;
                break;
            case 1000:
                buttonTout = d1000;
                break;
            case 2000:
                buttonTout = d2000;
                break;
            case 5000:
                buttonTout = d5000;
                break;
            case 10000:
                buttonTout = d10000;
                break;
            case 21097:
                buttonTout = d21097;
                break;
            case 42195:
                buttonTout = d42195;
                break;
            default:
                break;
        }
        buttonTout.GetComponent<Image>().color = Preferences.Instance.CouleurBleu;
    }

    public Sprite[] oldCharacters;
    public Sprite[] newCharacters;
    public Sprite[] newCharactersCycling;
    public Image[] charactersImages;
    public Text[] charactersNames;

    public void showNewCharacters()
    {
        for (int i = 0; i < newCharacters.Length; i++)
        {
            charactersImages[i].sprite = newCharacters[i];
            charactersImages[newCharacters.Length + i].sprite = newCharacters[i];
        }
    }

    public void showNewCharactersCycling()
    {
        for (int i = 0; i < newCharactersCycling.Length; i++)
        {
            charactersImages[i].sprite = newCharactersCycling[i];
            charactersImages[newCharactersCycling.Length + i].sprite = newCharactersCycling[i];
        }
    }

    public void showOldCharacters()
    {
        for (int i = 0; i < oldCharacters.Length; i++)
        {
            charactersImages[i].sprite = oldCharacters[i];
            charactersImages[i + oldCharacters.Length].sprite = oldCharacters[i];
        }
    }

    public void showCharactersName()
    {
        for (int i = 0; i < charactersNames.Length; i++)
        {
            charactersNames[i].gameObject.SetActive(true);
        }
    }

    public void hideCharactersName()
    {
        for (int i = 0; i < charactersNames.Length; i++)
        {
            charactersNames[i].gameObject.SetActive(false);
        }
    }
}
