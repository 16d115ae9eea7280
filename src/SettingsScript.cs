/*
 * Binds a settings panel's widgets to values kept in PlayerPrefs. Restaurer reads every stored key
 * into fields and then into toggles, inputs and texts; SauvegarderSansPanel goes the other way,
 * validating the sensor field before anything is written. A single input, strideIDTxt, holds the
 * sensor ID or MAC address for whichever stride type the dropdown shows, so the dropdown index
 * decides which field and key that text belongs to. FTP is always stored as power, but when the
 * running toggle is on it is shown as a speed through the Preferences conversions. Up to four
 * player names live in numbered keys, with the selected slot also persisted.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScript : MonoBehaviour
{
    public int strideId;
    public int HRId;
    /// <summary>
    /// Last saved dropdown index, restored with 7 as default; majType snaps the dropdown back to it
    /// when types 2, 3 or 7 are picked.
    /// </summary>
    public int strideType;
    public int ANTPowerId;
    public int ANTFECId;
    private string buttonId;
    private string mailAdress;
    public bool mailAuto;
    public bool stravaAuto;
    public bool flicButtonActive;
    public bool HRActive;
    public bool HRBLEActive;
    private string nomBouton;
    private string xiaomiMI1Adress;
    private string xiaomiMI2Adress;
    private string garminAdress;
    private string btleFootpodAdress;
    private string btlePowerAdress;
    private string btleGeneralAdress;
    private string btleFTMSBike;
    private string btleFTMSTreadmill;
    /// <summary>
    /// Accepted in place of a MAC address for type 7 and used as that address's default, so a fresh
    /// install restores and re-saves it as valid.
    /// </summary>
    public static string type7Comment = "Select later while playing";
    private string invitationIcone = "Click right icon to scan";
    public InputField strideIDTxt;
    public InputField HRIdTxt;
    public InputField HRBLEIdTxt;
    public InputField buttonIdTxt;
    public InputField mailAdressTxt;
    public InputField ftpTxt;
    public InputField createPInputField;
    public InputField minHRText;
    public InputField maxHRText;
    public Toggle mailAutoOn;
    public Toggle mailAutoOff;
    public Toggle stravaAutoOn;
    public Toggle stravaAutoOff;

    public Toggle HROn;
    public Toggle HROff;
    public Toggle HRBLEOn;
    public Toggle HRBLEOff;

    public Toggle flicOn;
    public Toggle flicOff;
    public Toggle running;
    public Toggle cycling;
    /// <summary>
    /// Stored FTP as power, loaded in Restaurer and converted for display when running mode is on.
    /// </summary>
    private float FTPPower;

    public Toggle trainingModeOn;
    public Toggle trainingModeOff;
    public Toggle askForPlayerSelectionOn;
    public Toggle askForPlayerSelectionOff;
    public bool trainingModeIsOn;
    public bool askNameIsOn;

    public Dropdown strideTypeDropDown;
    public Button withoutSensor;
    public Text buttonName;
    public Text labelFTP;

    public Text selectedPlayerText;
    public Text numberOfPlayerText;
    public Text mainFitnessIndicator;

    public Text ANTRadioSensorOk;
    public Text ANTPluginSensorOk;
    public Text ANTUSBSensorOk;

    /// <summary>
    /// One-based slot of the current player as assigned by createPlayer; Restaurer defaults it to 0
    /// when nothing is stored.
    /// </summary>
    public int selectedPlayer;
    public int AILevel;
    public Image[] AILevelSelectors;
    public PlayerSelector[] TableauPlayerSelector;
    public GameObject flicObject;
    public MenuControl menuC;

    public GameObject HRBLELigne;
    public GameObject HRBLEButton;

    /// <summary>
    /// Resetting the account first means Restaurer then reads whatever PlayerPrefs holds after that
    /// reset.
    /// </summary>
    void Start()
    {
        if (Preferences.Instance.userLoggedIn == false)
        {
            GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().resetUserAccount();
        }
        Restaurer();
        if (flicObject != null)
            flicObject.SetActive(false);

    }

    /// <summary>
    /// Refreshes every selector, shows the name for selectedPlayer and persists the slot so it
    /// survives a restart.
    /// </summary>
    public void majPlayersSelector()
    {
        for (int i = 0; i < TableauPlayerSelector.Length; i++)
        {
            TableauPlayerSelector[i].majSelector();
        }

        selectedPlayerText.text = Preferences.selectedPlayerToNom(selectedPlayer);
        PlayerPrefs.SetInt("selectedPlayer", selectedPlayer);

    }

    /// <summary>
    /// The fitness text falls back to 3, the same value createPlayer writes for a new player.
    /// </summary>
    public void majAILevelSelectors()
    {
        for (int i = 0; i < AILevelSelectors.Length; i++)
        {
            AILevelSelectors[i].GetComponent<AILevelSelector>().majCouleur();
        }
        mainFitnessIndicator.text = PlayerPrefs.GetInt("FitnessLevel", 3).ToString();
    }

    /// <summary>
    /// Step size follows ridingMode: 10 when riding (watts), 0.1 otherwise (km/h), so "180" becomes
    /// "190" or "12" becomes "12.1"; the text must parse as a float.
    /// </summary>
    public void increaseFTP()
    {

        if (Preferences.Instance.ridingMode == true) ftpTxt.text = (float.Parse(ftpTxt.text) + 10).ToString();
        else ftpTxt.text = (float.Parse(ftpTxt.text) + 0.1f).ToString();

    }

    public void decreaseFTP()
    {

        if (Preferences.Instance.ridingMode == true) ftpTxt.text = (float.Parse(ftpTxt.text) - 10).ToString();
        else ftpTxt.text = (float.Parse(ftpTxt.text) - 0.1f).ToString();

    }

    /// <summary>
    /// Floors the minimum at 0: a value of 0 stays 0.
    /// </summary>
    public void dicreaseMinHR()
    {
        int tempMinHR = int.Parse(minHRText.text);
        if (tempMinHR > 0)
        {
            tempMinHR -= 1;
            minHRText.text = tempMinHR.ToString();
        }
    }

    /// <summary>
    /// Keeps min at least two below max before stepping, so min 178 with max 180 goes to 179, but
    /// 179 with 180 stays put, preserving a one-beat gap.
    /// </summary>
    public void increaseMinHR()
    {
        int tempMinHR = int.Parse(minHRText.text);
        int tempMaxHR = int.Parse(maxHRText.text);
        if (tempMinHR < (tempMaxHR - 1))
        {
            tempMinHR += 1;
            minHRText.text = tempMinHR.ToString();
        }
    }

    /// <summary>
    /// Caps the maximum at 230.
    /// </summary>
    public void increaseMaxHR()
    {
        int tempMaxHR = int.Parse(maxHRText.text);
        if (tempMaxHR < 230)
        {
            tempMaxHR += 1;
            maxHRText.text = tempMaxHR.ToString();
        }
    }

    /// <summary>
    /// Mirrors increaseMinHR: max 61 with min 60 does not move, so max always stays above min.
    /// </summary>
    public void dicreaseMaxHR()
    {
        int tempMaxHR = int.Parse(maxHRText.text);
        int tempMinHR = int.Parse(minHRText.text);
        if (tempMaxHR > (tempMinHR + 1))
        {
            tempMaxHR -= 1;
            maxHRText.text = tempMaxHR.ToString();
        }

    }

    /// <summary>
    /// Adds a player into the next free numbered slot and makes it the selected one, reporting
    /// duplicate or too-long names through MenuControl.
    /// </summary>
    public void createPlayer()
    {

        // textes writted

        int tempNumberOfPlayers = PlayerPrefs.GetInt("numberOfPlayers", 0);

        // With four players already stored the method returns without any message.
        if (tempNumberOfPlayers < 4)
        {

            // Names of exactly 20 characters pass this check.
            if (createPInputField.text.Length <= 20)
            {
                // another user with same name doesn't exist 

                if (PlayerPrefs.GetString("Player1Name", "Create Player") != createPInputField.text &&
                PlayerPrefs.GetString("Player2Name", "Create Player") != createPInputField.text &&
                PlayerPrefs.GetString("Player3Name", "Create Player") != createPInputField.text &&
                PlayerPrefs.GetString("Player4Name", "Create Player") != createPInputField.text
                )
                {

                    // The new slot is count plus one: with two players stored the name goes to
                    // Player3Name and selectedPlayer becomes 3.
                    tempNumberOfPlayers++;
                    // FitnessLevel and AILevel are single keys rather than per slot, so creating a
                    // player overwrites their current values with 3.
                    PlayerPrefs.SetInt("FitnessLevel", 3);
                    PlayerPrefs.SetInt("AILevel", 3);

                    PlayerPrefs.SetInt("numberOfPlayers", tempNumberOfPlayers);
                    PlayerPrefs.SetInt("selectedPlayer", tempNumberOfPlayers);

                    switch (tempNumberOfPlayers)
                    {
                        case 1:
                            PlayerPrefs.SetString("Player1Name", createPInputField.text);
                            break;
                        case 2:
                            PlayerPrefs.SetString("Player2Name", createPInputField.text);
                            break;
                        case 3:
                            PlayerPrefs.SetString("Player3Name", createPInputField.text);
                            break;
                        case 4:
                            PlayerPrefs.SetString("Player4Name", createPInputField.text);
                            break;
                    }

                    selectedPlayer = tempNumberOfPlayers;
                    numberOfPlayerText.text = tempNumberOfPlayers.ToString();
                    mainFitnessIndicator.text = "3";

                    GameObject.Find("Interface").GetComponent<MenuControl>().hidePlayerCreatePanel();
                    // Runs after the panel is hidden and also writes selectedPlayer again along
                    // with refreshing the selectors.
                    majPlayersSelector();
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Player already exists.");
                }

            }
            else
            {
                GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Your name needs to be less than 20 characters.");

            }
        }

    }

    /// <summary>
    /// On a dropdown change, fills strideIDTxt with the value already stored for the newly chosen
    /// type so the user edits the right ID.
    /// </summary>
    public void majType()
    {

        switch (strideTypeDropDown.value)
        {

            // Integer IDs are turned into text; address types show the string as stored.
            case 0:
                strideIDTxt.text = strideId.ToString();
                break;

            case 5:
                strideIDTxt.text = ANTPowerId.ToString();
                break;

            case 8:
                strideIDTxt.text = ANTFECId.ToString();
                break;

            case 4:
                strideIDTxt.text = btleFootpodAdress;
                break;


            case 6:
                strideIDTxt.text = btlePowerAdress.ToString();
                break;

            case 9:
                strideIDTxt.text = btleFTMSBike.ToString();
                break;

            case 10:
                strideIDTxt.text = btleFTMSTreadmill.ToString();
                break;


            // Type 1 has no ID of its own here, only a hint pointing to the HR tab.
            case 1:
                strideIDTxt.text = "Select HR sensor in HR tab";
                break;

            // Types 2, 3 and 7 cannot be picked from here: the dropdown is set back to the last
            // saved type and its caption redrawn.
            case 2:
                strideTypeDropDown.value = strideType;
                strideTypeDropDown.RefreshShownValue();
                break;

            case 3:
                strideTypeDropDown.value = strideType;
                strideTypeDropDown.RefreshShownValue();
                break;

            case 7:
                strideTypeDropDown.value = strideType;
                strideTypeDropDown.RefreshShownValue();
                break;



        }
    }

    public void majInfoShop()
    {

    }

    /// <summary>
    /// Matches six pairs of hex digits joined by colons, e.g. "AA:bb:01:23:45:67"; the pattern is
    /// not anchored at the start, so it also matches when such a sequence appears inside longer
    /// text, and a hyphen-separated address does not match.
    /// </summary>
    public static bool IsMAC(string MAC)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(MAC, @"(([a-f]|[0-9]|[A-F]){2}\:){5}([a-f]|[0-9]|[A-F]){2}\b");
    }

    /// <summary>
    /// Copies widget states into fields first, then validates and stores the sensor value for the
    /// current dropdown type, then writes every shared setting.
    /// </summary>
    public void SauvegarderSansPanel()
    {
        buttonId = buttonIdTxt.text;
        mailAdress = mailAdressTxt.text;
        mailAuto = mailAutoOn.isOn;
        stravaAuto = stravaAutoOn.isOn;
        flicButtonActive = flicOn.isOn;
        HRActive = HROn.isOn;
        HRBLEActive = HRBLEOn.isOn;
        nomBouton = buttonName.text;

        // Each failing case shows a message and returns, so none of the shared settings below get
        // written, although the fields copied above already hold the new values in memory.
        switch (strideTypeDropDown.value)
        {
            case 0:

                try
                {
                    // int.Parse throws on non-numeric text, which the catch turns into a warning;
                    // 0 is accepted as an unknown ID.
                    strideId = int.Parse(strideIDTxt.text);
                    PlayerPrefs.SetInt("strideId", strideId);
                }
                catch
                {
                    menuC.afficheInfo("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...");
                    return;
                }
                break;

            // Choosing the HR strap as speed source stores no ID, but it requires the HR toggle to
            // be on.
            case 1:

                //HR selected
                if(HRActive == false)
                {
                    menuC.afficheInfo("WARNING : Settings not saved, you selected  the HR monitor as a speed sensor but it isn't set active. Please active HR sensor before...");
                    return;
                }
                

                break;

            case 2:

                xiaomiMI2Adress = strideIDTxt.text;
                if (IsMAC(xiaomiMI2Adress))
                    PlayerPrefs.SetString("xiaomiMI2Adress", xiaomiMI2Adress);
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                    break;

            case 3:

                // Unlike the other address types, this text is stored without a MAC check; the
                // catch only fires if SetString itself throws.
                garminAdress = strideIDTxt.text;
                try
                {
                    PlayerPrefs.SetString("garminAdress", garminAdress);
                }
                catch
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;

            case 4:
                btleFootpodAdress = strideIDTxt.text;

                if (IsMAC(btleFootpodAdress))
                    PlayerPrefs.SetString("btleFootpodAdress", btleFootpodAdress);
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;

            case 5:

                try
                {
                    ANTPowerId = int.Parse(strideIDTxt.text);
                    PlayerPrefs.SetInt("ANTPowerId", ANTPowerId);
                }
                catch
                {
                    menuC.afficheInfo("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...");
                    return;
                }
                break;

            case 6:
                btlePowerAdress = strideIDTxt.text;
                if (IsMAC(btlePowerAdress))
                    PlayerPrefs.SetString("btlePowerAdress", btlePowerAdress);
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;

            case 7:
                btleGeneralAdress = strideIDTxt.text;
                // Either a real MAC or the exact placeholder text is accepted.
                if (IsMAC(btleGeneralAdress) || (btleGeneralAdress.Equals(type7Comment)))
                    PlayerPrefs.SetString("btleGeneralAdress", btleGeneralAdress);
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;

            case 8:
                try
                {
                    ANTFECId = int.Parse(strideIDTxt.text);
                    PlayerPrefs.SetInt("ANTFECId", ANTFECId);
                }
                catch
                {
                    menuC.afficheInfo("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...");
                    return;
                }
                break;

            case 9:

                btleFTMSBike = strideIDTxt.text;

                if (IsMAC(btleFTMSBike))
                {
                    // The key carries an "Adress" suffix that the field name lacks; Restaurer
                    // reads the same key.
                    PlayerPrefs.SetString("btleFTMSBikeAdress", btleFTMSBike);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;

            case 10:

                btleFTMSTreadmill = strideIDTxt.text;

                if (IsMAC(btleFTMSTreadmill))
                {
                    PlayerPrefs.SetString("btleFTMSTreadmillAdress", btleFTMSTreadmill);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;


        }


        // An invalid HR ID only warns: HRId keeps its previous value and saving continues.
        try
        {
            HRId = int.Parse(HRIdTxt.text);
            PlayerPrefs.SetInt("HRId", HRId);
        }
        catch
        {
            menuC.afficheInfo("WARNING : Invalid HR ID. ANT+ heart rate strap ID must be a number. 0 if unknown...");

        }

        PlayerPrefs.SetString("HRBLEDevice", HRBLEIdTxt.text);


        // Set on every save that gets past the sensor checks.
        PlayerPrefs.SetInt("ArcadeRunningSettings", 1);


        PlayerPrefs.SetString("flicButtonId", buttonId);


        PlayerPrefs.SetString("mailAdress", mailAdress);


        PlayerPrefs.SetInt("mailAuto", mailAuto ? 1 : 0);

        PlayerPrefs.SetInt("stravaAuto", stravaAuto ? 1 : 0);

        PlayerPrefs.SetString("nomBouton", nomBouton);


        PlayerPrefs.SetInt("flicButtonActive", flicButtonActive ? 1 : 0);

        PlayerPrefs.SetInt("HRActive", HRActive ? 1 : 0);

        PlayerPrefs.SetInt("HRBLEActive", HRBLEActive ? 1 : 0);

        // These parses sit outside any try, so the HR texts must hold integers; the step buttons
        // keep them that way.
        PlayerPrefs.SetInt("ArcadeHRMin", int.Parse(minHRText.text));

        PlayerPrefs.SetInt("ArcadeHRMax", int.Parse(maxHRText.text));


        PlayerPrefs.SetInt("strideType", strideTypeDropDown.value);

        print(strideTypeDropDown.value);
        //playing mode

        PlayerPrefs.SetInt("playingMode", cycling.isOn ? 1 : 0);
        // Updating ridingMode here is what switches the FTP step size and label for later calls.
        Preferences.Instance.ridingMode = cycling.isOn;

        PlayerPrefs.SetInt("selectedPlayer", selectedPlayer);

        PlayerPrefs.SetInt("askForPlayerSelection", askForPlayerSelectionOn.isOn ? 1 : 0);
        PlayerPrefs.SetInt("AILevel", AILevel);

        // FTP is stored as power in both modes: cycling text is taken as watts, running text as
        // km/h divided by 3.6 before speedToPower, e.g. 12 km/h becomes about 3.33 passed to the
        // conversion.
        try
        {
            float value = float.Parse(ftpTxt.text);


            if (cycling.isOn == true)
            {

                PlayerPrefs.SetFloat("FTPValue", value);
            }
            else
            {

                PlayerPrefs.SetFloat("FTPValue", Preferences.speedToPower(value / 3.6f));
            }
        }
        catch
        {
            menuC.afficheInfo("WARNING : Invalid FTP value. It must be a number...");
        }


        PlayerPrefs.SetInt("isTrainingModeOn", trainingModeOn.isOn ? 1 : 0);

        GameObject.Find("Interface").GetComponent<MenuControl>().majPlayingModeIcone();
        // Dropdown types 8 and 9 (ANTFECId and btleFTMSBike) get the trainer level panel, the same
        // two types VariateurResistance checks.
        if(strideTypeDropDown.value == 8 || strideTypeDropDown.value == 9)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().showTrainerLevelPanel();
        }


        // The remote save runs only after all local keys are written, so it sees the new values.
        if(Preferences.Instance.userLoggedIn == true)
        {
            GameObject.Find("Interface").GetComponent<PlayerManager>().savePlayerSettings();
        }

        Debug.Log("Arcade Fitness Settings saved");
    }

    /// <summary>
    /// The panel is hidden even when SauvegarderSansPanel returned early on invalid input; the
    /// warning is shown but the panel still closes.
    /// </summary>
    public void Sauvegarder()
    {
        MenuControl menuControl = GameObject.Find("Interface").GetComponent<MenuControl>();
        StartCoroutine(menuControl.selectSelectable(menuControl.mainMenuSelectedButton));
        SauvegarderSansPanel();
        menuControl.hideToggleSettingsPanel();
    }

    /// <summary>
    /// Reloads the stored FTP, with 180 as default, showing watts when riding or the powerToSpeed
    /// result under the km/h label otherwise.
    /// </summary>
    public void majLabelFTP()
    {
        if (Preferences.Instance.ridingMode == true)
        {
            labelFTP.text = "FTP (power for 1h)";
            try
            {
                ftpTxt.text = PlayerPrefs.GetFloat("FTPValue", 180).ToString();
            }
            catch
            {
                print("Invalid FTP value");

            }
        }
        else
        {
            labelFTP.text = "1h running speed (km/h)";
            try
            {
                ftpTxt.text = Preferences.powerToSpeed(PlayerPrefs.GetFloat("FTPValue", 180)).ToString();
            }
            catch
            {
                print("Invalid FTP value");

            }
        }

    }

    /// <summary>
    /// Converts the text on screen without touching storage, using the same km/h to m/s division as
    /// saving.
    /// </summary>
    public void passerDeRunningACycling()
    {
        labelFTP.text = "FTP (power for 1h)";
        try
        {
            ftpTxt.text = Preferences.speedToPower(float.Parse(ftpTxt.text) / 3.6f).ToString();
        }
        catch
        {
            Debug.Log("Invalid FTP value");

        }

    }

    /// <summary>
    /// Passes the displayed power to powerToSpeed and shows the result as is under the km/h label;
    /// switching back and forth converts the text each time.
    /// </summary>
    public void passerDeCyclingARunning()
    {
        labelFTP.text = "1h running speed (km/h)";
        try
        {
            ftpTxt.text = Preferences.powerToSpeed(float.Parse(ftpTxt.text)).ToString();
        }
        catch
        {
            Debug.Log("Invalid FTP value");

        }

    }



    /// <summary>
    /// Marks a status text as found, in green.
    /// </summary>
    private void setOk(Text statusText)
    {
        statusText.text = "OK";
        statusText.color = Color.green;
    }
    /// <summary>
    /// Marks a status text as missing, in red.
    /// </summary>
    private void setNotInstalled(Text statusText)
    {
        statusText.text = "Not installed";
        statusText.color = Color.red;
    }

    public void updateANTStatus()
    {
     
    }

    /// <summary>
    /// ANT selection with its toggle on switches BLE off and then sets HROn and HRActive again; BLE
    /// selection with its toggle on switches ANT off.
    /// </summary>
    public void UpdateHRToggle(bool isANT)
    {
        if (isANT && HROn.isOn)
        {
            HRBLEOff.isOn = true;
            HROn.isOn = true;
            HRActive = true;
        }
        else if (!isANT && HRBLEOn.isOn)
        {
            HROff.isOn = true;
        }
    }


    /// <summary>
    /// Loads every stored setting into fields, then pushes them onto the widgets; the dropdown must
    /// be set before the final switch, which decides which stored ID fills strideIDTxt.
    /// </summary>
    public void Restaurer()
    {

        ANTFECId = PlayerPrefs.GetInt("ANTFECId", 0);

        try
        {
            // PlayerPrefs returns 0 or an empty string for missing keys, so first runs start with
            // zero IDs and blank addresses.
            strideId = PlayerPrefs.GetInt("strideId");
        }
        catch
        {
            strideId = 0;
        }

        try
        {
            xiaomiMI1Adress = PlayerPrefs.GetString("xiaomiMI1Adress");
        }
        catch
        {
            xiaomiMI2Adress = "";
        }

        try
        {
            ANTPowerId = PlayerPrefs.GetInt("ANTPowerId");
        }
        catch
        {
            ANTPowerId = 0;
        }

        try
        {
            btlePowerAdress = PlayerPrefs.GetString("btlePowerAdress");
        }
        catch
        {
            btlePowerAdress = "";
        }

        try
        {
            xiaomiMI2Adress = PlayerPrefs.GetString("xiaomiMI2Adress");
        }
        catch
        {
            xiaomiMI1Adress = "";
        }

        try
        {
            garminAdress = PlayerPrefs.GetString("garminAdress");
        }
        catch
        {
            garminAdress = "";
        }

        try
        {
            btleFootpodAdress = PlayerPrefs.GetString("btleFootpodAdress");
        }
        catch
        {
            btleFootpodAdress = "";
        }

        btleFTMSBike = PlayerPrefs.GetString("btleFTMSBikeAdress", "");
        btleFTMSTreadmill = PlayerPrefs.GetString("btleFTMSTreadmillAdress", "");

        try
        {
            // With no stored type, type 7 is used, matching the placeholder default for its
            // address.
            strideType = PlayerPrefs.GetInt("strideType", 7);
        }
        catch
        {
            strideType = 7;
        }

        btleGeneralAdress = PlayerPrefs.GetString("btleGeneralAdress", type7Comment);

        try
        {
            HRId = PlayerPrefs.GetInt("HRId");
        }
        catch
        {
            HRId = 0;
        }

        // With no stored value the field is given a null default.
        HRBLEIdTxt.text = PlayerPrefs.GetString("HRBLEDevice", null);

        try
        {
            buttonId = PlayerPrefs.GetString("flicButtonId");
        }
        catch
        {
            buttonId = "";
        }

        try
        {
            mailAdress = PlayerPrefs.GetString("mailAdress");
        }
        catch
        {
            mailAdress = "";
        }

        try
        {
            mailAuto = (PlayerPrefs.GetInt("mailAuto") == 1);
        }
        catch
        {
            mailAuto = false;
        }

        try
        {
            stravaAuto = (PlayerPrefs.GetInt("stravaAuto") == 1);
        }
        catch
        {
            stravaAuto = false;
        }

        try
        {
            flicButtonActive = (PlayerPrefs.GetInt("flicButtonActive") == 1);
        }
        catch
        {
            flicButtonActive = false;
        }

        try
        {
            HRActive = (PlayerPrefs.GetInt("HRActive") == 1);

        }
        catch
        {
            HRActive = false;
        }

        HRBLEActive = (PlayerPrefs.GetInt("HRBLEActive", 0) == 1);


        try
        {
            nomBouton = PlayerPrefs.GetString("nomBouton");
        }
        catch
        {
            nomBouton = "";
        }



        HRIdTxt.text = HRId.ToString();
        buttonIdTxt.text = buttonId;
        mailAdressTxt.text = mailAdress;
        mailAutoOn.isOn = mailAuto;
        mailAutoOff.isOn = !mailAuto;
        stravaAutoOn.isOn = stravaAuto;
        stravaAutoOff.isOn = !stravaAuto;

        HROn.isOn = HRActive;
        HROff.isOn = !HRActive;

        HRBLEOn.isOn = HRBLEActive;
        HRBLEOff.isOn = !HRBLEActive;


        flicOn.isOn = flicButtonActive;
        flicOff.isOn = !flicButtonActive;

        buttonName.text = nomBouton;


        minHRText.text = PlayerPrefs.GetInt("ArcadeHRMin", 60).ToString();
        maxHRText.text = PlayerPrefs.GetInt("ArcadeHRMax", 180).ToString();

        // Both toggles come from one key: 0 or a missing key means running, 1 means cycling.
        running.isOn = PlayerPrefs.GetInt("playingMode", 0) == 0;
        print("Playing mode " + PlayerPrefs.GetInt("playingMode", 0));
        cycling.isOn = PlayerPrefs.GetInt("playingMode", 0) == 1;

        strideTypeDropDown.value = strideType;
        // RefreshShownValue redraws the caption for the index set in code.
        strideTypeDropDown.RefreshShownValue();

        //Training mode
        trainingModeIsOn = PlayerPrefs.GetInt("isTrainingModeOn", 1) == 1;
        // Default here is Preferences.FTPDefaultValue, whereas majLabelFTP falls back to 180.
        FTPPower = PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);

        trainingModeOn.isOn = trainingModeIsOn;
        trainingModeOff.isOn = !trainingModeIsOn;

        // The same conversion as majLabelFTP: raw power when cycling, powerToSpeed for running.
        if (cycling.isOn == true)
            ftpTxt.text = FTPPower.ToString();
        else
        {
            ftpTxt.text = Preferences.powerToSpeed(FTPPower).ToString();
        }

        //Player selector

        selectedPlayer = PlayerPrefs.GetInt("selectedPlayer", 0);

        selectedPlayerText.text = Preferences.selectedPlayerToNom(selectedPlayer);

        numberOfPlayerText.text = PlayerPrefs.GetInt("numberOfPlayers", 0).ToString();

        AILevel = PlayerPrefs.GetInt("AILevel", 3);

        majAILevelSelectors();

        askNameIsOn = PlayerPrefs.GetInt("askForPlayerSelection", 0) == 1;

        askForPlayerSelectionOn.isOn = askNameIsOn;
        askForPlayerSelectionOff.isOn = !askNameIsOn;
        mainFitnessIndicator.text = PlayerPrefs.GetInt("FitnessLevel", 3).ToString();

        // Shows the stored value for the restored type; unlike majType, type 1 here shows
        // xiaomiMI1Adress.
        switch (strideTypeDropDown.value)
        {


            case 0:
                strideIDTxt.text = strideId.ToString();
                break;

            case 1:
                strideIDTxt.text = xiaomiMI1Adress;
                break;

            case 2:
                strideIDTxt.text = xiaomiMI2Adress;
                break;

            case 3:
                strideIDTxt.text = garminAdress;
                break;

            case 4:
                strideIDTxt.text = btleFootpodAdress;
                break;

            case 5:
                strideIDTxt.text = ANTPowerId.ToString();
                break;

            case 6:
                strideIDTxt.text = btlePowerAdress;
                break;

            case 7:
                strideIDTxt.text = btleGeneralAdress;
                break;

            case 8:
                strideIDTxt.text = ANTFECId.ToString();
                break;

            case 9:
                strideIDTxt.text = btleFTMSBike;
                break;

            case 10:
                strideIDTxt.text = btleFTMSTreadmill;
                break;
        }

        // Status refreshes run last so they see the fully restored settings.
        updateANTStatus();
        GetComponent<SettingsMenuControl>().updateFlicStatus();
        GetComponent<SettingsMenuControl>().majTextSensor();

    }
}
