/*
 * Runs a settings menu with four panels (sensor, HR/flic, upload, users), of which at most one is
 * open at a time. Each show method closes the open panel through hideAllPanels, flips the new
 * panel's Animator bool Visible, turns its tab label white and records it in selectedPanel. It
 * then starts a coroutine that moves UI focus to that panel's default control after a short delay.
 * SettingsMenuMove and SettingsPanelDown reach the panels only through these show methods. Other
 * helpers set status labels, hide the watch box and button, and open external pages.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class SettingsMenuControl : MonoBehaviour
{
    /// <summary>
    /// Each of these panels needs an Animator with a bool parameter named Visible, because the show
    /// and hide methods toggle that parameter.
    /// </summary>
    public GameObject sensorPanel;
    public GameObject hrflicPanel;
    public GameObject uploadPanel;
    public GameObject garminBox;
    public GameObject garminWatchAppButton;
    public GameObject usersPanel;
    /// <summary>
    /// These are the tab labels: the active tab's label is white and the others are set to
    /// grisTexte.
    /// </summary>
    public Text sensorButtonText;
    public Text usersButtonText;
    public Text hrFlicButtonText;
    public Text uploadButtonText;
    public Text antRadioTextStatus;
    public Text antUSBTextStatus;
    public Text antPluginTextStatus;
    public Text flicAppTextStatus;
    public Text garminBoxText;
    public Dropdown sensorTypeDropDown;

    /// <summary>
    /// Holds which panel is open, as one of the four constants below, or 0 when none is. The hide
    /// methods and hideAllPanels act on this value alone, so it must match the Animator states.
    /// </summary>
    public int selectedPanel = 0;
    public const int SENSOR_PANEL = 1;
    public const int HR_FLIC_PANEL = 2;
    public const int UPLOAD_PANEL = 3;
    public const int USERS_PANEL = 4;

    public bool isShowingGarminBox = false;

    public const string ANT_TEXTE_SENSOR = "You need to install additional dependencies to be able to use ANT+ devices.\nOn all Android devices : ANT Radio Service & ANT+ Plugin Service.\nIf your phone / tablet is not ANT+ native compatible : ANT USB Service.\nIn this case, you need to use an additional ANT USB stick with USB OTG cable.";
    public const string GENERAL_BLUETOOTH_TEXTE_SENSOR = "You will be able to select your device on every level start.\nBluetooth compatible sensors in general mode are : Bluetooth Smart foot pods, Xiaomi Mi 1 and Mi 2 smartbands, and Bluetooth Smart powermeters and bike trainers. BT connection can take up to several minutes at start up with some devices, please start workout and wait unitl your sensor has been detected.";
    public const string GARMIN_TEXTE_SENSOR = "Use your Garmin watch to play Arcade Fitness.\nYou need to have Garmin Connect installed on your ANdroid device and Arcade Running Speed Transmitter on your watch. Use your watch's buttons or touch screen (depending on your watch model) to do in game action such as jumping.\nThere is a new Arcade Fitness - watch communication protocol since middle of November 2017, please don't forget to update your watch app.";
    public const string SPEED_CADENCE_BLUETOOTH_SENSOR = "You can use any device implementing the standard Bluetooth Smart 'Running Speed and Cadence' profile. Milestone pod (be sure to get the latest firmware) or TreadTracker sensor are for example compatible with Arcade Fitness. Other apps such as Treadmill Speed Transmitter are compatible too if you don't want to buy a sensor.\nClick on the 'Search' icon and select your device with its MAC address.";
    public const string XIAOMI_MI_SENSOR = "Use your Xiaomi MI smartband 1A, 1S or 2 to run on a treadmill and play Arcade Fitness.<_nYou need to have the MiFit application installed on your Android device to be able to use your band.";
    public const string BT_POWER_SENSOR = "You can use any device implementing the standard Bluetooth Smart 'Cycling Power' profile. Devices from major bike trainer and powermeter manufacturers are compatible.\nClick on the 'Search' icon, select your device with its MAC address and Save. Your device will be paired with Arcade Fitness and you won't have to select your device each time you start your level.";

    /// <summary>
    /// The parameter ID is hashed once, so TogglePanel can read and write the bool without a string
    /// lookup on every call.
    /// </summary>
    private static int visibleVariable = Animator.StringToHash("Visible");
    private static int notifyVariable = Animator.StringToHash("Notify");

    public bool isSelectingAnotherPanel = false;

    /// <summary>
    /// Each control gets focus 0.8 s after its panel opens. SettingsPanelDown also compares the
    /// focused object against these controls.
    /// </summary>
    public Selectable sensorDefaultSelectable;
    public Selectable usersDefaultSelectable;
    public Selectable HRFlicDefaultSelectable;
    public Selectable UploadDefaultSelectable;

    /// <summary>
    /// Mid grey, used for the labels of inactive tabs.
    /// </summary>
    public Color grisTexte = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// These objects are hidden whenever the sensor panel is shown on Android TV.
    /// </summary>
    public GameObject[] aCacherAndroidTV;

    /// <summary>
    /// Opens the sensor panel only when no panel is recorded as open, so coming back to the menu
    /// keeps the last panel.
    /// </summary>
    public void onLoadSettingsMenu()
    {
        if (selectedPanel <= 0)
        {
            showSensorPanel();
        }
    }

    // Use this for initialization
    void Start()
    {
        // The watch app button starts out hidden.
        garminWatchAppButton.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Marks a status label as installed by writing OK in green; setAppNotInstalled writes its
    /// message in red.
    /// </summary>
    public void setAppOk(Text text)
    {
        text.text = "OK";
        text.color = Color.green;
    }

    public void setAppNotInstalled(Text text)
    {
        text.text = "Not installed";
        text.color = Color.red;
    }

    /// <summary>
    /// Each show method starts this coroutine. WaitForSecondsRealtime counts unscaled time, so the
    /// 0.8 s wait still ends when Time.timeScale is 0. After the wait, s becomes the EventSystem's
    /// selected object.
    /// </summary>
    public IEnumerator selectSelectable(Selectable s)
    {
        yield return new WaitForSecondsRealtime(0.8f);
        s.Select();
    }

    /// <summary>
    /// TogglePanel flips the state instead of setting it, so only the panel recorded in
    /// selectedPanel is toggled; toggling any other panel would make a hidden one appear. If
    /// selectedPanel is already 0, nothing is toggled, but the labels still turn grey.
    /// </summary>
    public void hideAllPanels()
    {
        switch (selectedPanel)
        {
            case SENSOR_PANEL:
                hideSensorPanel();
                break;
            case HR_FLIC_PANEL:
                hideHRFlicPanel();
                break;
            case UPLOAD_PANEL:
                hideUploadPanel();
                break;
            case USERS_PANEL:
                hideUsersPanel();
                break;
        }
        sensorButtonText.color = grisTexte;
        hrFlicButtonText.color = grisTexte;
        uploadButtonText.color = grisTexte;
        usersButtonText.color = grisTexte;
        // This reset comes last because the hide methods above check selectedPanel; resetting
        // first would make them do nothing.
        selectedPanel = 0;
    }

    /// <summary>
    /// The guard stops a second call from toggling the open panel shut. Order matters here:
    /// hideAllPanels resets selectedPanel to 0, so it must run before the new value is stored.
    /// </summary>
    public void showUsersPanel()
    {
        if (selectedPanel != USERS_PANEL)
        {
            hideAllPanels();
            TogglePanel(usersPanel.GetComponent<Animator>());
            usersButtonText.color = Color.white;
            selectedPanel = USERS_PANEL;

            StartCoroutine(selectSelectable(usersDefaultSelectable));
        }
    }

    /// <summary>
    /// Normally reached through hideAllPanels. It leaves selectedPanel unchanged, so the caller has
    /// to reset it.
    /// </summary>
    public void hideUsersPanel()
    {
        if (selectedPanel == USERS_PANEL)
        {
            TogglePanel(usersPanel.GetComponent<Animator>());
            usersButtonText.color = grisTexte;
        }
    }

    public void showSensorPanel()
    {
        if (selectedPanel != SENSOR_PANEL)
        {
            hideAllPanels();
            TogglePanel(sensorPanel.GetComponent<Animator>());
            sensorButtonText.color = Color.white;
            selectedPanel = SENSOR_PANEL;

            StartCoroutine(selectSelectable(sensorDefaultSelectable));
        }
        // This check runs even when the sensor panel was already open, so the Android TV objects
        // are hidden on every call.
        if (NavigationMenuPrincipal.estSurAndroidTV())
        {
            for (int i = 0; i < aCacherAndroidTV.Length; i++)
            {
                aCacherAndroidTV[i].SetActive(false);
            }
        }
    }

    public void hideSensorPanel()
    {
        if (selectedPanel == SENSOR_PANEL)
        {
            TogglePanel(sensorPanel.GetComponent<Animator>());
            sensorButtonText.color = grisTexte;
        }
    }

    public void showHRFlicPanel()
    {
        if (selectedPanel != HR_FLIC_PANEL)
        {
            hideAllPanels();
            TogglePanel(hrflicPanel.GetComponent<Animator>());
            hrFlicButtonText.color = Color.white;
            selectedPanel = HR_FLIC_PANEL;

            StartCoroutine(selectSelectable(HRFlicDefaultSelectable));

            updateFlicStatus();
        }
    }

    public void hideHRFlicPanel()
    {
        if (selectedPanel == HR_FLIC_PANEL)
        {
            TogglePanel(hrflicPanel.GetComponent<Animator>());
            hrFlicButtonText.color = grisTexte;
        }
    }

    public void showUploadPanel()
    {
        if (selectedPanel != UPLOAD_PANEL)
        {
            hideAllPanels();
            TogglePanel(uploadPanel.GetComponent<Animator>());
            uploadButtonText.color = Color.white;
            selectedPanel = UPLOAD_PANEL;

            StartCoroutine(selectSelectable(UploadDefaultSelectable));
        }
    }

    public void hideUploadPanel()
    {
        if (selectedPanel == UPLOAD_PANEL)
        {
            TogglePanel(uploadPanel.GetComponent<Animator>());
            uploadButtonText.color = grisTexte;
        }
    }

    /// <summary>
    /// Inverts the Visible bool, and the Animator plays whatever transition its controller defines.
    /// Calling it twice on the same panel puts the panel back in its earlier state.
    /// </summary>
    public void TogglePanel(Animator panelAnimator)
    {
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }

    /// <summary>
    /// This method and the link methods below pass a fixed address to Application.OpenURL, which
    /// hands it to the operating system; nothing checks whether the page actually opened.
    /// </summary>
    public void buyFlicMount()
    {
        Application.OpenURL("https://www.sculpteo.com/fr/s/exampleshop/?affiliate=exampleshop");
    }

    public void buyFlic()
    {
        Application.OpenURL("https://flic.io");
    }

    public void getFlicApp()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=io.flic.app");
    }

    public void getANTRadio()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dsi.ant.service.socket");
    }

    public void getANTPlugin()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dsi.ant.plugins.antplus");
    }

    public void getANTUSB()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dsi.ant.usbservice");
    }

    public void updateANTstatus()
    {
    }

    public void updateFlicStatus()
    {
    }

    /// <summary>
    /// Hides both the box and the watch app button.
    /// </summary>
    public void majTextSensor()
    {
        hideGarminBox();
        hideGarminWatchAppButton();
    }

    public void hideGarminBox()
    {
        // garminBox is already a GameObject, so .gameObject refers to that same object.
        garminBox.gameObject.SetActive(false);
    }

    public void showGarminBox()
    {
    }

    public void showGarminWatchAppButton()
    {
    }

    public void hideGarminWatchAppButton()
    {
        garminWatchAppButton.SetActive(false);
    }

    public void GetGarminWatchApp()
    {
        Application.OpenURL("https://apps.garmin.com/us-US/apps/YOUR_GARMIN_APP_ID");
    }

}
