/*
 * Drives the main-menu interface of a Unity scene by showing and hiding many panels, each through
 * its Animator's "Visible" bool. Every panel has a public isShowing flag kept in step with that
 * bool, so a repeated show or hide call does not flip the Animator back. After most show and hide
 * calls, a coroutine waits 0.8 s of real time and then moves keyboard or remote focus to a default
 * Selectable: either the panel just opened or the button of the screen beneath. State is shared
 * through PlayerPrefs keys (policy acceptance, setup, sensor type, trainer resistance, PRO lock),
 * the Preferences and RetainedUserPicksScript singletons, and sibling components such as
 * NavigationMenuPrincipal, PlayerManager and SettingsScript. Start resets the flags and restores
 * saved values; cancelPressed relies on backToMenu to close whatever is open and report whether
 * anything was.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//we usually use the Animator parameter hash for easier run-time access
public class MenuControl : MonoBehaviour {
    /// <summary>
    /// Hash of the Animator bool that TogglePanel flips. Every panel GameObject below must carry an
    /// Animator with a "Visible" bool, because each Toggle method calls
    /// GetComponent&lt;Animator&gt;() on its panel. Being static, the hash is computed once and
    /// shared by all instances.
    /// </summary>
    private static int visibleVariable = Animator.StringToHash("Visible");
    private static int notifyVariable = Animator.StringToHash("Notify");

    /// <summary>
    /// Panel roots. Each Toggle…Panel method reads the Animator on one of these and inverts its
    /// Visible bool, so the objects stay active and their look depends on the Animator states
    /// driven by that bool.
    /// </summary>
    public GameObject settingsPanel;
    public GameObject aboutPanel;
    public GameObject connectionPanel;
    public GameObject profilePanel;
    public GameObject connectingOrOfflinePanel;
    public GameObject bestTimePanel;
    public GameObject offlineLevelsPanel;
    public GameObject onlineLevelsPanel;
    public GameObject eraseRecordsPanel;
    public GameObject loadingGamePanel;
    public GameObject scanDevicePanel;
    public GameObject googleLoadingPanel;
    public GameObject infoPanel;
    public GameObject selectionPanel;
    public GameObject shoppingPanel;
    public GameObject ratePanel;
    public GameObject policyPanel;
    public GameObject strideTypePanel;
    public GameObject invalidMACPanel;
    public GameObject garminWatchPanel;
    public GameObject googleImpossiblePanel;
    public GameObject buyJasonPanel;
    public GameObject buyMultiplayerPanel;
    public GameObject locationPermissionPanel;
    public GameObject trainingSelectorPanel;
    public GameObject playerSelectorPanel;
    public GameObject playerCreatePanel;
    public GameObject multiplayerRoomsPanel;
    public GameObject multiplayerLobbyRoomPanel;
    public GameObject sensorCheckPanel;
    public GameObject multiBuyInvitePanel;
    public GameObject sensorIndicatorPanel;
    public GameObject trainerLevelPanel;
    public GameObject backGroundScanningPanel;
    public GameObject sensorTypeSelectScanPanel;
    public GameObject bluetoothScanningPannel;
    public GameObject quitterPanel;
    public GameObject proLogInPanel;
    public GameObject clientLogInPanel;
    public GameObject clientCreatePanel;
    public GameObject userInfoPanel;
    public GameObject downloadPanel;
    public GameObject shareMailPanel;
    public GameObject askForResistanceRangePanel;
    public GameObject PROBuyPanel;
    public GameObject withoutSensorAskPanel;
    public GameObject PROConfigurationLockPanel;
    public GameObject PROSettingsPassPanel;
    public GameObject PROLogoutPassPanel;

    /// <summary>
    /// Swapped into the three playing-mode icons: running when "playingMode" is 0 or unset, cycling
    /// when it is 1.
    /// </summary>
    public Sprite running;
    public Sprite cycling;

    public Image iconePlayingMode;
    public Image iconePlayingMode2;
    public Image iconePlayingMode3;

    public GameObject PROIndicator;

    public Text google50bombspackText;
    public Text googleFullVersionText;
    public Text googleMultiButtonText;
    public Text googleJasonText;
    public Text googleMultiplayerSubscriptionText;
    public Text google6MonthsText;
    public Text google1YearText;
    public Text googleMultiTimeLeftText;
    public Text sensorCheckType;
    public Text sensorCheckId;
    public Text sensorCheckStatus;
    public Text googlePROTimeLeftText;

    /// <summary>
    /// The running and cycling toggles in settings. switchPlayingMode sets both of them, while
    /// switchPlayingModeForToggleCheckBox reads only runningMenuSettings to decide the mode.
    /// </summary>
    public Toggle runningMenuSettings;
    public Toggle cyclingMenuSettings;

    public GameObject googleButton;
    public GameObject userButton;
    public GameObject garminScanButton;
    public GameObject generalBluetoothButton;
    public GameObject windowsGreySensorTypeSelectComment;

    /// <summary>
    /// userLed and clientLed each carry an Image whose sprite is set to redLed or greenLed. Start
    /// picks the initial colour from the login state held in Preferences.
    /// </summary>
    public GameObject userLed;
    public GameObject clientLed;
    public Sprite redLed;
    public Sprite greenLed;
    public GameObject fermerButton;

    public GameObject fitLevIndicator;
    public Image multiplayerButton;
    public GameObject previousRoomsButton;
    public GameObject nextRoomsButton;
    /// <summary>
    /// Its Button image is recoloured with bleu or grisBouton by setSensorCheckButtonOk and
    /// setSensorCheckButtonKo.
    /// </summary>
    public GameObject sensorCheckNextButton;

    /// <summary>
    /// Visibility flag of the loading overlay, set only by showGoogleLoadingPanel and
    /// hideGoogleLoadingPanel. It plays the same guarding role as the isShowing flags below.
    /// </summary>
    public bool googleLoadingOn = false;

    public Text notificationText;
    public Color bleu;
    public Color grisBouton;
    public GameObject SpeedIndocator;

    /// <summary>
    /// Trainer resistance percentages. The step buttons keep them within 0–100, and stepping the
    /// max down never takes it below trainerResistanceLevel. They are loaded from PlayerPrefs with
    /// defaults 20 and 80 and written back only by saveTrainerResistance.
    /// </summary>
    public float trainerResistanceLevel = 0;
    public float trainerMaxResistanceLevel = 0;

    public Slider trainerResistanceSlider;
    public Slider trainerMaxResistanceSlider;

    public Text trainerResistanceText;
    public Text trainerMaxResistanceText;

    /// <summary>
    /// One flag per panel, mirroring its Animator Visible bool. Show methods act only when their
    /// flag is false and hide methods only when it is true, so each real change flips the bool
    /// once. A few flags are flipped inside the Toggle method itself instead: isShowingUserPanel,
    /// isShowingSensorPanel, isShowingRoomsPanel, isShowingTrainingsPanel,
    /// isShowingWaitingRoomPanel, isShowingSelectionPanel, isShowingQuitterPanel and
    /// SpeedIndicatorIsOn.
    /// </summary>
    public bool SpeedIndicatorIsOn = false;
    public bool isShowingTrainerLevelPanel = false;
    public bool isShowingGarminWatchPanel = false;
    public bool isShowingStrideTypePanel = false;
    public bool isShowingUserPanel = false;
    public bool isShowingSensorPanel = false;
    public bool isShowingRoomsPanel = false;
    public bool isShowingSelectionPanel = false;
    public bool isShowingTrainingsPanel = false;
    public bool isShowingWaitingRoomPanel = false;
    public bool isShowingBacgroundScanningPanel = false;
    public bool isShowingPlayerSelectorPanel = false;
    public bool isShowingToggleSetiingsPanel = false;
    public bool isShowingJasonPanel = false;
    public bool isShowingBluetoothScanningPannel = false;
    public bool isShowingMultiplayerBuyInvitePanel = false;
    public bool isShowingSensorTypeScanPanel = false;
    public bool isShowingSensorCheckPanel = false;
    public bool isShowingTrainingSelectorPanel = false;
    public bool isShowingLocationPermissionPanel = false;
    public bool isShowingMultiplayerRoomsPanel = false;
    public bool isShowingShoppingsPanel = false;
    public bool isShowingMultiplayerBuyPanel = false;
    public bool isShowingMultiplayerLobbyRoomPanel = false;
    public bool isShowingRatePanel = false;
    public bool isShowingQuitterPanel = false;
    public bool isShowingPolicyPanel = false;
    public bool isShowingProLogInPanel = false;
    public bool isShowingClientLogInPanel = false;
    public bool isShowingClientCreatePanel = false;
    public bool isShowingUserInfoPanel = false;
    public bool isShowingDownloadPanel = false;
    public bool isShowingShareMailPanel = false;
    public bool isShowingGoogleImpossiblePanel = false;
    public bool isShowingLoadingGamePanel = false;
    public bool isShowingAskForResistanceRange = false;
    public bool isShowingPlayerCreatePanel = false;
    public bool isShowingInvalidMacAddressPanel = false;
    public bool isShowingPROBuyPanel = false;
    public bool isShowingWithoutSensorAskPanel = false;
    public bool isShowingPROConfigurationLockPanel = false;
    public bool isShowingPROSettingsPassPanel = false;
    public bool isShowingPROLogoutPassPanel = false;

    /// <summary>
    /// Focus targets handed to selectSelectable. Each show method focuses its panel's default, and
    /// most hide methods return focus to mainMenuSelectedButton or to a button of a panel still
    /// open beneath.
    /// </summary>
    public Selectable trainingSelectorDefaultButton;
    public Selectable trainerLevelDefaultButton;
    public Selectable garminWatchDefaultButton;
    public Selectable googleLoadingDefaultButton;
    public Selectable strideTypePanelDefaultButton;
    public Selectable playerSelectionSelectedButton;
    public Selectable mainMenuSelectedButton;
    public Selectable shoppingSelectedButton;
    public Selectable playerSelectionDefaultButton;
    public Selectable needLocationPermissionDefaultButton;
    public Selectable sensorCheckDefaultButton;
    public Selectable multiplayerRoomsDefaultButton;
    public Selectable lobbyRoomDefaultButton;
    public Selectable privacyPolicyDefaultButton;
    public Selectable rateDefaultButton;
    public Selectable trainerResistanceDefaultButton;
    public Selectable playerCreateDefaultButton;
    public Selectable bluetoothScanningDefaultButton;
    public Selectable sensorTypeScanDefaultButton;
    public Selectable backgroundScanningDefaultButton;
    public Selectable jasonBuyDefaultButton;
    public Selectable multiplayerBuyDefaultButton;
    public Selectable defaultMultiplayerBuyInviteButton;
    public Selectable quitterDefaultButton;
    public Selectable clientLoginDefaultButton;
    public Selectable clientCreateDefaultButton;
    public Selectable downloadDefaultButton;
    public Selectable playerLoginDefaultButton;
    public Selectable shareMailDefaultButton;
    public Selectable googleImpossibleDefaultButton;
    public Selectable userLoginDefaultButtonAndroid;
    public Selectable userCreateDefaultButtonAndroid;
    public Selectable askForResistanceRangeDefaultButton;
    public Selectable invalidMacAddressDefaultButton;
    public Selectable PROBuyPanelDefaultButton;
    public Selectable withoutSensorAskDefaultButton;
    public Selectable PROConfigurationLockDefaultButton;
    public Selectable PROSettingsPassDefaultButton;
    public Selectable PROLogoutPassDefaultButton;

    /// <summary>
    /// The configuration pair must match and be non-empty to be saved. The settings and logout
    /// fields are compared with the stored "PROLockPassword".
    /// </summary>
    public InputField PROConfigurationPassInput;
    public InputField PROConfigurationPassRepeat;
    public InputField PROSettingsPass;
    public InputField PROLogoutPass;

    public Toggle PROConfigurationToggle;

    /// <summary>
    /// Last text passed to setInfo, also written into the info panel; Start clears it.
    /// </summary>
    public string info = "";

    /// <summary>
    /// Taps counted by resetPROConfigurationSettings. The count is held only in memory and is
    /// zeroed by Start and after each reset.
    /// </summary>
    int nbClicResetPRO = 0;

    public IOSScanManager iosScan;

    /// <summary>
    /// Both fields must hold the same non-empty text; otherwise a message is shown and both fields
    /// are cleared so the user types again. With the toggle on, "PROConfigurationLock" is stored as
    /// 0 and no password is written. With it off, the lock is stored as 1 and the typed text
    /// becomes "PROLockPassword". Either accepted path sets "PROLockAsked" to 1 and closes the
    /// panel, which returns focus to the main menu.
    /// </summary>
    public void savePROConfigurationLockSettings()
    {
        if (PROConfigurationPassInput.text.Equals(PROConfigurationPassRepeat.text) && PROConfigurationPassInput.text != "")
        {
            if (PROConfigurationToggle.isOn)
            {
                PlayerPrefs.SetInt("PROConfigurationLock", 0);
            }
            else
            {                
                PlayerPrefs.SetInt("PROConfigurationLock", 1);
                PlayerPrefs.SetString("PROLockPassword", PROConfigurationPassInput.text);
            }

            PlayerPrefs.SetInt("PROLockAsked", 1);
            hidePROConfigurationLockPanel();
        }
        else
        {
            afficheInfo("Both Passwords needs to be the same.");
            PROConfigurationPassInput.text = "";
            PROConfigurationPassRepeat.text = "";
        }
    }

    public void setPROIndicatorON()
    {
        PROIndicator.SetActive(true);
    }

    public void setPROIndicatorOFF()
    {
        PROIndicator.SetActive(false);
    }

    /// <summary>
    /// The password panel appears only when "PROConfigurationLock" is 1 and Preferences reports the
    /// PRO version. In every other case settings open straight away, restored from saved values and
    /// showing the sensor sub-panel. These are the same three steps PROSettingsPassSend runs after
    /// a correct password.
    /// </summary>
    public void PROCheckPreSettings()
    {
        if(PlayerPrefs.GetInt("PROConfigurationLock", 0) == 1 && Preferences.Instance.proVersion)
        {
            showPROSettingsPassPanel();
        }
        else
        {
            showToggleSettingsPanel();
            settingsPanel.GetComponent<SettingsScript>().Restaurer();
            settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
        }
    }

    /// <summary>
    /// Compares the typed text with the stored "PROLockPassword" using an exact, case-sensitive
    /// string match. On success the password panel closes before settings open. On failure only a
    /// message is shown, and the field keeps its text.
    /// </summary>
    public void PROSettingsPassSend()
    {
        if(PROSettingsPass.text.Equals(PlayerPrefs.GetString("PROLockPassword", "")))
        {
            hidePROSettingsPassPanel();
            showToggleSettingsPanel();
            settingsPanel.GetComponent<SettingsScript>().Restaurer();
            settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
        }
        else
        {
            afficheInfo("Wrong password");
        }
    }

    /// <summary>
    /// Same check as PROSettingsPassSend, but a match closes this panel and signs out through
    /// NavigationMenuPrincipal.onSignOut on the same GameObject.
    /// </summary>
    public void PROLogoutPassSend()
    {
        if (PROLogoutPass.text.Equals(PlayerPrefs.GetString("PROLockPassword", "")))
        {
            hidePROLogoutPassPanel();
            GetComponent<NavigationMenuPrincipal>().onSignOut();
        }
        else
        {
            afficheInfo("Wrong password");
        }
    }

    /// <summary>
    /// Only in the PRO version, each call adds one to nbClicResetPRO. The 21st call (count &gt; 20)
    /// clears the lock flag, the stored password and "PROLockAsked", then zeroes the count.
    /// Example: twenty taps do nothing, and the next one resets the settings and shows a 1.5 s
    /// message. A scene reload restarts the count because Start zeroes it.
    /// </summary>
    public void resetPROConfigurationSettings()
    {
        if (Preferences.Instance.proVersion)
        {
            nbClicResetPRO += 1;
            if (nbClicResetPRO > 20)
            {
                PlayerPrefs.SetInt("PROLockAsked", 0);
                PlayerPrefs.SetString("PROLockPassword", "");
                PlayerPrefs.SetInt("PROConfigurationLock", 0);
                nbClicResetPRO = 0;
                Debug.Log("Reseting PRO password...");
                afficheInfo("PRO password settings have been reset...", 1.5f);
            }
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the 0.8 s delay also runs out while the
    /// game is paused. Each started coroutine selects its own target when its own wait ends, so
    /// several requests started close together are carried out one after another in the order they
    /// expire.
    /// </summary>
    public IEnumerator selectSelectable(Selectable s)
    {
        yield return new WaitForSecondsRealtime(0.8f);
        s.Select();
    }

    /// <summary>
    /// Uses scaled time, unlike selectSelectable, so the 0.5 s delay stretches or stalls with
    /// Time.timeScale before the solo flow starts through TogglePlaySoloPanel.
    /// </summary>
    public IEnumerator afficheMenuSelectionJeu()
    {
        yield return new WaitForSeconds(0.5f);
        TogglePlaySoloPanel();
    }

    /// <summary>
    /// Besides turning the LED green, starts PlayerManager's text-update coroutine with the current
    /// Preferences playerName. The coroutine is started on this component, so deactivating this
    /// GameObject stops it.
    /// </summary>
    public void setUserGreenLed()
    {
        userLed.GetComponent<Image>().sprite = greenLed;
        StartCoroutine(GetComponent<PlayerManager>().majPlayerText("User : " + Preferences.Instance.playerName));
    }

    public void setUserRedLed()
    {
        userLed.GetComponent<Image>().sprite = redLed;
    }

    public void setClientGreenLed()
    {
        clientLed.GetComponent<Image>().sprite = greenLed;
    }

    public void setClientRedLed()
    {
        clientLed.GetComponent<Image>().sprite = redLed;
    }

    /// <summary>
    /// Handler for the settings toggles. The mode is read from runningMenuSettings.isOn (on means
    /// running) rather than flipped. The character list is refreshed first, based on the mode
    /// before the change: when riding, showNewCharacters runs; otherwise showNewCharactersCycling
    /// runs. The new mode is then written to Preferences and to "playingMode" (0 running, 1
    /// cycling). The icons follow, and the level distances, level text and NiveauGoogle display are
    /// refreshed.
    /// </summary>
    public void switchPlayingModeForToggleCheckBox()
    {
        if (Preferences.Instance.ridingMode)
            GetComponent<NavigationMenuPrincipal>().showNewCharacters();
        else
            GetComponent<NavigationMenuPrincipal>().showNewCharactersCycling();

        if (runningMenuSettings.isOn)
        {
            Preferences.Instance.ridingMode = false;
            PlayerPrefs.SetInt("playingMode", 0);
            iconePlayingMode.sprite = running;
            iconePlayingMode2.sprite = running;
            iconePlayingMode3.sprite = running;
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }
        else
        {
            Preferences.Instance.ridingMode = true;
            PlayerPrefs.SetInt("playingMode", 1);
            iconePlayingMode.sprite = cycling;
            iconePlayingMode2.sprite = cycling;
            iconePlayingMode3.sprite = cycling;
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }

        GetComponent<NiveauGoogle>().majAffichage(false);
    }

    /// <summary>
    /// Flips the mode instead of reading the toggles, so it also sets both toggles to match and
    /// asks SettingsScript to convert its settings for the new mode. Example: with ridingMode true,
    /// running characters are shown, ridingMode becomes false, "playingMode" becomes 0 and the
    /// running toggle turns on. Setting Toggle.isOn raises onValueChanged when the value changes,
    /// so any handler wired to these toggles also runs.
    /// </summary>
    public void switchPlayingMode()
    {
        if (Preferences.Instance.ridingMode)
            GetComponent<NavigationMenuPrincipal>().showNewCharacters();
        else
            GetComponent<NavigationMenuPrincipal>().showNewCharactersCycling();

        if (Preferences.Instance.ridingMode)
        {
            Preferences.Instance.ridingMode = false;
            PlayerPrefs.SetInt("playingMode", 0);
            iconePlayingMode.sprite = running;
            iconePlayingMode2.sprite = running;
            iconePlayingMode3.sprite = running;
            runningMenuSettings.isOn = true;
            cyclingMenuSettings.isOn = false;
            settingsPanel.GetComponent<SettingsScript>().passerDeCyclingARunning();
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        } else
        {
            Preferences.Instance.ridingMode = true;
            PlayerPrefs.SetInt("playingMode", 1);
            iconePlayingMode.sprite = cycling;
            iconePlayingMode2.sprite = cycling;
            iconePlayingMode3.sprite = cycling;
            runningMenuSettings.isOn = false;
            cyclingMenuSettings.isOn = true;
            settingsPanel.GetComponent<SettingsScript>().passerDeRunningACycling();
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }

        GetComponent<NiveauGoogle>().majAffichage(false);
    }

    /// <summary>
    /// Sets the status text only when the status equals Preferences.SENSOR_CHECKED. Any other
    /// status leaves the previous text, unlike majSensorCheckInfo, which also labels the other
    /// states.
    /// </summary>
    public void majStatusSensor()
    {
        if(Preferences.Instance.multiplayerSensorStatus == Preferences.SENSOR_CHECKED)
        {
            sensorCheckStatus.text = "Connected";
        }
    }

    /// <summary>
    /// Each locked-character hint stays for 4 s through the two-argument afficheInfo, which also
    /// shortens or lengthens a message already on screen to 4 s.
    /// </summary>
    public void infoJunyLocked()
    {
        afficheInfo("Run a marathon in total distance to unlock Efia", 4f);
    }

    public void infoIngyLocked()
    {
        afficheInfo("Complete 1k trail level to unlock Anna", 4f);
    }

    public void infoDanLocked()
    {
        afficheInfo("Complete 1k track in less than 4m30 to unlock Assane", 4f);
    }

    /// <summary>
    /// The flag is set before toggling. A second call while the panel is open does nothing.
    /// </summary>
    public void showPlayerCreatePanel()
    {
        if (!isShowingPlayerCreatePanel)
        {
            isShowingPlayerCreatePanel = true;
            TogglePlayerCreatePanel();
            StartCoroutine(selectSelectable(playerCreateDefaultButton));
        }
    }

    /// <summary>
    /// Focus returns to userLoginDefaultButtonAndroid when the PRO login panel is still open
    /// underneath, and otherwise to the main menu.
    /// </summary>
    public void hidePlayerCreatePanel()
    {
        if (isShowingPlayerCreatePanel)
        {
            isShowingPlayerCreatePanel = false;
            TogglePlayerCreatePanel();
            if (isShowingProLogInPanel)
            {
                StartCoroutine(selectSelectable(userLoginDefaultButtonAndroid));
            }
            else
            {
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
            }
        }
    }

    public void TogglePlayerCreatePanel()
    {
        TogglePanel(playerCreatePanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Some wrappers set their flag before the toggle and some after. Within one call the order
    /// makes no difference, because TogglePanel never reads the flags.
    /// </summary>
    public void showInvalidMacAddressPanel()
    {
        if (!isShowingInvalidMacAddressPanel)
        {
            ToggleInvalidMACPanel();
            isShowingInvalidMacAddressPanel = true;
            StartCoroutine(selectSelectable(invalidMacAddressDefaultButton));
        }
    }

    public void hideInvalidMacAddressPanel()
    {
        if (isShowingInvalidMacAddressPanel)
        {
            isShowingInvalidMacAddressPanel = false;
            ToggleInvalidMACPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void showBackgroundScanningPanel()
    {
        if (!isShowingBacgroundScanningPanel)
        {
            ToggleBackgroundScanningPanel();
            isShowingBacgroundScanningPanel = true;
            StartCoroutine(selectSelectable(backgroundScanningDefaultButton));
        }
    }

    /// <summary>
    /// Unlike most hide methods, this one starts no focus coroutine, so focus stays wherever it
    /// was.
    /// </summary>
    public void hideBackgroundScanningPanel()
    {
        if (isShowingBacgroundScanningPanel)
        {
            ToggleBackgroundScanningPanel();
            isShowingBacgroundScanningPanel = false;
        }
    }

    public void ToggleBackgroundScanningPanel()
    {
        TogglePanel(backGroundScanningPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Guarded by isShowingUserPanel, which TogglePlayerSelectorPanel flips.
    /// isShowingPlayerSelectorPanel is set alongside it, so backToMenu sees the panel through
    /// either flag.
    /// </summary>
    public void showPlayerSelectorPanel()
    {
        if(!isShowingUserPanel)
        {   
            TogglePlayerSelectorPanel();
            StartCoroutine(selectSelectable(playerSelectionDefaultButton));
            isShowingPlayerSelectorPanel = true;
        }
    }

    public void hidePlayerSelectorPanel()
    {
        if (isShowingUserPanel)
        {
            TogglePlayerSelectorPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingPlayerSelectorPanel = false;
        }
    }

    /// <summary>
    /// Every open and close first asks SettingsScript to refresh the player selector, then inverts
    /// isShowingUserPanel and the Visible bool together. A direct call keeps those two in step but
    /// leaves isShowingPlayerSelectorPanel unchanged.
    /// </summary>
    public void TogglePlayerSelectorPanel()
    {
        isShowingUserPanel = !isShowingUserPanel;
        settingsPanel.GetComponent<SettingsScript>().majPlayersSelector();
        TogglePanel(playerSelectorPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Download and share-mail follow the usual guarded pattern, and hiding either one returns
    /// focus to the main menu.
    /// </summary>
    public void showDownloadPanel()
    {
        if(!isShowingDownloadPanel)
        {
            ToggleDownloadPanel();
            StartCoroutine(selectSelectable(downloadDefaultButton));
            isShowingDownloadPanel = true;
        }
    }

    public void hideDownloadPanel()
    {
        if(isShowingDownloadPanel)
        {
            ToggleDownloadPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingDownloadPanel = false;
        }
    }

    public void showShareMailPanel()
    {
        if(!isShowingShareMailPanel)
        {
            ToggleShareMailPanel();
            StartCoroutine(selectSelectable(shareMailDefaultButton));
            isShowingShareMailPanel = true;
        }
    }

    public void hideShareMailPanel()
    {
        if(isShowingShareMailPanel)
        {
            ToggleShareMailPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingShareMailPanel = false;
        }
    }

    public void ToggleShareMailPanel()
    {
        TogglePanel(shareMailPanel.GetComponent<Animator>());
    }

    public void ToggleDownloadPanel()
    {
        TogglePanel(downloadPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Showing or hiding the user info panel does not move focus.
    /// </summary>
    public void showUserInfoPanel()
    {
        if(!isShowingUserInfoPanel)
        {
            ToggleUserInfoPanel();
            isShowingUserInfoPanel = true;
        }
    }

    public void hideUserInfoPanel()
    {
        if(isShowingUserInfoPanel)
        {
            ToggleUserInfoPanel();
            isShowingUserInfoPanel = false;
        }
    }

    /// <summary>
    /// Confirm path of the resistance-range question. The question closes and the trainer level
    /// panel opens, and opening it reloads the saved percentages into the sliders.
    /// </summary>
    public void ResistanceRangeShow()
    {
        hideToggleAskForResistanceRange();
        showTrainerLevelPanel();
    }

    /// <summary>
    /// Decline path. The question closes, and focus returns to the invalid MAC address panel if it
    /// is still open, otherwise to the main menu.
    /// </summary>
    public void noResistanceRangeShow()
    {
        hideToggleAskForResistanceRange();
        if (isShowingInvalidMacAddressPanel)
        {
            StartCoroutine(selectSelectable(invalidMacAddressDefaultButton));
        }
        else
        {
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    /// <summary>
    /// These set the flag before toggling. hideToggleSettingsPanel calls the show side whenever
    /// "strideType" is 7 or unset.
    /// </summary>
    public void hideToggleAskForResistanceRange()
    {
        if (isShowingAskForResistanceRange)
        {
            isShowingAskForResistanceRange = false;
            ToggleAskForResistanceRange();
        }
    }

    public void showToggleAskForResistanceRange()
    {
        if (!isShowingAskForResistanceRange)
        {
            isShowingAskForResistanceRange = true;
            ToggleAskForResistanceRange();
            StartCoroutine(selectSelectable(askForResistanceRangeDefaultButton));
        }
    }

    public void ToggleAskForResistanceRange()
    {
        TogglePanel(askForResistanceRangePanel.GetComponent<Animator>());
    }

    /// <summary>
    /// The PRO purchase, configuration-lock, settings-password and logout-password panels all
    /// follow the same pattern: set the flag, toggle, then focus the panel default on show or the
    /// main menu on hide.
    /// </summary>
    public void hidePROBuyPanel()
    {
        if(isShowingPROBuyPanel)
        {
            isShowingPROBuyPanel = false;
            TogglePROBuyPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void showPROBuyPanel()
    {
        if(!isShowingPROBuyPanel)
        {
            isShowingPROBuyPanel = true;
            TogglePROBuyPanel();
            StartCoroutine(selectSelectable(PROBuyPanelDefaultButton));
        }
    }

    public void TogglePROBuyPanel()
    {
        TogglePanel(PROBuyPanel.GetComponent<Animator>());
    }

    public void hidePROConfigurationLockPanel()
    {
        if (isShowingPROConfigurationLockPanel)
        {
            isShowingPROConfigurationLockPanel = false;
            TogglePROConfigurationLockPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void showPROConfigurationLockPanel()
    {
        if (!isShowingPROConfigurationLockPanel)
        {
            isShowingPROConfigurationLockPanel = true;
            TogglePROConfigurationLockPanel();
            StartCoroutine(selectSelectable(PROConfigurationLockDefaultButton));
        }
    }

    public void TogglePROConfigurationLockPanel()
    {
        TogglePanel(PROConfigurationLockPanel.GetComponent<Animator>());
    }

    public void hidePROSettingsPassPanel()
    {
        if (isShowingPROSettingsPassPanel)
        {
            isShowingPROSettingsPassPanel = false;
            TogglePROSettingsPassPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void showPROSettingsPassPanel()
    {
        if (!isShowingPROSettingsPassPanel)
        {
            isShowingPROSettingsPassPanel = true;
            TogglePROSettingsPassPanel();
            StartCoroutine(selectSelectable(PROSettingsPassDefaultButton));
        }
    }

    public void TogglePROSettingsPassPanel()
    {
        TogglePanel(PROSettingsPassPanel.GetComponent<Animator>());
    }

    public void hidePROLogoutPassPanel()
    {
        if (isShowingPROLogoutPassPanel)
        {
            isShowingPROLogoutPassPanel = false;
            TogglePROLogoutPassPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void showPROLogoutPassPanel()
    {
        if (!isShowingPROLogoutPassPanel)
        {
            isShowingPROLogoutPassPanel = true;
            TogglePROLogoutPassPanel();
            StartCoroutine(selectSelectable(PROLogoutPassDefaultButton));
        }
    }

    public void TogglePROLogoutPassPanel()
    {
        TogglePanel(PROLogoutPassPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Hiding this panel leaves focus unchanged.
    /// </summary>
    public void hideWithoutSensorAskPanel()
    {
        if (isShowingWithoutSensorAskPanel)
        {
            isShowingWithoutSensorAskPanel = false;
            ToggleWithoutSensorAskPanel();
        }
    }

    public void showWithoutSensorAskPanel()
    {
        if (!isShowingWithoutSensorAskPanel)
        {
            isShowingWithoutSensorAskPanel = true;
            ToggleWithoutSensorAskPanel();
            StartCoroutine(selectSelectable(withoutSensorAskDefaultButton));
        }
    }

    public void ToggleWithoutSensorAskPanel()
    {
        TogglePanel(withoutSensorAskPanel.GetComponent<Animator>());
    }

    public void ToggleUserInfoPanel()
    {
        TogglePanel(userInfoPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Locked-item messages last 3 s. If the info panel is already displaying, the text is replaced
    /// but the running display is not restarted.
    /// </summary>
    public void infoPlayerLocked()
    {
        setPlayerLockedInfo();

        // When infoPanel has no AfficheurPanel, the text is still written but no display is
        // started.
        if (infoPanel.GetComponent<AfficheurPanel>() != null && !infoPanel.GetComponent<AfficheurPanel>().affichageEnCours)
        {
            infoPanel.GetComponent<AfficheurPanel>().affiche(3f);
        }
    }

    public void infoItemLocked()
    {
        setItemLockedInfo();

        if (infoPanel.GetComponent<AfficheurPanel>() != null && !infoPanel.GetComponent<AfficheurPanel>().affichageEnCours)
        {
            infoPanel.GetComponent<AfficheurPanel>().affiche(3f);
        }
    }

    /// <summary>
    /// The text is always replaced through setInfo. A new 4 s display starts only when
    /// AfficheurPanel is present and idle; a display already running keeps going with the new text.
    /// </summary>
    public void afficheInfo(string s)
    {
        setInfo(s);
        if (infoPanel.GetComponent<AfficheurPanel>() != null && !infoPanel.GetComponent<AfficheurPanel>().affichageEnCours)
        {
            infoPanel.GetComponent<AfficheurPanel>().affiche(4f);
        }
    }

    /// <summary>
    /// Like the one-argument version, but when a display is running, its tempsAffichage is
    /// overwritten with temps_aff. Example: a 4 s message is showing when afficheInfo("Info
    /// updated", 1f) arrives, so the text switches and tempsAffichage becomes 1. This second check
    /// runs after a display may have just been started, so a fresh display also gets temps_aff
    /// written again.
    /// </summary>
    public void afficheInfo(string s, float temps_aff)
    {
        setInfo(s);

        if (infoPanel.GetComponent<AfficheurPanel>() != null && !infoPanel.GetComponent<AfficheurPanel>().affichageEnCours)
        {
            infoPanel.GetComponent<AfficheurPanel>().affiche(temps_aff);
        }

        
        if (infoPanel.GetComponent<AfficheurPanel>().affichageEnCours)
        {
            infoPanel.GetComponent<AfficheurPanel>().tempsAffichage = temps_aff;
        }
    }

    // Use this for initialization
    public void Start () {
        // Runs once when the component starts. It overwrites most panel flags with false whatever
        // the Inspector held, zeroes the PRO reset counter, sets the playing-mode icons from
        // PlayerPrefs and loads trainer resistance into both sliders. It colours the user LED from
        // userLoggedIn and the client LED from windowsClientLoggedIn or googleConnected, clears
        // info, queues main-menu focus, and opens the policy panel unless "ArcadeRunningPolicy" is
        // 1.
        Debug.Log("Start Arcade Fitness");
        googleButton.GetComponentInChildren<Text>().text = "Client Sign In / Out";
        isShowingUserPanel = false;
        isShowingSensorPanel = false;
        isShowingRoomsPanel = false;
        isShowingSelectionPanel = false;
        isShowingPlayerSelectorPanel = false;
        isShowingBacgroundScanningPanel = false;
        isShowingToggleSetiingsPanel = false;
        isShowingJasonPanel = false;
        isShowingBluetoothScanningPannel = false;
        isShowingMultiplayerBuyInvitePanel = false;
        isShowingSensorTypeScanPanel = false;
        isShowingSensorCheckPanel = false;
        isShowingTrainingSelectorPanel = false;
        isShowingTrainingsPanel = false;
        isShowingWaitingRoomPanel = false;
        isShowingLocationPermissionPanel = false;
        isShowingMultiplayerRoomsPanel = false;
        isShowingShoppingsPanel = false;
        isShowingMultiplayerBuyPanel = false;
        isShowingMultiplayerLobbyRoomPanel = false;
        isShowingSelectionPanel = false;
        isShowingRatePanel = false;
        isShowingQuitterPanel = false;
        isShowingPolicyPanel = false;
        isShowingStrideTypePanel = false;
        isShowingGarminWatchPanel = false;
        isShowingTrainerLevelPanel = false;
        isShowingProLogInPanel = false;
        isShowingClientCreatePanel = false;
        isShowingDownloadPanel = false;
        isShowingShareMailPanel = false;
        isShowingGoogleImpossiblePanel = false;
        isShowingLoadingGamePanel = false;
        isShowingAskForResistanceRange = false;
        isShowingPlayerCreatePanel = false;
        isShowingInvalidMacAddressPanel = false;
        isShowingProLogInPanel = false;
        isShowingWithoutSensorAskPanel = false;
        isShowingPROConfigurationLockPanel = false;
        isShowingPROSettingsPassPanel = false;
        isShowingPROLogoutPassPanel = false;
        nbClicResetPRO = 0;

        majPlayingModeIcone();

        // The defaults apply only when the keys were never saved, so a first run starts at 20 %
        // and 80 %.
        trainerResistanceLevel = PlayerPrefs.GetFloat("defaultResistanceTrainer", 20);
        trainerMaxResistanceLevel = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 80);

        majTrainerResistanceSlider();
        majTrainerMaxResistanceSlider();

        PlayerPrefs.GetInt("oneLevelFinished", 0);

        if (Preferences.Instance.userLoggedIn)
        {
            setUserGreenLed();
        }
        else
        {
            setUserRedLed();
        }

        if (Preferences.Instance.windowsClientLoggedIn || Preferences.Instance.googleConnected)
        {
            setClientGreenLed();
        }
        else
        {
            setClientRedLed();
        }

        info = "";

        StartCoroutine(selectSelectable(mainMenuSelectedButton));

        // The policy coroutine starts after the main-menu focus request. Its own focus step comes
        // about 5 s later, so the policy button is the one left selected.
        if (PlayerPrefs.GetInt("ArcadeRunningPolicy", 0) != 1)
        {
            StartCoroutine(showStartPolicy());
        }
    }

    public void rateAppClick()
    {
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }

    /// <summary>
    /// Each threshold has its own PlayerPrefs flag. Skipping marks the highest threshold passed,
    /// and every lower one, as done. Example: dstParcourue 20000 gives 20, which fails the 30 test
    /// and passes 15 with its flag 0, so the rate panel hides and the 5 and 15 flags become 1 while
    /// the 30 flag stays 0. When no branch matches, focus just returns to the main menu.
    /// </summary>
    public void skiprateAppClick()
    {
        if((float)Preferences.Instance.dstParcourue/1000 > 30 && PlayerPrefs.GetInt("30kparcourusRate", 0) == 0)
        {
            // Hides through the MenuControl on the GameObject named "Interface", not necessarily
            // this instance. GameObject.Find returns null when no active object has that name.
            GameObject.Find("Interface").GetComponent<MenuControl>().hideRatePanel();
            PlayerPrefs.SetInt("5kparcourusRate", 1);
            PlayerPrefs.SetInt("15kparcourusRate", 1);
            PlayerPrefs.SetInt("30kparcourusRate", 1);
        }
        else if((float)Preferences.Instance.dstParcourue / 1000 > 15 && PlayerPrefs.GetInt("15kparcourusRate", 0) == 0)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().hideRatePanel();
            PlayerPrefs.SetInt("5kparcourusRate", 1);
            PlayerPrefs.SetInt("15kparcourusRate", 1);
        }
        else if((float)Preferences.Instance.dstParcourue / 1000 > 5 && PlayerPrefs.GetInt("5kparcourusRate", 0) == 0)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().hideRatePanel();
            PlayerPrefs.SetInt("5kparcourusRate", 1);
        }

        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }

    public void PlayClick()
    {
    }

    public void AchievementsClick()
    {
        notificationText.text = "Achievements Clicked...";
    }

    public void LeaderboardClick()
    {
        notificationText.text = "Leaderboard Clicked...";
    }
    
    public void RateClick()
    {
        notificationText.text = "Rate Clicked...";
    }

    public void ProfileClick()
    {
        
    }

    public void purchaseFullLicence()
    {
        afficheInfo("Additionnal levels are currently under development, please look on https://studio.example if you want more information about release date.");
    }

    /// <summary>
    /// When NavigationMenuPrincipal.estSurAndroidTV() is true, the address is shown as an info
    /// message. Otherwise Application.OpenURL hands it to the system.
    /// </summary>
    public void openFlicWebsite()
    {
        if (NavigationMenuPrincipal.estSurAndroidTV())
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Buy Flic buttons on https://flic.io");
        }
        else
        {
            Application.OpenURL("https://flic.io");
        }
    }

    /// <summary>
    /// Back or escape handler. With an InputField focused, focus moves to the bottomButton of the
    /// SelectCustomButton on that same object, which the object must carry. Otherwise backToMenu
    /// closes whatever is open, and the quit panel appears only when nothing was open. On that
    /// branch a live Photon connection is always dropped, whether or not a panel was closed.
    /// </summary>
    public void cancelPressed()
    {
        Debug.Log("Cancel pressed");
        if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null)
        {
            StartCoroutine(selectSelectable(EventSystem.current.currentSelectedGameObject.GetComponent<SelectCustomButton>().bottomButton));
        }
        else
        {
            if (!backToMenu())
            {
                showQuitterPanel();
                Debug.Log("WantTOQuitEscape");
            }

            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
        }
    }

    /// <summary>
    /// The flag is set after the toggle. ToggleSettingsPanel itself turns off the sensor indicator
    /// and drops Photon, on opening as well as on closing.
    /// </summary>
    public void showToggleSettingsPanel()
    {
        if (!isShowingToggleSetiingsPanel)
        {
            ToggleSettingsPanel();
            isShowingToggleSetiingsPanel = true;
        }
    }

    /// <summary>
    /// Closing also hides the settings sub-panels and resets selectedPanel to 0. The tail runs even
    /// when settings were not open. With "strideType" 7 or unset, the resistance-range question is
    /// shown. Otherwise focus returns to the main menu, unless the trainer level panel or the
    /// invalid MAC panel is up, since those keep their own focus.
    /// </summary>
    public void hideToggleSettingsPanel()
    {
        if (isShowingToggleSetiingsPanel)
        {
            ToggleSettingsPanel();
            isShowingToggleSetiingsPanel = false;
            settingsPanel.GetComponent<SettingsMenuControl>().hideSensorPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().hideHRFlicPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().hideUploadPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().hideUsersPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().selectedPanel = 0;
        }

        if(PlayerPrefs.GetInt("strideType", 7) == 7)
        {
            showToggleAskForResistanceRange();
        }else if(!isShowingTrainerLevelPanel && !isShowingInvalidMacAddressPanel)
        {
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    /// <summary>
    /// The client login and create panels set their flag before toggling. Their hide methods leave
    /// focus unchanged.
    /// </summary>
    public void showClientLogInPanel()
    {
        if (!isShowingClientLogInPanel)
        {
            isShowingClientLogInPanel = true;
            ToggleClientLogInPanel();
            StartCoroutine(selectSelectable(clientLoginDefaultButton));
        }
    }

    public void hideClientLogInPanel()
    {
        if (isShowingClientLogInPanel)
        {
            isShowingClientLogInPanel = false;
            ToggleClientLogInPanel();
        }
    }

    public void ToggleClientLogInPanel()
    {
        TogglePanel(clientLogInPanel.GetComponent<Animator>());
    }

    public void showClientCreatePanel()
    {
        if (!isShowingClientCreatePanel)
        {
            isShowingClientCreatePanel = true;
            ToggleClientCreatePanel();
            StartCoroutine(selectSelectable(clientCreateDefaultButton));
        }
    }

    public void hideClientCreatePanel()
    {
        if (isShowingClientCreatePanel)
        {
            isShowingClientCreatePanel = false;
            ToggleClientCreatePanel();
        }
    }

    public void ToggleClientCreatePanel()
    {
        TogglePanel(clientCreatePanel.GetComponent<Animator>());
    }

    /// <summary>
    /// This is the panel that hidePlayerCreatePanel and hidePolicyPanel check to send focus back to
    /// the login button.
    /// </summary>
    public void showProLogInPanel()
    {
        if (!isShowingProLogInPanel)
        {
            isShowingProLogInPanel = true;          
            ToggleProLogInPanel();   
            StartCoroutine(selectSelectable(playerLoginDefaultButton));
        }
    }

    public void hideProLogInPanel()
    {
        if (isShowingProLogInPanel)
        {
            isShowingProLogInPanel = false;
            ToggleProLogInPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    /// <summary>
    /// Every toggle, open or close, clears PlayerManager's password field and switches its
    /// auto-login toggle off before the Animator flips.
    /// </summary>
    public void ToggleProLogInPanel()
    {
        GetComponent<PlayerManager>().passLogInIF.text = "";
        GetComponent<PlayerManager>().autoLoginT.isOn = false;
        TogglePanel(proLogInPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// No guard here. ToggleQuitterPanel flips isShowingQuitterPanel, so two calls in a row close
    /// the panel again. cancelPressed calls it only when backToMenu found nothing open, and
    /// backToMenu closes it when its flag is set.
    /// </summary>
    public void showQuitterPanel()
    {
        ToggleQuitterPanel();
        StartCoroutine(selectSelectable(quitterDefaultButton));
    }

    public void hideQuitterPanel()
    {
        ToggleQuitterPanel();
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }

    public void ToggleQuitterPanel()
    {
        isShowingQuitterPanel = !isShowingQuitterPanel;
        TogglePanel(quitterPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Runs on both open and close. If the sensor indicator is on, it is toggled off and the
    /// SensorManager found by name disconnects. A live Photon connection is dropped, the FTP label
    /// is refreshed, and then the Visible bool flips.
    /// </summary>
    public void ToggleSettingsPanel()
    {
        if (SpeedIndicatorIsOn)
        {
            ToggleSensorIndicatorPanel();
            GameObject.Find("SensorManager").GetComponent<SensorManager>().deconnexion();
        }

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        settingsPanel.GetComponent<SettingsScript>().majLabelFTP();
        TogglePanel(settingsPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Uses the usual guard. Hiding leaves focus unchanged.
    /// </summary>
    public void showJasonPanel()
    {
        if (!isShowingJasonPanel)
        {
            ToggleBuyJasonPanel();
            StartCoroutine(selectSelectable(jasonBuyDefaultButton));
            isShowingJasonPanel = true;
        }
    }

    public void hideJasonPanel()
    {
        if (isShowingJasonPanel)
        {
            ToggleBuyJasonPanel();
            isShowingJasonPanel = false;
        }
    }

    public void ToggleBuyJasonPanel()
    {
        TogglePanel(buyJasonPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Both opening and closing go through ToggleTrainerLevelPanel, which reloads the saved values.
    /// Edits not stored by saveTrainerResistance are therefore replaced on the next toggle.
    /// </summary>
    public void showTrainerLevelPanel()
    {
        if (!isShowingTrainerLevelPanel)
        {
            ToggleTrainerLevelPanel();
            StartCoroutine(selectSelectable(trainerLevelDefaultButton));
            isShowingTrainerLevelPanel = true;
        }
    }

    public void hideTrainerLevelPanel()
    {
        if(isShowingTrainerLevelPanel)
        {
            ToggleTrainerLevelPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingTrainerLevelPanel = false;
        }
    }

    /// <summary>
    /// Reads the two saved percentages (defaults 80 and 20) and pushes them into both sliders and
    /// labels before flipping the Animator bool.
    /// </summary>
    public void ToggleTrainerLevelPanel()
    {
        trainerMaxResistanceLevel = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 80);
        trainerResistanceLevel = PlayerPrefs.GetFloat("defaultResistanceTrainer", 20);
        majTrainerResistanceSlider();
        majTrainerMaxResistanceSlider();
        TogglePanel(trainerLevelPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Writes to the first Text that GetComponentInChildren finds on infoPanel or its active
    /// children. A null s throws here.
    /// </summary>
    public void setInfo(string s)
    {
        info = s.ToString();
        infoPanel.GetComponentInChildren<Text>().text = s.ToString(); // INFORMATION
    }

    public void setPlayerLockedInfo()
    {
        setInfo("This player is locked, if you want to unlock it, look on www.studio.example how to do it...");
    }

    /// <summary>
    /// "playingMode" 1 gives cycling; any other value, unset included, gives running.
    /// Preferences.ridingMode is not read here.
    /// </summary>
    public void majPlayingModeIcone()
    {
        if (PlayerPrefs.GetInt("playingMode", 0) == 1)
        {
            iconePlayingMode.sprite = cycling;
            iconePlayingMode2.sprite = cycling;
            iconePlayingMode3.sprite = cycling;
        }
        else
        {
            iconePlayingMode.sprite = running;
            iconePlayingMode2.sprite = running;
            iconePlayingMode3.sprite = running;
        }
    }

    public void setItemLockedInfo()
    {
        setInfo("Item is locked, if you want to unlock it, you need to purchase full licence on the Google Play Store...");
    }

    /// <summary>
    /// The buttons step by 10 and clamp to 0–100, so 95 goes to 100 and 5 goes to 0.
    /// </summary>
    public void increaseTrainerResistance()
    {
        trainerResistanceLevel = Mathf.Min(100f, trainerResistanceLevel+10f);
        majTrainerResistanceSlider();
    }

    /// <summary>
    /// The slider handler copies the slider value, so the slider's own min and max set the range
    /// here rather than the clamps the buttons use.
    /// </summary>
    public void sliderTrainerResistanceOnValueChanged()
    {
        trainerResistanceLevel = trainerResistanceSlider.value;
        majTrainerResistanceSlider();
    }

    public void decreaseTrainerResistance()
    {
        trainerResistanceLevel = Mathf.Max(0f, trainerResistanceLevel-10f);
        majTrainerResistanceSlider();
    }

    /// <summary>
    /// Uses the same step of 10 and the same cap of 100 as the resistance buttons.
    /// </summary>
    public void increaseMaxTrainerResistance()
    {
        trainerMaxResistanceLevel = Mathf.Min(100f, trainerMaxResistanceLevel + 10f);
        majTrainerMaxResistanceSlider();
    }

    public void sliderMaxTrainerResistanceOnValueChanged()
    {
        trainerMaxResistanceLevel = trainerMaxResistanceSlider.value;
        majTrainerMaxResistanceSlider();
    }

    /// <summary>
    /// The floor is the current resistance rather than 0. Example: resistance 30 and max 35 gives
    /// Max(30, 25) = 30.
    /// </summary>
    public void decreaseMaxTrainerResistance()
    {
        trainerMaxResistanceLevel = Mathf.Max(trainerResistanceLevel, trainerMaxResistanceLevel-10f);
        majTrainerMaxResistanceSlider();
    }

    /// <summary>
    /// Stores both values and closes the panel. hideTrainerLevelPanel focuses the main menu only
    /// when its flag was set, so the extra request here gives main-menu focus either way.
    /// </summary>
    public void saveTrainerResistance()
    {
        PlayerPrefs.SetFloat("defaultResistanceTrainer", trainerResistanceLevel);
        PlayerPrefs.SetFloat("defaultMaxResistanceTrainer", trainerMaxResistanceLevel);
        hideTrainerLevelPanel();
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }

    /// <summary>
    /// Writes the level into the slider, then sets the label rounded to a whole number: 47.6 shows
    /// "48 % of trainer resistance". The label is optional and is skipped when unassigned.
    /// Slider.value raises onValueChanged when the value changes, so a wired handler runs once more
    /// with the same value.
    /// </summary>
    public void majTrainerResistanceSlider()
    {
        trainerResistanceSlider.value = trainerResistanceLevel;
        if (trainerResistanceText != null)
        {
            trainerResistanceText.text = Mathf.Round(trainerResistanceLevel) + " % of trainer resistance";
        }
    }

    public void majTrainerMaxResistanceSlider()
    {
        trainerMaxResistanceSlider.value = trainerMaxResistanceLevel;
        if (trainerMaxResistanceText != null)
        {
            trainerMaxResistanceText.text = Mathf.Round(trainerMaxResistanceLevel) + " % of trainer resistance";
        }
    }

    /// <summary>
    /// The Bluetooth scanning and sensor-type scanning panels hand focus back to the settings
    /// sensor panel's sensorDefaultSelectable when they close.
    /// </summary>
    public void showBluetoothScanningPanel()
    {
        if (!isShowingBluetoothScanningPannel)
        {
            ToggleBluetoothScanningPanel();
            StartCoroutine(selectSelectable(bluetoothScanningDefaultButton));
            isShowingBluetoothScanningPannel = true;
        }
    }

    public void hideBluetoothScanningPanel()
    {
        if (isShowingBluetoothScanningPannel)
        {
            ToggleBluetoothScanningPanel();
            isShowingBluetoothScanningPannel = false;
            StartCoroutine(selectSelectable(settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
        }
    }

    public void ToggleBluetoothScanningPanel()
    {
        TogglePanel(bluetoothScanningPannel.GetComponent<Animator>());
    }

    /// <summary>
    /// Coroutine form used by Start. The panel opens at once, but focus is requested only after 5 s
    /// of scaled time, and selectSelectable adds 0.8 s of real time, so the policy button is
    /// selected about 5.8 s in. Nothing happens if the panel is already open.
    /// </summary>
    public IEnumerator showStartPolicy()
    {
        if (!isShowingPolicyPanel)
        {
            isShowingPolicyPanel = true;
            TogglePolicyPanel();
            yield return new WaitForSeconds(5f);
            StartCoroutine(selectSelectable(privacyPolicyDefaultButton));
        }
    }

    public void showPolicyPanel()
    {
        if (!isShowingPolicyPanel)
        {
            isShowingPolicyPanel = true;
            TogglePolicyPanel();
            StartCoroutine(selectSelectable(privacyPolicyDefaultButton));
        }
    }

    /// <summary>
    /// Focus goes to the login button when the PRO login panel is open beneath, and otherwise to
    /// the main menu. AcceptPolicy and DeclinePolicy both close through this method.
    /// </summary>
    public void hidePolicyPanel()
    {
        if (isShowingPolicyPanel)
        {
            isShowingPolicyPanel = false;
            TogglePolicyPanel();
            if (isShowingProLogInPanel)
            {
                StartCoroutine(selectSelectable(userLoginDefaultButtonAndroid));
            }
            else
            {
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
            }
        }
    }
    
    public void TogglePolicyPanel()
    {
        TogglePanel(policyPanel.GetComponent<Animator>());
    }

    public void showMultiplayerBuyInvitePanel()
    {
        if (!isShowingMultiplayerBuyInvitePanel)
        {
            ToggleMultiBuyInvitePanel();
            StartCoroutine(selectSelectable(defaultMultiplayerBuyInviteButton));
            isShowingMultiplayerBuyInvitePanel = true;
        }
    }

    /// <summary>
    /// Hiding returns focus to playerSelectionSelectedButton rather than to the main menu.
    /// </summary>
    public void hideMultiplayerBuyInvitePanel()
    {

        if (isShowingMultiplayerBuyInvitePanel)
        {
            ToggleMultiBuyInvitePanel();
            StartCoroutine(selectSelectable(playerSelectionSelectedButton));
            isShowingMultiplayerBuyInvitePanel = false;
        }

    }

    public void ToggleMultiBuyInvitePanel()
    {
        TogglePanel(multiBuyInvitePanel.GetComponent<Animator>());
    }

    public void showSensorTypeScanPanel()
    {
        if (!isShowingSensorTypeScanPanel)
        {
            ToggleSensorTypeScanPanel();
            StartCoroutine(selectSelectable(sensorTypeScanDefaultButton));
            isShowingSensorTypeScanPanel = true;
        }
    }

    public void hideSensorTypeScanPanel()
    {
        if (isShowingSensorTypeScanPanel)
        {
            ToggleSensorTypeScanPanel();
            StartCoroutine(selectSelectable(settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
            isShowingSensorTypeScanPanel = false;
        }
    }

    /// <summary>
    /// Every toggle, open or close, deactivates the two scan buttons. Code that reveals them has to
    /// do so after each toggle.
    /// </summary>
    public void ToggleSensorTypeScanPanel()
    {
        TogglePanel(sensorTypeSelectScanPanel.GetComponent<Animator>());
        garminScanButton.SetActive(false);
        generalBluetoothButton.SetActive(false);
    }

    /// <summary>
    /// Only the colour changes. The Button's interactable state is not touched.
    /// </summary>
    public void setSensorCheckButtonOk()
    {
        sensorCheckNextButton.GetComponent<Button>().image.color = bleu;
    }

    public void setSensorCheckButtonKo()
    {
        sensorCheckNextButton.GetComponent<Button>().image.color = grisBouton;
    }

    /// <summary>
    /// Refreshes the sensor info, then shows "Info updated" for 1 s. A message already on screen
    /// also has its duration set to 1.
    /// </summary>
    public void clickMAJSensorButton()
    {
        majSensorCheckInfo();
        afficheInfo("Info updated", 1f);
    }

    /// <summary>
    /// Status mapping: Preferences.SENSOR_CHECKED gives "Connected", 0 "Not Checked", 1 "Not Found"
    /// and 3 "Scanning"; any other value leaves the old text. The type comes from "strideType",
    /// which defaults to 7, "All Bluetooth devices". Types 0, 5 and 8 show a saved number (0 when
    /// unset), and the others show a saved string or "Unknown". A type with no case, such as the 11
    /// stored by continueWithoutSensor, leaves both texts unchanged.
    /// </summary>
    public void majSensorCheckInfo()
    {
        switch (Preferences.Instance.multiplayerSensorStatus)
        {
            case Preferences.SENSOR_CHECKED:
                sensorCheckStatus.text = "Connected";
                break;
            case 0:
                sensorCheckStatus.text = "Not Checked";
                break;
            case 1:
                sensorCheckStatus.text = "Not Found";
                break;
            case 3:
                sensorCheckStatus.text = "Scanning";
                break;
        }

        switch (PlayerPrefs.GetInt("strideType", 7))
        {
            case 0:
                sensorCheckType.text = "ANT+ Footpod";
                // Concatenating with "" turns the number into text, so an unset id shows "0".
                sensorCheckId.text = "" + PlayerPrefs.GetInt("strideId", 0);
                break;
            case 1:
                sensorCheckId.text = PlayerPrefs.GetString("xiaomiMI1Adress", "Unknown");
                sensorCheckType.text = "ANT+ HR monitor";
                break;
            case 2:
                sensorCheckId.text = PlayerPrefs.GetString("xiaomiMI2Adress", "Unknown");
                sensorCheckType.text = "Xiaomi MI 2 Band";
                break;
            case 3:
                sensorCheckId.text = PlayerPrefs.GetString("garminAdress", "Unknown");
                sensorCheckType.text = "Garmin Watch";
                break;
            case 4:
                sensorCheckId.text = PlayerPrefs.GetString("btleFootpodAdress", "Unknown");
                sensorCheckType.text = "BLE Speed Sensor";
                break;
            case 5:
                sensorCheckId.text = "" + PlayerPrefs.GetInt("ANTPowerId", 0);
                sensorCheckType.text = "ANT+ Power";
                break;
            case 6:
                sensorCheckId.text = PlayerPrefs.GetString("btlePowerAdress", "Unknown");
                sensorCheckType.text = "BLE Power";
                break;
            case 7:
                sensorCheckId.text = PlayerPrefs.GetString("btleGeneralAdress", "Unknown");
                sensorCheckType.text = "All Bluetooth devices";
                break;

            case 8:
                sensorCheckId.text = "" + PlayerPrefs.GetInt("ANTFECId", 0);
                sensorCheckType.text = "ANT+ FEC Trainer";
                break;
        }
    }

    /// <summary>
    /// SpeedIndicatorIsOn mirrors this panel. ToggleSettingsPanel and TogglePlaySoloPanel read it
    /// to switch the indicator off and disconnect SensorManager.
    /// </summary>
    public void ToggleSensorIndicatorPanel()
    {
        SpeedIndicatorIsOn = !SpeedIndicatorIsOn;
        TogglePanel(sensorIndicatorPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Guarded by isShowingSensorPanel, which ToggleSensorCheckPanel flips.
    /// isShowingSensorCheckPanel is kept alongside it for backToMenu.
    /// </summary>
    public void showSensorCheckPanel()
    {
        if (!isShowingSensorPanel)
        {
            ToggleSensorCheckPanel();
            StartCoroutine(selectSelectable(sensorCheckDefaultButton));
            isShowingSensorCheckPanel = true;
        }
    }

    public void hideSensorCheckPanel()
    {
        if (isShowingSensorPanel)
        {
            ToggleSensorCheckPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingSensorCheckPanel = false;
        }
    }

    /// <summary>
    /// Refreshes the sensor texts on both opening and closing, before the Animator bool flips.
    /// </summary>
    public void ToggleSensorCheckPanel()
    {
        isShowingSensorPanel = !isShowingSensorPanel;
        majSensorCheckInfo();
        TogglePanel(sensorCheckPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Before opening, TrainingSelectorMenuControl is told to select the automatic training. The
    /// guard isShowingTrainingsPanel is flipped inside ToggleTrainingSelectorPanel.
    /// </summary>
    public void showTrainingSelectorPanel()
    {
        if (!isShowingTrainingsPanel)
        {
            trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().selectAutomaticTraning();
            ToggleTrainingSelectorPanel();
            isShowingTrainingSelectorPanel = true;
            StartCoroutine(selectSelectable(trainingSelectorDefaultButton));
        }
    }

    /// <summary>
    /// First closes the training sub-panel that matches the current level distance string, then the
    /// selector itself. Matching uses exact strings: "21097" closes the 20000 panel and "42195" the
    /// 40000 panel, while any other string closes no sub-panel. Focus then goes to the lobby in a
    /// multiplayer game, and otherwise to the main menu.
    /// </summary>
    public void hideTrainingSelectorPanel()
    {
        if (isShowingTrainingsPanel)
        {          
            switch (Preferences.Instance.levelDistance)
            {
                case "100":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings100Panel();
                    break;

                case "400":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings400Panel();
                    break;

                case "1000":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings1000Panel();
                    break;

                case "2000":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings2000Panel();
                    break;

                case "5000":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings5000Panel();
                    break;

                case "10000":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings10000Panel();
                    break;

                case "21097":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings20000Panel();
                    break;

                case "42195":
                    trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings40000Panel();
                    break;
            }

            ToggleTrainingSelectorPanel();
            isShowingTrainingSelectorPanel = false;
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                StartCoroutine(selectSelectable(lobbyRoomDefaultButton));
            }
            else
            {
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
            }
        }
    }

    public void ToggleTrainingSelectorPanel()
    {
        isShowingTrainingsPanel = !isShowingTrainingsPanel;
        TogglePanel(trainingSelectorPanel.GetComponent<Animator>());
    }

    public void showLocationPermissionPanel()
    {
        if (!isShowingLocationPermissionPanel)
        {
            ToggleLocationPermissionPanel();
            StartCoroutine(selectSelectable(needLocationPermissionDefaultButton));
            isShowingLocationPermissionPanel = true;
        }
    }

    /// <summary>
    /// Focus goes back to the settings sensor selectable while settings are open, and otherwise to
    /// the main menu. The flag is cleared last.
    /// </summary>
    public void hideLocationPermissionPanel()
    {
        if (isShowingLocationPermissionPanel)
        {
            ToggleLocationPermissionPanel();
            if (isShowingToggleSetiingsPanel)
            {
                StartCoroutine(selectSelectable(settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
            }
            else
            {
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
            }
            isShowingLocationPermissionPanel = false;
        }
    }

    public void ToggleLocationPermissionPanel()
    {
        TogglePanel(locationPermissionPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// A value of 1 for "ArcadeRunningPolicy" is what Start, showShoppingsPanel and
    /// ToggleSelectionPanel check. DeclinePolicy stores 0, so Start shows the policy again on the
    /// next run.
    /// </summary>
    public void AcceptPolicy()
    {
        PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
        hidePolicyPanel();
    }

    public void DeclinePolicy()
    {
        PlayerPrefs.SetInt("ArcadeRunningPolicy", 0);
        hidePolicyPanel();
    }

    public void ToggleShoppingPanel()
    {
        majGoogleMultiplayerTexts();
        TogglePanel(shoppingPanel.GetComponent<Animator>());      
    }

    public void showGarminWatchPanel()
    {
        if (!isShowingGarminWatchPanel)
        {
            ToggleGarminWatchPanel();
            StartCoroutine(selectSelectable(garminWatchDefaultButton));
            isShowingGarminWatchPanel = true;
        }
    }

    public void hideGarminWatchPanel()
    {
        if (isShowingGarminWatchPanel)
        {
            ToggleGarminWatchPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingGarminWatchPanel = false;
        }
    }

    public void ToggleGarminWatchPanel()
    {
        TogglePanel(garminWatchPanel.GetComponent<Animator>());
    }

    public void showStrideTypePanel()
    {
        if (!isShowingStrideTypePanel)
        {
            ToggleStrideTypePanel();
            StartCoroutine(selectSelectable(strideTypePanelDefaultButton));
            isShowingStrideTypePanel = true;
        }
    }

    public void hideStrideTypePanel()
    {
        if (isShowingStrideTypePanel)
        {
            ToggleStrideTypePanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingStrideTypePanel = false;
        }
    }

    public void showToggleGoogleImpossiblePanel()
    {
        if (!isShowingGoogleImpossiblePanel)
        {
            isShowingGoogleImpossiblePanel = true;
            ToggleGoogleImpossiblePanel();
            StartCoroutine(selectSelectable(googleImpossibleDefaultButton));
        }
    }

    /// <summary>
    /// Besides closing the panel, clears NavigationMenuPrincipal.mAuthenticating.
    /// </summary>
    public void hideToggleGoogleImpossiblePanel()
    {
        if (isShowingGoogleImpossiblePanel)
        {
            isShowingGoogleImpossiblePanel = false;
            GetComponent<NavigationMenuPrincipal>().mAuthenticating = false;
            ToggleGoogleImpossiblePanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void ToggleGoogleImpossiblePanel()
    {
        TogglePanel(googleImpossiblePanel.GetComponent<Animator>());
    }

    public void ToggleStrideTypePanel()
    {
        TogglePanel(strideTypePanel.GetComponent<Animator>());
    }

    /// <summary>
    /// For "Track" or "Steeple" levels, character names are hidden and the new character set for
    /// the current mode is shown, the cycling set when ridingMode is true. Any other level type
    /// shows the old set. The toggle also resets wantToPlayMultiplayer to false.
    /// </summary>
    public void showMultiplayerRoomsPanel()
    {
        if (!isShowingRoomsPanel)
        {
            ToggleMultiplayerRoomsPanel();
            if(Preferences.Instance.levelType == "Track" || Preferences.Instance.levelType == "Steeple")
            {
                GetComponent<NavigationMenuPrincipal>().hideCharactersName();
                if (Preferences.Instance.ridingMode)
                    GetComponent<NavigationMenuPrincipal>().showNewCharactersCycling();
                else
                    GetComponent<NavigationMenuPrincipal>().showNewCharacters();
            }
            else
                GetComponent<NavigationMenuPrincipal>().showOldCharacters();
            StartCoroutine(selectSelectable(multiplayerRoomsDefaultButton));
            isShowingMultiplayerRoomsPanel = true;
        }
    }

    public void hideMultiplayerRoomsPanel()
    {
        if (isShowingRoomsPanel)
        {
            ToggleMultiplayerRoomsPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingMultiplayerRoomsPanel = false;
        }
    }

    /// <summary>
    /// The shop opens only after the policy was accepted. Otherwise a 4 s message appears and the
    /// policy panel opens.
    /// </summary>
    public void showShoppingsPanel()
    {
        if (PlayerPrefs.GetInt("ArcadeRunningPolicy", 0) == 1)
        {
            if (!isShowingShoppingsPanel)
            {
                ToggleShoppingPanel();
                isShowingShoppingsPanel = true;
                StartCoroutine(selectSelectable(shoppingSelectedButton));
            }
        }
        else
        {
            afficheInfo("You need to accept our Policy before playing.");
            showPolicyPanel();
        }
    }

    public void hideShoppingsPanel()
    {
        if (isShowingShoppingsPanel)
        {
            ToggleShoppingPanel();
            isShowingShoppingsPanel = false;
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    /// <summary>
    /// Flips isShowingRoomsPanel and clears NavigationMenuPrincipal.wantToPlayMultiplayer on every
    /// open and close.
    /// </summary>
    public void ToggleMultiplayerRoomsPanel()
    {
        isShowingRoomsPanel = !isShowingRoomsPanel;
        TogglePanel(multiplayerRoomsPanel.GetComponent<Animator>());
        GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer = false;
    }

    public void majGoogleMultiplayerTexts()
    {
    }

    public void showMultiplayerBuyPanel()
    {
        if (!isShowingMultiplayerBuyPanel)
        {
            ToggleMultiplayerBuyPanel();
            StartCoroutine(selectSelectable(multiplayerBuyDefaultButton));
            isShowingMultiplayerBuyPanel = true;
        }
    }

    /// <summary>
    /// Focus goes back to the shop only while the shop is open; otherwise it is left as is.
    /// </summary>
    public void hideMultiplayerBuyPanel()
    {
        if (isShowingMultiplayerBuyPanel)
        {
            ToggleMultiplayerBuyPanel();            
            isShowingMultiplayerBuyPanel = false;
            if (isShowingShoppingsPanel)
            {
                StartCoroutine(selectSelectable(shoppingSelectedButton));
            }
        }
    }

    public void ToggleMultiplayerBuyPanel()
    {
        majGoogleMultiplayerTexts();
        TogglePanel(buyMultiplayerPanel.GetComponent<Animator>());
    }

    public void ToggleInvalidMACPanel()
    {
        TogglePanel(invalidMACPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Route from the sensor-type question into settings. The question closes, settings open
    /// restored from saved values, and the sensor sub-panel is shown.
    /// </summary>
    public void goToSettings()
    {
        hideStrideTypePanel();
        showToggleSettingsPanel();
        settingsPanel.GetComponent<SettingsScript>().Restaurer();
        settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
    }

    /// <summary>
    /// Marks setup as done ("ArcadeRunningSettings" = 1) and stores 11 as "strideType" before going
    /// on to the selection screen. majSensorCheckInfo has no label for 11, and
    /// hideToggleSettingsPanel no longer asks about resistance range. continueWithANT does the same
    /// but keeps the existing "strideType".
    /// </summary>
    public void continueWithoutSensor()
    {
        hideStrideTypePanel();
        PlayerPrefs.SetInt("ArcadeRunningSettings", 1);
        PlayerPrefs.SetInt("strideType", 11);
        showSelectionPanel();
    }
    
    public void continueWithANT()
    {
        hideStrideTypePanel();
        PlayerPrefs.SetInt("ArcadeRunningSettings", 1);
        showSelectionPanel();
    }

    /// <summary>
    /// Guarded by isShowingWaitingRoomPanel, which ToggleMultiplayerLobbyRoomPanel flips.
    /// isShowingMultiplayerLobbyRoomPanel is set alongside it.
    /// </summary>
    public void showMultiplayerLobbyRoomPanel()
    {
        if (!isShowingWaitingRoomPanel)
        {
            ToggleMultiplayerLobbyRoomPanel();
            StartCoroutine(selectSelectable(lobbyRoomDefaultButton));
            isShowingMultiplayerLobbyRoomPanel = true;
        }
    }

    public void hideMultiplayerLobbyRoomPanel()
    {
        if (isShowingWaitingRoomPanel)
        {
            ToggleMultiplayerLobbyRoomPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingMultiplayerLobbyRoomPanel = false;
        }
    }

    public void ToggleMultiplayerLobbyRoomPanel()
    {
        isShowingWaitingRoomPanel = !isShowingWaitingRoomPanel;
        TogglePanel(multiplayerLobbyRoomPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Order matters here. hideMultiplayerRoomsPanel runs ToggleMultiplayerRoomsPanel, which clears
    /// wantToPlayMultiplayer, so the flag can only be set to true afterwards. The selection
    /// Animator is flipped directly, skipping ToggleSelectionPanel's policy and setup checks, and
    /// its flag is forced to true. The track is selected and the locks, distances and level text
    /// are refreshed, without the 100 or 1000 distance choice ToggleSelectionPanel makes.
    /// </summary>
    public void createNewMultiplayerRoom()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            Debug.Log("multiplayer retained");
        }
        else
        {
            Debug.Log("multiplayer not retained");
        }

        hideMultiplayerRoomsPanel();

        GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer = true;
        TogglePanel(selectionPanel.GetComponent<Animator>());
        isShowingSelectionPanel = true;
        if (GetComponent<NavigationMenuPrincipal>() != null)
        {
            //debut pour plusieurs niveaux
            GetComponent<NavigationMenuPrincipal>().selectTrack();
            GetComponent<NavigationMenuPrincipal>().majCadenasJoueurs();
            GetComponent<NavigationMenuPrincipal>().majCadenasNiveau();
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }
    }

    public void ToggleConnectingorOffline()
    {
        TogglePanel(connectingOrOfflinePanel.GetComponent<Animator>());
    }

    public void ToggleBestTime()
    {
        TogglePanel(bestTimePanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Closes the panel and stores 2 under "nbGarminWarning".
    /// </summary>
    public void clickYesGarmin()
    {
        hideGarminWatchPanel();
        PlayerPrefs.SetInt("nbGarminWarning", 2);
    }

    /// <summary>
    /// Closes the panel. When estSurAndroidTV() is true, a message asks the user to install the
    /// companion app; otherwise the link opens through Application.OpenURL.
    /// </summary>
    public void GarminClickNo()
    {
        hideGarminWatchPanel();
        if (NavigationMenuPrincipal.estSurAndroidTV())
        {
            afficheInfo("You need to install Garmin connect to use your Garmin watch!");
        }
        else
        {
            Application.OpenURL("https://apps.garmin.com/us-US/apps/5dac2183-eedc-4a42-9814-01f59bca31a2");
        }
    }

    public void FacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio/");
    }

    public void TwitterClick()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    public void YoutubeClick()
    {
        Application.OpenURL("https://www.youtube.com/channel/examplestudio");
    }

    public void WebsiteClick()
    {
    }

    /// <summary>
    /// A guarded pair. skiprateAppClick hides the panel through hideRatePanel as well.
    /// </summary>
    public void showRatePanel()
    {
        if (!isShowingRatePanel)
        {
            ToggleRatePanel();
            isShowingRatePanel = true;
            StartCoroutine(selectSelectable(rateDefaultButton));
        }
    }

    public void hideRatePanel()
    {
        if (isShowingRatePanel)
        {
            ToggleRatePanel();
            isShowingRatePanel = false;
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void ToggleRatePanel()
    {
        TogglePanel(ratePanel.GetComponent<Animator>());
    }

    public void ToggleAboutPanel()
    {
        TogglePanel(aboutPanel.GetComponent<Animator>());
    }

    public void ToggleConnectionPanel()
    {
        TogglePanel(connectionPanel.GetComponent<Animator>());
    }

    public void ToggleInfoPanel()
    {
        TogglePanel(infoPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Solo entry point. Clearing the multiplayer pick makes ToggleSelectionPanel choose the 1000
    /// distance. A running sensor indicator is switched off and disconnected, any Photon connection
    /// is dropped, and then the selection screen is shown.
    /// </summary>
    public void TogglePlaySoloPanel()
    {
        RetainedUserPicksScript.Instance.multiplayerGame = false;

        if (SpeedIndicatorIsOn)
        {
            ToggleSensorIndicatorPanel();
            GameObject.Find("SensorManager").GetComponent<SensorManager>().deconnexion();
        }

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        showSelectionPanel();
    }

    /// <summary>
    /// Guarded by isShowingSelectionPanel, which ToggleSelectionPanel flips only on the path where
    /// the selection panel itself opens.
    /// </summary>
    public void showSelectionPanel()
    {
        if (!isShowingSelectionPanel)
        {
            StartCoroutine(selectSelectable(playerSelectionSelectedButton));
            ToggleSelectionPanel();
        }
    }

    /// <summary>
    /// Flips the Animator directly instead of calling ToggleSelectionPanel, so closing never runs
    /// the policy and setup checks.
    /// </summary>
    public void hideSelectionPanel()
    {
        if (isShowingSelectionPanel)
        {
            TogglePanel(selectionPanel.GetComponent<Animator>());
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingSelectionPanel = false;
        }
    }

    /// <summary>
    /// Three-way gate. Without accepted policy, the policy panel opens. With policy but no finished
    /// setup ("ArcadeRunningSettings" not 1), the sensor-type scan panel opens. Only with both does
    /// the selection panel flip. On that path the track is selected with distance 100 in
    /// multiplayer and 1000 in solo, then locks, distances and texts are refreshed. The flag flips
    /// only on that path.
    /// </summary>
    public void ToggleSelectionPanel()
    {
        if (PlayerPrefs.GetInt("ArcadeRunningPolicy", 0) == 1)
        {
            if (PlayerPrefs.GetInt("ArcadeRunningSettings", 0) == 1)
            {
                isShowingSelectionPanel = !isShowingSelectionPanel;
                TogglePanel(selectionPanel.GetComponent<Animator>());
                if (GetComponent<NavigationMenuPrincipal>() != null)
                {
                    GetComponent<NavigationMenuPrincipal>().selectTrack();
                    if (RetainedUserPicksScript.Instance.multiplayerGame)
                    {
                        GetComponent<NavigationMenuPrincipal>().select100();
                    }
                    else
                    {
                        GetComponent<NavigationMenuPrincipal>().select1000();
                    }
                    GetComponent<NavigationMenuPrincipal>().majCadenasJoueurs();
                    GetComponent<NavigationMenuPrincipal>().majCadenasNiveau();
                    GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
                    GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
                }
            }
            else
            {
                showSensorTypeScanPanel();
            }
        } else
        {
            showPolicyPanel();
        }
    }

    /// <summary>
    /// One-way. Only Start clears isShowingLoadingGamePanel, so later calls do nothing until the
    /// component starts again.
    /// </summary>
    public void showLoadingGamePanel()
    {
        if (!isShowingLoadingGamePanel)
        {
            isShowingLoadingGamePanel = true;

            ToggleLoadingGamePanel();
        }
    }

    public void ToggleLoadingGamePanel()
    {
        TogglePanel(loadingGamePanel.GetComponent<Animator>());
    }

    public void ToggleProfilePanel()
    {
        TogglePanel(profilePanel.GetComponent<Animator>());
    }

    public void ToggleOnlineLevelsPanel()
    {
        TogglePanel(onlineLevelsPanel.GetComponent<Animator>());
    }

    public void ToggleOfflineLevelsPanel()
    {
        TogglePanel(offlineLevelsPanel.GetComponent<Animator>());
    }

    public void ToggleEraseRecordsPanel()
    {
        TogglePanel(eraseRecordsPanel.GetComponent<Animator>());
    }

    public void ToggleScanDevicePanel()
    {
        TogglePanel(scanDevicePanel.GetComponent<Animator>());
    }

    /// <summary>
    /// googleLoadingOn guards this pair. Closing returns focus to the policy button while the
    /// policy panel is open, and otherwise leaves focus as it is.
    /// </summary>
    public void showGoogleLoadingPanel()
    {
        if (!googleLoadingOn)
        {
            ToggleGoogleLoadingPanel();
            googleLoadingOn = true;
        }
    }

    public void hideGoogleLoadingPanel()
    {
        if (googleLoadingOn)
        {
            ToggleGoogleLoadingPanel();
            googleLoadingOn = false;
            if (isShowingPolicyPanel)
            {
                StartCoroutine(selectSelectable(privacyPolicyDefaultButton));
            }
        }
    }

    public void ToggleGoogleLoadingPanel()
    {
        TogglePanel(googleLoadingPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Inverts the Visible bool from its current value, so every call flips the panel, and callers
    /// must keep their flags in step. A panel without an Animator makes this throw.
    /// </summary>
    public void TogglePanel(Animator panelAnimator)
    {
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }

    /// <summary>
    /// Closes each panel whose flag is set and returns true if any was open, false if none. Some
    /// panels are reached through two flags: user and player selector, sensor and sensor check,
    /// rooms and multiplayer rooms, trainings and training selector, waiting room and lobby, and
    /// selection, which is checked twice. The first hide clears the guarding flag, so the second
    /// check does nothing. The trainer level panel counts as open but is not closed here. Main-menu
    /// focus is queued even when nothing closed.
    /// </summary>
    public bool backToMenu()
    {
        bool hadMenuToMemorise = false;
        if (isShowingUserPanel)
        {
            hidePlayerSelectorPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingSensorPanel)
        {
            hideSensorCheckPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingRoomsPanel)
        {
            hideMultiplayerRoomsPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingSelectionPanel)
        {
            hideSelectionPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingPlayerSelectorPanel)
        {
            hidePlayerSelectorPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingBacgroundScanningPanel)
        {
            hideBackgroundScanningPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingToggleSetiingsPanel)
        {
            hideToggleSettingsPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingJasonPanel)
        {
            hideJasonPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingBluetoothScanningPannel)
        {
            hideBluetoothScanningPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingMultiplayerBuyInvitePanel)
        {
            hideMultiplayerBuyInvitePanel();
            hadMenuToMemorise = true;
        }
        if (isShowingSensorTypeScanPanel)
        {
            hideSensorTypeScanPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingSensorCheckPanel)
        {
            hideSensorCheckPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingTrainingSelectorPanel)
        {
            hideTrainingSelectorPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingTrainingsPanel)
        {
            hideTrainingSelectorPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingWaitingRoomPanel)
        {
            hideMultiplayerLobbyRoomPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingLocationPermissionPanel)
        {
            hideLocationPermissionPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingMultiplayerRoomsPanel)
        {
            hideMultiplayerRoomsPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingShoppingsPanel)
        {
            hideShoppingsPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingMultiplayerBuyPanel)
        {
            hideMultiplayerBuyPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingMultiplayerLobbyRoomPanel)
        {
            hideMultiplayerLobbyRoomPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingSelectionPanel)
        {
            hideSelectionPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingRatePanel)
        {
            hideRatePanel();
            hadMenuToMemorise = true;
        }
        if (isShowingPolicyPanel)
        {
            hidePolicyPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingQuitterPanel)
        {
            hideQuitterPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingStrideTypePanel)
        {
            hideStrideTypePanel();
            hadMenuToMemorise = true;
        }
        if (googleLoadingOn)
        {
            hideGoogleLoadingPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingGarminWatchPanel)
        {
            hideGarminWatchPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingTrainerLevelPanel)
        {
            hadMenuToMemorise = true;
        }
        if (isShowingClientLogInPanel)
        {
            hideClientLogInPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingClientCreatePanel)
        {
            hideClientCreatePanel();
            hadMenuToMemorise = true;
        }
        if (isShowingDownloadPanel)
        {
            hideDownloadPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingShareMailPanel)
        {
            hideShareMailPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingProLogInPanel)
        {
            hideProLogInPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingGoogleImpossiblePanel)
        {
            hideToggleGoogleImpossiblePanel();
            hadMenuToMemorise = true;
        }
        if (isShowingAskForResistanceRange)
        {
            hideToggleAskForResistanceRange();
            hadMenuToMemorise = true;
        }
        if (isShowingInvalidMacAddressPanel)
        {
            hideInvalidMacAddressPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingPROBuyPanel)
        {
            hidePROBuyPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingWithoutSensorAskPanel)
        {
            hideWithoutSensorAskPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingPROConfigurationLockPanel)
        {
            hidePROConfigurationLockPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingPROSettingsPassPanel)
        {
            hidePROSettingsPassPanel();
            hadMenuToMemorise = true;
        }
        if (isShowingPROLogoutPassPanel)
        {
            hidePROLogoutPassPanel();
            hadMenuToMemorise = true;
        }
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
        return hadMenuToMemorise;
    }
}
