/*
 * Drives the in-game overlay of a running session. Each dialog panel is shown or hidden by
 * flipping the "Visible" bool on its Animator, and a matching isShowing flag is kept in step so
 * that repeated show or hide calls do nothing. Show methods set the flag, toggle the animator, and
 * after a realtime delay give keyboard or gamepad focus to the panel's default Selectable. Update
 * and FixedUpdate lazily find the player's stride component and the Niveau object, handle manual
 * speed keys while no menu is open, and count down the timers for the info banner, power boost and
 * crash indicators. Lite mode, AI level, FTP and music mute are saved in PlayerPrefs, and quitting
 * can trigger a Strava upload before loading the MenuPrincipal scene.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects a PlayerInGameManager on the same GameObject (read by hideCreateUserPanel) and looks for
/// TrainingIndicator among its children, because both are reached through GetComponent calls on
/// this object.
/// </summary>
public class MainMenuControl : MonoBehaviour
{
    /// <summary>
    /// When the end-game panel opens with no network, ToggleFinJeuPanel sets this object's
    /// stravaUpload, googleSaved and mailSend flags to true.
    /// </summary>
    public RotateSample temoinFinJeu;
    public GameObject finJeuPanel;
    public GameObject multiplayerPanel;
    public GameObject debugPanel;
    public GameObject inGameInfoPanel;
    public GameObject quitPanel;
    public GameObject noSensorPanel;
    public GameObject noANTUSBPanel;
    public GameObject createUserPanel;
    public GameObject logInUserPanel;
    public GameObject changeUserPanel;
    public GameObject noBLED112Panel;
    public GameObject AISpeedPanel;
    public GameObject FTPPanel;
    public GameObject Run1hPanel;
    public GameObject uturnPanel;
    public GameObject powerBoostBonus;
    public GameObject deadBonus;

    public GameObject[] tableauBulles;
    public GameObject bulleDebut;
    public GameObject bulleFin;

    public Text inGameInfoText;
    public TMPro.TextMeshProUGUI aiSpeedText;
    /// <summary>
    /// Hashed once so TogglePanel avoids a string lookup on every call. Every panel Animator
    /// toggled here needs a bool parameter named Visible.
    /// </summary>
    private static int visibleVariable = Animator.StringToHash("Visible");
    private static int notifyVariable = Animator.StringToHash("Notify");

    public bool wantToQuitAfterStrava;

    public Sprite ledGreen;
    public Sprite ledRed;
    private GameObject secondCamera;
    public Image liteModeImage;

    public GameObject ui;

    /// <summary>
    /// True while the info banner is on screen. It stops afficherInGameInfo and cacherInGameInfo
    /// from toggling the banner's animator twice, which would invert it.
    /// </summary>
    private bool affichageInGameInfoEnCours = false;

    /// <summary>
    /// Set once an automatic Strava upload has been requested, so that the next call to
    /// verifierSiEnregistrerStrava skips the upload and quits.
    /// </summary>
    public bool ordreStravaEnvoye = false;

    /// <summary>
    /// Countdown timers in seconds, decremented in FixedUpdate. powerBoostTime starts at 30, and
    /// deadTime starts at whatever deadBonusFunct receives.
    /// </summary>
    private float tempsAffichageInGameInfo = 0f;
    private float powerBoostTime = 0f;
    private float deadTime = 0f;
    /// <summary>
    /// Keeps the starting crash duration so Update can compute the remaining fraction
    /// deadTime/fullDeadTime.
    /// </summary>
    private float fullDeadTime = 0f;
    
    
    public Selectable finJeuDefaultButton;
    public Selectable quitterMileuDefaultSelectable;
    public Selectable noSensorDefaultButton;
    public Selectable noANTUSBDefaultButton;
    public Selectable logInUserDefaultButton;
    public Selectable createUserDefaultButton;
    public Selectable changeUserDefaultButton;
    public Selectable bled112DefaultButton;
    public Selectable AISpeedDefaultButton;
    public Selectable FTPDefaultButton;
    public Selectable Run1hDefaultButton;
    public Selectable uturnDefaultButton;

    /// <summary>
    /// These flags mirror the Visible bool of each panel's Animator. Change them only through the
    /// show and hide methods; otherwise the next toggle drives the animator the wrong way.
    /// </summary>
    public bool isShowingNoSensorPanel;
    public bool isShowingNoANTUSBPanel;
    public bool isShowingChangeUserPanel;
    public bool isShowingLogInUserPanel;
    public bool isShowingCreateUserPanel;
    public bool isShowingNoBLED112Panel;
    public bool isShowingAISpeedPanel;

    public bool isShowingFTPPanel;
    public bool isShowingRun1hPanel;
    public bool isShowingUTurnPanel;
    public bool isShowingQuitPanel;
    public bool isShowingFinJeuPanel;
    private Niveau _niv;

    public InputField AISpeedInputField;
    public InputField FTPInputField;
    public InputField Run1hInputField;
    
    public GameObject pente;
    public GameObject stravaObject;
    public GameObject boutonUTurn;
    public GameObject PlayWithoutSensorButton;
    public GameObject manualSpeedButtons;
    public ANT_Mobile_Stride_HR ant_stride;
    /// <summary>
    /// Cap on valeurSpeed in increaseSpeedManual. With the step below, 28 presses from zero give
    /// about 3.88864, which is still under the cap, and the 29th press clamps to 3.8888.
    /// </summary>
    private float highSpeedLimit = 3.8888f;

    /// <summary>
    /// Step added or removed by each manual speed press or arrow key.
    /// </summary>
    private float speedIncrement = 0.13888f;

    private MoveOnPath3 mop;
    public bool isManualMode = false;
    public GameObject uturnIndicator;
    public GameObject[] liteObjects;

    /// <summary>
    /// Found in Start on the MainCamera-tagged object; changeView cycles its posCamera.
    /// </summary>
    public SmoothFollow2D camera;
    public bool isTV = false;
    public float oldManualAxis = 0;

    /// <summary>
    /// Start copies this result into isTV, which controls whether the manual and AI speed buttons
    /// get hidden.
    /// </summary>
    public bool isOnTV()
    {
        return false;
    }

    /// <summary>
    /// Reports whether any tracked dialog is open. Unlike affichageMenuEnCours, it also counts the
    /// ANT USB and BLED112 panels. Neither check counts the end-game panel.
    /// </summary>
    public bool isShowingOnePanel()
    {
        return (isShowingNoSensorPanel || isShowingNoANTUSBPanel || isShowingChangeUserPanel ||
                isShowingLogInUserPanel || isShowingCreateUserPanel || isShowingNoBLED112Panel ||
                 isShowingAISpeedPanel || isShowingFTPPanel || isShowingRun1hPanel ||isShowingUTurnPanel || isShowingQuitPanel);
    }

    /// <summary>
    /// Shows the manual speed buttons only if they are assigned and the session is not in TV mode.
    /// </summary>
    public void afficheBoutonsManuels()
    {
        if (manualSpeedButtons != null && isTV == false)
        {
            manualSpeedButtons.SetActive(true);
        }
    }

    /// <summary>
    /// Adds one step to the player's speed and clamps at highSpeedLimit. For example, 3.8 + 0.13888
    /// exceeds the cap, so the speed is set to exactly 3.8888.
    /// </summary>
    public void increaseSpeedManual()
    {
       
        // Needs an object tagged Player that carries ANT_Mobile_Stride_HR, or the GetComponent
        // call fails.
        if (ant_stride == null)
        {
            ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        }

        if ((ant_stride.valeurSpeed + speedIncrement) < highSpeedLimit)
        {
            ant_stride.valeurSpeed += speedIncrement;
        }
        else
        {
            ant_stride.valeurSpeed = highSpeedLimit;
        }
        
    }

    /// <summary>
    /// Removes one step and floors at zero. For example, 0.1 - 0.13888 is negative, so the speed
    /// becomes 0.
    /// </summary>
    public void dicreaseSpeedManual()
    {
        
        if (ant_stride == null)
        {
            ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        }

        if ((ant_stride.valeurSpeed - speedIncrement) >= 0)
        {
            ant_stride.valeurSpeed -= speedIncrement;
        }
        else
        {
            ant_stride.valeurSpeed = 0;
        }
    }

    /// <summary>
    /// Caches the stride component before showing the buttons. It sets manual mode so that Update
    /// starts reading the arrow keys, then tells the stride component to run without a sensor.
    /// </summary>
    public void playWithoutSensorButtonClick()
    {

        PlayWithoutSensorButton.SetActive(false);
        ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        afficheBoutonsManuels();
        isManualMode = true;
        ant_stride.playWithoutSensor();

    }
    
    /// <summary>
    /// Waits in unscaled time, so the delay also elapses while Time.timeScale is zero. Then it
    /// focuses the given Selectable.
    /// </summary>
    public IEnumerator selectSelectable(Selectable s)
    {
        yield return new WaitForSecondsRealtime(1.2f);
        s.Select();
    }

    /// <summary>
    /// Started once from Start, so the sensor check runs a single time. After 59 realtime seconds,
    /// the no-sensor panel opens if the player exists and its stride is still not connected.
    /// </summary>
    IEnumerator afficheNoSensor()
    {
        yield return new WaitForSecondsRealtime(59f);
        GameObject player = GameObject.FindWithTag("Player");
        if (player != null && player.GetComponent<ANT_Mobile_Stride_HR>().strideConnected == false)
        {

            shownoSensorPanel();

        }
    }
    
    public void showUI()
    {
        ui.SetActive(true);
    }
    public void hideUI()
    {
        ui.SetActive(false);
    }

    /// <summary>
    /// FindGameObjectsWithTag returns only active objects. The found array is therefore kept in
    /// liteObjects and secondCamera, so that DeactivateLiteMode can re-enable them after they are
    /// hidden. The preference is saved as 1 and the quit panel is closed.
    /// </summary>
    public void ActivateLiteMode()
    {
        secondCamera = GameObject.FindGameObjectWithTag("SecondCamera");
        secondCamera.SetActive(false);
        liteModeImage.sprite = ledGreen;
        PlayerPrefs.SetInt("LiteMode", 1);
        liteObjects = GameObject.FindGameObjectsWithTag("LiteObject");
        for (int i = 0; i < liteObjects.Length; i++)
        {
            liteObjects[i].SetActive(false);
        }
        
        hideQuitPanel();
    }

    /// <summary>
    /// Can re-enable only what ActivateLiteMode cached in this scene. If lite mode was never
    /// activated here, the method only changes the LED sprite, saves 0 and closes the quit panel.
    /// </summary>
    public void DeactivateLiteMode()
    {
        if (secondCamera != null)
        {
            secondCamera.SetActive(true);
        }
        liteModeImage.sprite = ledRed;
        PlayerPrefs.SetInt("LiteMode", 0);
        if (liteObjects != null)
        {
            for (int i = 0; i < liteObjects.Length; i++)
            {
                liteObjects[i].SetActive(true);
            }
        }
        
        hideQuitPanel();
    }

    /// <summary>
    /// Chooses the action from the saved LiteMode preference (default 0), not from the current
    /// state of the objects.
    /// </summary>
    public void LiteModeButtonClick()
    {
        if (PlayerPrefs.GetInt("LiteMode", 0) == 0)
            ActivateLiteMode();
        else
            DeactivateLiteMode();
    }

    // Use this for initialization
    public void Start()
    {
        // isTV must be set before the TV-only branch at the end of Start.
        isTV = isOnTV();
        //Nouvelle partie
        PlayerPrefs.SetInt("MoonRunTurns",1);
        // MoonRunTurns has just been reset to 1 for the new session. A saved lite mode of 1 is
        // reapplied on every scene load.
        if (PlayerPrefs.GetInt("LiteMode", 0) == 1)
            ActivateLiteMode();

        if (stravaObject != null)
        {
            stravaObject.SetActive(true);
        }

        if (GameObject.Find("Music Handler") != null)
        {
            // musiqueActive holds the muted state: 1 means muted, matching what rendreMuet writes.
            GameObject.Find("Music Handler").GetComponent<AudioSource>().mute = (PlayerPrefs.GetInt("musiqueActive", 0) == 1);
        }
        // All flags start false, so the first show call on each panel toggles that panel's
        // animator.
        isShowingNoSensorPanel = false;
        isShowingNoANTUSBPanel = false;
        isShowingCreateUserPanel = false;
        isShowingChangeUserPanel = false;
        isShowingLogInUserPanel = false;
        isShowingUTurnPanel= false;
        isShowingAISpeedPanel = false;
        isShowingNoBLED112Panel = false;
        isShowingQuitPanel = false;
        isShowingFinJeuPanel = false;

        StartCoroutine(afficheNoSensor());
        // AILevel defaults to 6 everywhere it is read in this class. The field and the label both
        // start from the saved value.
        AISpeedInputField.text = PlayerPrefs.GetInt("AILevel", 6).ToString();
        aiSpeedText.text = PlayerPrefs.GetInt("AILevel", 6).ToString();
        // Requires a MainCamera-tagged object with SmoothFollow2D; changeView uses this reference.
        camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow2D>();

        if (isTV)
        {

            PlayWithoutSensorButton.SetActive(false);
            if (manualSpeedButtons != null)
            {
                manualSpeedButtons.SetActive(false);
            }
            // GameObject.Find sees only active objects, and the null checks skip buttons that are
            // missing or already hidden.
            GameObject moins = GameObject.Find("AISpeedButton-");
            GameObject plus = GameObject.Find("AISpeedlButton+");
            if (moins != null)
            {

                moins.SetActive(false);
            }
            if (plus != null)
            {
                plus.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Inverts both the animator and the flag on every call, so each call opens or closes the
    /// panel. It focuses the default button after the delay, and with no network it marks the
    /// end-of-game upload, save and mail flags as done.
    /// </summary>
    public void ToggleFinJeuPanel()
    {
        TogglePanel(finJeuPanel.GetComponent<Animator>());
        isShowingFinJeuPanel = !isShowingFinJeuPanel;
        if (finJeuDefaultButton != null)
        {
            StartCoroutine(selectSelectable(finJeuDefaultButton));
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            temoinFinJeu.stravaUpload = true;
            temoinFinJeu.googleSaved = true;
            temoinFinJeu.mailSend = true;
        }   
    }


    /// <summary>
    /// Guarded by the flag, so repeated calls, such as the delayed sensor check, do not close an
    /// already open panel.
    /// </summary>
    public void shownoSensorPanel()
    {
        if (isShowingNoSensorPanel == false)
        {
            ToggleNoSensorPanel();
            isShowingNoSensorPanel = true;
            if (noSensorDefaultButton != null)
            {
                StartCoroutine(selectSelectable(noSensorDefaultButton));
            }
        }
    }

    public void hidenoSensorPanel()
    {
        if (isShowingNoSensorPanel == true)
        {
            ToggleNoSensorPanel();
            isShowingNoSensorPanel = false;
        }
    }

    public void ToggleNoSensorPanel()
    {
        TogglePanel(noSensorPanel.GetComponent<Animator>());
    }
    

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so each timer drops by one
    /// physics step per call. _niv is cached here from the "Parametres" object, and boostBonus,
    /// deadBonusFunct and the replay methods depend on it.
    /// </summary>
    void FixedUpdate()
    {
        if (_niv == null)
        {
            _niv = GameObject.Find("Parametres").GetComponent<Niveau>();
        }

        if (affichageInGameInfoEnCours)
        {
            // Counts down the banner duration, for example 4 seconds by default, and hides the
            // banner once it goes negative.
            tempsAffichageInGameInfo -= Time.deltaTime;
            if (tempsAffichageInGameInfo < 0)
            {
                cacherInGameInfo();
                affichageInGameInfoEnCours = false;
            }
        }
        
        // Reaching zero or below calls boostBonus(false) exactly once, because the outer check
        // fails afterwards. For example, 30 seconds expire after 1500 steps of 0.02.
        if (powerBoostTime > 0)
        {
            powerBoostTime -= Time.deltaTime;
            if (powerBoostTime <= 0)
            {
                boostBonus(false);
            }
        }

        
        // Expires the crash indicator the same way, passing a zero duration that deadBonusFunct
        // ignores when deactivating.
        if (deadTime > 0)
        {
            deadTime -= Time.deltaTime;
            if (deadTime <= 0)
            {
                deadBonusFunct(false,0);
            }
        }
    }

    public void showLogInUserPanel()
    {
        if (isShowingLogInUserPanel == false)
        {
            isShowingLogInUserPanel = true;
            ToggleLogInUserPanel();
            if (logInUserDefaultButton != null)
            {
                StartCoroutine(selectSelectable(logInUserDefaultButton));
            }
        }
    }

    public void hideLogInUserPanel()
    {
        if (isShowingLogInUserPanel == true)
        {
            isShowingLogInUserPanel = false;
            ToggleLogInUserPanel();
        }
    }

    public void showCreateUserPanel()
    {
        if (isShowingCreateUserPanel == false)
        {
            isShowingCreateUserPanel = true;
            ToggleCreateUserPanel();
            if (createUserDefaultButton != null)
            {
                StartCoroutine(selectSelectable(createUserDefaultButton));
            }
        }
    }

    /// <summary>
    /// Besides closing the panel, it clears the four account-creation input fields held by the
    /// PlayerInGameManager on this GameObject.
    /// </summary>
    public void hideCreateUserPanel()
    {
        if (isShowingCreateUserPanel == true)
        {
            isShowingCreateUserPanel = false;
            ToggleCreateUserPanel();
            PlayerInGameManager inGameManager = GetComponent<PlayerInGameManager>();
            inGameManager.nameCreationIF.text = "";
            inGameManager.firstNameCreationIF.text = "";
            inGameManager.mailCreationIF.text = "";
            inGameManager.pseudoCreationIF.text = "";
        }
    }
    public void ToggleCreateUserPanel()
    {
        TogglePanel(createUserPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// MoonRunTurns is 1 for turns on and 0 for off. Both setters close the U-turn panel.
    /// </summary>
    public void setUTurnOn()
    {
        PlayerPrefs.SetInt("MoonRunTurns", 1);
        hideUTurnPanel();
    }

    public void setUTurnOff()
    {
        PlayerPrefs.SetInt("MoonRunTurns", 0);
        hideUTurnPanel();
    }
    


    /// <summary>
    /// Closes the quit panel first so the two dialogs do not overlap. It reads ant_stride, so
    /// Update must already have cached the player's stride component.
    /// </summary>
    public void showUTurnPanel()
    {
        if (isShowingUTurnPanel == false)
        {
            hideQuitPanel();
            isShowingUTurnPanel = true;
            ToggleUTurnPanel();
            if (uturnDefaultButton != null && boutonUTurn != null)
            {
                if (ant_stride.strideType == 4 && ant_stride.moonRunTrouve == true )
                {
                    boutonUTurn.SetActive(false);
                }
                else
                {
                    boutonUTurn.SetActive(false);
                }
                StartCoroutine(selectSelectable(uturnDefaultButton));
            }
        }
    }
    
    /// <summary>
    /// Called from showQuitPanel. It reads ant_stride, so Update must already have cached the
    /// stride component.
    /// </summary>
    public void setUTurnButtonShow()
    {
        if (boutonUTurn != null)
        {
            if (ant_stride.strideType == 4 && ant_stride.moonRunTrouve == true )
            {
                boutonUTurn.SetActive(false);
            }
            else
            {
                boutonUTurn.SetActive(false);
            }
        }
    }
    
    public void hideUTurnPanel()
    {
        if (isShowingUTurnPanel == true)
        {
            isShowingUTurnPanel = false;
            ToggleUTurnPanel();
        }
    }

    public void ToggleUTurnPanel()
    {
        TogglePanel(uturnPanel.GetComponent<Animator>());
    }
    
    /// <summary>
    /// Reloads the field from the saved AILevel each time the panel opens. hideAISpeedPanel does
    /// the same, so unsaved text is discarded.
    /// </summary>
    public void showAISpeedPanel()
    {
        if (isShowingAISpeedPanel == false)
        {
            AISpeedInputField.text = PlayerPrefs.GetInt("AILevel", 6).ToString();
            isShowingAISpeedPanel = true;
            ToggleAISpeedPanel();
            if (AISpeedDefaultButton != null)
            {
                StartCoroutine(selectSelectable(AISpeedDefaultButton));
            }
        }
    }

    public void hideAISpeedPanel()
    {
        if (isShowingAISpeedPanel == true)
        {
            isShowingAISpeedPanel = false;
            ToggleAISpeedPanel();
            AISpeedInputField.text = PlayerPrefs.GetInt("AILevel", 6).ToString();
        }
    }

    public void ToggleAISpeedPanel()
    {
        TogglePanel(AISpeedPanel.GetComponent<Animator>());
    }
    
    /// <summary>
    /// Riding mode opens the FTP panel. Otherwise the run panel opens, showing a speed derived from
    /// the same FTPValue preference.
    /// </summary>
    public void afficherFTPPanel()
    {
        if (Preferences.Instance.ridingMode)
        {
            showFTPPanel();
        }
        else
        {
            showRun1hPanel();
        }
    }

    public void showFTPPanel()
    {
        if (isShowingFTPPanel == false)
        {
            // FTPValue is shared by both panels. Preferences.FTPDefaultValue is used when nothing
            // has been saved yet.
            FTPInputField.text = PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue).ToString();
            isShowingFTPPanel = true;
            ToggleFTPPanel();
            StartCoroutine(selectSelectable(FTPDefaultButton));
        }
    }

    public void hideFTPPanel()
    {
        if (isShowingFTPPanel == true)
        {
            isShowingFTPPanel = false;
            ToggleFTPPanel();
        }
    }

    public void ToggleFTPPanel()
    {
        TogglePanel(FTPPanel.GetComponent<Animator>());
    }

public void showRun1hPanel()
    {
        if (isShowingRun1hPanel == false)
        {
            // Converts the stored FTPValue with Preferences.powerToSpeed for display. saveRun1h
            // converts back with speedToPower.
            Run1hInputField.text = Preferences.powerToSpeed(PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue)).ToString();
            isShowingRun1hPanel = true;
            ToggleRun1hPanel();
            if (Run1hDefaultButton != null)
            {
                StartCoroutine(selectSelectable(Run1hDefaultButton));
            }
        }
    }

    public void hideRun1hPanel()
    {
        if (isShowingRun1hPanel == true)
        {
            isShowingRun1hPanel = false;
            ToggleRun1hPanel();
        }
    }

    public void ToggleRun1hPanel()
    {
        TogglePanel(Run1hPanel.GetComponent<Animator>());
    }
    /// <summary>
    /// Parses the current text and adds 0.1 with no upper bound. float.Parse throws FormatException
    /// if the field holds non-numeric text.
    /// </summary>
    public void increaseRun1h()
    {
        float run1hSpeed = float.Parse(Run1hInputField.text) + 0.1f;
        Run1hInputField.text = run1hSpeed.ToString();
    }

    /// <summary>
    /// Applies the change only if the result stays above zero. For example, 0.05 would become
    /// -0.05, so the field keeps 0.05.
    /// </summary>
    public void dicreaseRun1h()
    {
        float run1hSpeed = float.Parse(Run1hInputField.text) - 0.1f;
        if (run1hSpeed > 0)
        {
            Run1hInputField.text = run1hSpeed.ToString();
        }
    }

    /// <summary>
    /// Divides the field by 3.6 before Preferences.speedToPower and saves the result as FTPValue.
    /// It pushes the same value to a child TrainingIndicator if there is one, then closes the
    /// panel.
    /// </summary>
    public void saveRun1h()
    {
        PlayerPrefs.SetFloat("FTPValue", Preferences.speedToPower(float.Parse(Run1hInputField.text)/3.6f));
        TrainingIndicator trainingIndicator = GetComponentInChildren<TrainingIndicator>();
        if (trainingIndicator != null)
        {
            trainingIndicator.updateFTP(Preferences.speedToPower(float.Parse(Run1hInputField.text)/3.6f));
        }
        hideRun1hPanel();
    }

    /// <summary>
    /// Steps the FTP field by 10 with no upper bound.
    /// </summary>
    public void increaseFTP()
    {
        float ftp = float.Parse(FTPInputField.text) + 10;
        FTPInputField.text = ftp.ToString();
    }

    /// <summary>
    /// Keeps the value above zero. For example, 10 - 10 = 0 is rejected, so the field stays at 10.
    /// </summary>
    public void dicreaseFTP()
    {
        float ftp = float.Parse(FTPInputField.text) - 10;
        if (ftp > 0)
        {
            FTPInputField.text = ftp.ToString();
        }
    }

    /// <summary>
    /// Saves the typed FTP, updates a child TrainingIndicator if present, and closes the panel.
    /// </summary>
    public void saveFTP()
    {
        PlayerPrefs.SetFloat("FTPValue", float.Parse(FTPInputField.text));
        TrainingIndicator trainingIndicator = GetComponentInChildren<TrainingIndicator>();
        if (trainingIndicator != null)
        {
            trainingIndicator.updateFTP(float.Parse(FTPInputField.text));
        }
        hideFTPPanel();
    }

    public void showChangeUserPanel()
    {
        if (isShowingChangeUserPanel == false)
        {
            isShowingChangeUserPanel = true;
            ToggleChangeUserPanel();
            if (changeUserDefaultButton != null)
            {
                StartCoroutine(selectSelectable(changeUserDefaultButton));
            }
        }
    }

    public void hideChangeUserPanel()
    {
        if (isShowingChangeUserPanel == true)
        {
            isShowingChangeUserPanel = false;
            ToggleChangeUserPanel();
        }
    }

    public void ToggleChangeUserPanel()
    {
        TogglePanel(changeUserPanel.GetComponent<Animator>());
    }

    public void showNoANTUSBPanel()
    {
        if (isShowingNoANTUSBPanel == false)
        {
            isShowingNoANTUSBPanel = true;
            ToggleNoANTUSBPanel();
            if (noANTUSBDefaultButton != null)
            {
                StartCoroutine(selectSelectable(noANTUSBDefaultButton));
            }
        }
    }

    public void hideNoANTUSBPanel()
    {
        if (isShowingNoANTUSBPanel == true)
        {
            isShowingNoANTUSBPanel = false;
            ToggleNoANTUSBPanel();
        }
    }

    public void ToggleNoANTUSBPanel()
    {
        TogglePanel(noANTUSBPanel.GetComponent<Animator>());
    }

    public void showNoBLED112Panel()
    {
        if (isShowingNoBLED112Panel == false)
        {
            isShowingNoBLED112Panel = true;
            ToggleNoBLED112Panel();
            if (bled112DefaultButton != null)
            {
                StartCoroutine(selectSelectable(bled112DefaultButton));
            }
        }
    }

    public void hideNoBLED112Panel()
    {
        if (isShowingNoBLED112Panel == true)
        {
            isShowingNoBLED112Panel = false;
            ToggleNoBLED112Panel();
        }
    }

    public void ToggleNoBLED112Panel()
    {
        TogglePanel(noBLED112Panel.GetComponent<Animator>());
    }

    /// <summary>
    /// Each accepted click saves the level at once. For example, 6 becomes 7 and is saved. At 20,
    /// the new level 21 fails checkAISpeed and nothing is saved. setAISpeed is what pushes the
    /// level to the AI runners.
    /// </summary>
    public void increaseAISpeed()
    {
        int aiLevel = PlayerPrefs.GetInt("AILevel", 6)+1;
        if (checkAISpeed(aiLevel))
        {
            aiSpeedText.text = aiLevel.ToString();
            PlayerPrefs.SetInt("AILevel", aiLevel);
        }
        else
        {
            if (aiLevel <= 20)
            {
                afficherInGameInfo("You need to increase your Fitness Level in order to set a higher AI speed value.");
            }
            
        }
    }

    /// <summary>
    /// At level 1, the new level 0 fails checkAISpeed, so the saved level and the label stay
    /// unchanged.
    /// </summary>
    public void dicreaseAISPeed()
    {
        Debug.Log("dicrease AI speed");
        int aiLevel = PlayerPrefs.GetInt("AILevel", 6)-1;
        if (checkAISpeed(aiLevel))
        {
            aiSpeedText.text = aiLevel.ToString();
            PlayerPrefs.SetInt("AILevel", aiLevel);
        }
    }


    /// <summary>
    /// Copies the saved level to every AISpeedModifier in the scene and calls updatekSpeed on each.
    /// The label is refreshed even when the level fails the check.
    /// </summary>
    public void setAISpeed()
    {
        int aiLevel = PlayerPrefs.GetInt("AILevel", 6);
        if (checkAISpeed(aiLevel))
        {
            AISpeedModifier[] tabAISpeedModifier = FindObjectsOfType<AISpeedModifier>();

            foreach (AISpeedModifier modifier in tabAISpeedModifier)
            {
                modifier.ailevel = aiLevel;
                modifier.updatekSpeed();
            }
        }
        aiSpeedText.text = aiLevel.ToString();
    }

    public void uploadOnStravaWithoutAuthorization()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().connectToStravaWithUploadInGame();
    }

    /// <summary>
    /// Accepts levels 1 to 20 inclusive whether or not proVersion is set. For example, 0 and 21
    /// both return false.
    /// </summary>
    public bool checkAISpeed(int AIspeed)
    {
        if (Preferences.Instance.proVersion)
        {
            if (AIspeed >= 1 && AIspeed <=20)
            {
                return true;
            }
            
            return false;
        }

        else
        {
            if (AIspeed >= 1 && AIspeed <= 20)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Toggles only while the banner is shown, keeping the animator and the flag in step.
    /// </summary>
    public void cacherInGameInfo()
    {
        if (affichageInGameInfoEnCours)
        {
            TogglePanel(inGameInfoPanel.GetComponent<Animator>());
            affichageInGameInfoEnCours = false;
        }
    }

    public void afficherInGameInfo(string s)
    {
        afficherInGameInfo(s,4.0f);
    }
    /// <summary>
    /// If a message is already showing, this only replaces the text and restarts the timer, because
    /// toggling again would hide it. For example, a second call one second into a 4-second message
    /// keeps the banner up for another full duration.
    /// </summary>
    public void afficherInGameInfo(string s,float temps)
    {
        inGameInfoText.text = s;
        if (!affichageInGameInfoEnCours)
        {
            TogglePanel(inGameInfoPanel.GetComponent<Animator>());
        }
        affichageInGameInfoEnCours = true;
        tempsAffichageInGameInfo = temps;
    }

    /// <summary>
    /// On Android TV, as reported by NavigationMenuPrincipal, the end-game panel is closed first.
    /// Focus then goes to the quit panel's default selectable after the delay, and the U-turn
    /// button state is refreshed.
    /// </summary>
    public void showQuitPanel()
    {
        if (isShowingQuitPanel== false)
        {
            if (isShowingFinJeuPanel && NavigationMenuPrincipal.estSurAndroidTV())
            {
                TogglePanel(finJeuPanel.GetComponent<Animator>());
                isShowingFinJeuPanel = !isShowingFinJeuPanel;
            }
            isShowingQuitPanel = true;
            ToggleQuitPanel();
            StartCoroutine(selectSelectable(quitterMileuDefaultSelectable));
            setUTurnButtonShow();
        }
    }

    /// <summary>
    /// If the end-game panel is still open under the quit panel, focus returns to its default
    /// button.
    /// </summary>
    public void hideQuitPanel()
    {
        if (isShowingQuitPanel == true)
        {
            
            isShowingQuitPanel = false;
            ToggleQuitPanel();
            if (isShowingFinJeuPanel)
            {
                StartCoroutine(selectSelectable(finJeuDefaultButton));
            }
        }
    }

    public void ToggleQuitPanel()
    {
        TogglePanel(quitPanel.GetComponent<Animator>());
    }

    public void ToggleMultiplayerPanel()
    {
        TogglePanel(multiplayerPanel.GetComponent<Animator>());
    }

    public void ToggleLogInUserPanel()
    {
        TogglePanel(logInUserPanel.GetComponent<Animator>());
    }

    public void ToggleDebugPanel()
    {
        TogglePanel(debugPanel.GetComponent<Animator>());
    }


    /// <summary>
    /// Keeps no state of its own; it only inverts the Visible bool. Callers must keep their
    /// isShowing flags matched, or show and hide stop lining up.
    /// </summary>
    public void TogglePanel(Animator panelAnimator)
    {
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }


    /// <summary>
    /// If the level never started (depart_donne false), it quits at once. With auto-Strava on, no
    /// upload requested yet, a player present and a network available, it starts the upload, sets
    /// ordreStravaEnvoye and returns without quitting, so a later call finds the flag and quits.
    /// Every other case quits at once, showing a notice first when the network is down.
    /// </summary>
    public void verifierSiEnregistrerStrava()
    {
        Debug.Log("Dans verifier si Strava");
        if (!GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
        {
            quitterPourDeVrai();
            return;
        }
        if (PlayerPrefs.GetInt("stravaAuto", 0) == 1 && !ordreStravaEnvoye)
        {
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().stravaEnCoursUpload();
                    ordreStravaEnvoye = true;
                }
                else
                {
                    GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().infoInternetNotReachable();

                    quitterPourDeVrai();
                }
            }
            else
            {
                quitterPourDeVrai();
            }

        }
        else
        {
            quitterPourDeVrai();
        }

    }

    public void quitterPourDeVrai()
    {

        
        Debug.Log("Dans quitter pour de vrai");
        quitterLastAction();
       
    }
    
    /// <summary>
    /// In multiplayer it leaves the Photon room, disconnects, and loads the menu through
    /// PhotonNetwork.LoadLevel. Otherwise it loads the scene directly.
    /// </summary>
    public void quitterLastAction()
    {
        Debug.Log("Quitter last action");
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.Disconnect();
            PhotonNetwork.LoadLevel("MenuPrincipal");
        }
        else
        {
            SceneManager.LoadScene("MenuPrincipal");
        }
    
    }


    public void quitterJeuLocal()
    {
        Debug.Log("Dans ToggleQuit Panel");
        showQuitPanel();
    }

 

    /// <summary>
    /// Separate from NavigationMenuPrincipal.estSurAndroidTV used by showQuitPanel. Because this
    /// one returns false, lederboardFinNiveau always opens the page.
    /// </summary>
    public bool estSurAndroidTV()
    {
        return false;
    }

    /// <summary>
    /// Opens the best-scores page in the browser, passing the current Niveau number as the level
    /// query value.
    /// </summary>
    public void lederboardFinNiveau()
    {
        if (!estSurAndroidTV())
        {
            int levelNumber = GameObject.Find("Parametres").GetComponent<Niveau>().numero;
            Application.OpenURL("https://scores.example/best-scores?level=" + levelNumber.ToString());
        }
    }

    /// <summary>
    /// Inverts the music mute and saves 1 when the music is now muted, which is the value Start
    /// reads back.
    /// </summary>
    public void rendreMuet()
    {
        GameObject.Find("Music Handler").GetComponent<AudioSource>().mute = !(GameObject.Find("Music Handler").GetComponent<AudioSource>().mute);
        PlayerPrefs.SetInt("musiqueActive", GameObject.Find("Music Handler").GetComponent<AudioSource>().mute ? 1 : 0);
    }

    /// <summary>
    /// Relies on _niv having been cached by FixedUpdate.
    /// </summary>
    public void forceReplayLocalGame()
    {
        _niv.restartLocalGame();
    }

    /// <summary>
    /// Does nothing in multiplayer. The pro version first asks which user will play; otherwise the
    /// level restarts directly.
    /// </summary>
    public void replayLocalGame()
    {
        if (!RetainedUserPicksScript.Instance.multiplayerGame)
        {
            if (Preferences.Instance.proVersion)
            {
                showChangeUserPanel();
            }
            else
            {
                _niv.restartLocalGame();
            }
        }
    }

    // Update is called once per frame

    void Update()
    {
        // Lazily caches the stride component. This requires a Player-tagged object in the scene.
        if (ant_stride == null)
        {
            ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        }

        // Once a sensor connects, the play-without-sensor choice is hidden.
        if ((PlayWithoutSensorButton.GetActive()) && (ant_stride.strideConnected))
        {
            PlayWithoutSensorButton.SetActive(false);
        }
        // Arrow keys change speed only in manual mode and only while no menu is open, so menu
        // navigation keys do not change the runner's speed.
        if (isManualMode && !affichageMenuEnCours())
        {
            if (Input.GetKeyDown("up"))
            {
                increaseSpeedManual();
            }
            if (Input.GetKeyDown("down"))
            {
                dicreaseSpeedManual();
            }

        }

        oldManualAxis = Input.GetAxis("Vertical");

        // Return invokes the onClick of whichever Button currently holds EventSystem focus.
        // Objects without a Button are ignored.
        if (Input.GetKeyDown(KeyCode.Return) && EventSystem.current.currentSelectedGameObject != null && (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() != null))
        {
            EventSystem.current.currentSelectedGameObject.GetComponent<Button>().onClick.Invoke();
        }
        
        // Drains every Filled image under the boost indicator. For example, 15 seconds left gives
        // a fill of 15/30 = 0.5.
        if (powerBoostTime > 0)
        {
            Image[] tabImage = powerBoostBonus.GetComponentsInChildren<Image>();
            foreach (Image img in tabImage)
            {
                if (img.type == Image.Type.Filled)
                {
                    img.fillAmount = powerBoostTime/30f;
                }
            }
        }

        // The fill is the remaining share of the crash time. For example, 3 seconds left of 6
        // gives 0.5.
        if (deadTime > 0)
        {
            Image[] tabImage = deadBonus.GetComponentsInChildren<Image>();
            foreach (Image img in tabImage)
            {
                if (img.type == Image.Type.Filled)
                {
                    img.fillAmount = deadTime/fullDeadTime;
                }
            }
        }

        if (mop == null)
        {
            mop = GameObject.FindGameObjectWithTag("Player").GetComponent<MoveOnPath3>();
        }

    }

    /// <summary>
    /// Gates the manual speed keys. Unlike isShowingOnePanel, it does not count the ANT USB or
    /// BLED112 panels, and neither check counts the end-game panel.
    /// </summary>
    public bool affichageMenuEnCours()
    {
        return isShowingNoSensorPanel || isShowingAISpeedPanel || isShowingChangeUserPanel || isShowingCreateUserPanel || isShowingFTPPanel ||isShowingLogInUserPanel ||isShowingQuitPanel ||isShowingRun1hPanel || isShowingUTurnPanel;
    }

    /// <summary>
    /// Each hide method checks its own flag, so panels that are already closed are left alone. The
    /// no-sensor, ANT USB, BLED112 and end-game panels are not touched.
    /// </summary>
    public void hideAllPanel()
    {
        hideAISpeedPanel();
        hideChangeUserPanel();
        hideCreateUserPanel();
        hideFTPPanel();
        hideLogInUserPanel();
        hideRun1hPanel();
        hideUTurnPanel();
        hideQuitPanel();
    }


    /// <summary>
    /// Activating posts a level comment, sets the timer to 30 seconds and shows the indicator. A
    /// repeat activation while the indicator is visible just restarts the 30 seconds. Deactivating
    /// hides the indicator if it is visible. Uses _niv, so FixedUpdate must already have cached it.
    /// </summary>
    public void boostBonus(bool active)
    {
        if (active)
        {
            _niv.Cmd_commentaireNiveau("Power increase");
            powerBoostTime = 30f;
            if (powerBoostBonus != null && !(powerBoostBonus.activeSelf))
            {
                powerBoostBonus.SetActive(true);
                return;
            }
        }
        else if (powerBoostBonus != null && !active && powerBoostBonus.activeSelf)
        {
            {
                powerBoostBonus.SetActive(false);
            }
        }
    }
        
    /// <summary>
    /// Stores the duration twice so Update can draw the fill as a ratio. For example, 5 seconds
    /// goes from 1 down to 0. Deactivating ignores the duration and hides the indicator if it is
    /// shown.
    /// </summary>
    public void deadBonusFunct(bool active,float _deadTime)
    {
        if (active)
        {
            _niv.Cmd_commentaireNiveau("Crash !!!");
            deadTime = _deadTime;
            fullDeadTime = _deadTime;
            if (deadBonus != null && !(deadBonus.activeSelf))
            {
                deadBonus.SetActive(true);
                return;
            }
                
        }
        else if (deadBonus != null && !active && deadBonus.activeSelf)
        {
            {
                deadBonus.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Cycles posCamera through 0 to 4. For example, 4 + 1 = 5 wraps to 0.
    /// </summary>
    public void changeView()
    {
        if (camera != null)
        {
            camera.posCamera = (camera.posCamera + 1) % 5;
        }
    }
}
