/*
 * Connects the game to an Android sensor receiver written in Java and starts sensor scans, picking
 * the Java classes and scan calls from the integer strideType. Start may load strideType from
 * PlayerPrefs, and setType can take it from the dropdown instead. initialisation must run before
 * scannerStride, scannerBand or scanner, because it creates the Java receiver those methods call,
 * and they do nothing while it is null. searchClic and scannerHR use a sibling BackgroundScanning
 * component and the MenuControl on the "Interface" object to pick an output slot, show a scanning
 * panel and open a background scanning channel.
 */
using UnityEngine;

public class ANT_Search : MonoBehaviour
{
    /// <summary>
    /// Java class handle for the receiver chosen in initialisation. It stays null until then, and
    /// scannerStride and scannerBand check it before any static call.
    /// </summary>
    private AndroidJavaClass jcReceveur;
    /// <summary>
    /// Receiver object read from the Java class's static instance field after createInstance;
    /// initialisation hands it the activity context.
    /// </summary>
    private AndroidJavaObject receveur;
    private AndroidJavaClass jcActivite;
    /// <summary>
    /// Current Android activity, fetched in initialisation and passed to the receiver through
    /// setContext.
    /// </summary>
    private AndroidJavaObject playerActivityContext;

    private int id;
    /// <summary>
    /// Sent as a string to createInstance for strideType 0, 1, 5 and 8. Start resets it to 0 unless
    /// the sensor status is already checked.
    /// </summary>
    public int numIdHR;
    /// <summary>
    /// Passed beside numIdHR in the same way, and reset by Start under the same condition.
    /// </summary>
    public int numIdStride;
    public string macAdress;
    public UnityEngine.UI.InputField ifStride;
    public UnityEngine.UI.InputField ifHR;
    /// <summary>
    /// Copied once from a static int of the Java receiver class during initialisation. Which static
    /// field is read depends on strideType, and nothing in this class refreshes it afterwards.
    /// </summary>
    private int strideTrouve;
    /// <summary>
    /// Set only for strideType 0, 1, 5 and 8; for other types it keeps its previous value.
    /// </summary>
    private int HRTrouve;
    public long garminId;

    //0 Stride manual 1 Band 2 MI2 3 Garmin
    public int strideType;
    /// <summary>
    /// setType copies its selected index straight into strideType, so the option order must follow
    /// the strideType numbering.
    /// </summary>
    public UnityEngine.UI.Dropdown dropdownmenu;
    public UnityEngine.UI.InputField strideIdInput;

    // Use this for initialization
    void Start()
    {
        // When the status already equals SENSOR_CHECKED, the ids and strideType set earlier are
        // kept rather than reset and reloaded.
        if (Preferences.Instance.multiplayerSensorStatus != Preferences.SENSOR_CHECKED)
        {
            numIdHR = 0;
            numIdStride = 0;
            try
            {
                // If the key was never stored, PlayerPrefs.GetInt returns 0, which selects type 0.
                strideType = PlayerPrefs.GetInt("strideType");
            }
            catch
            {
                strideType = 0;
            }
        }

    }

    public void initialisation()
    {
        // The using block disposes only the UnityPlayer class handle; the activity object read
        // from it is kept in a field.
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            playerActivityContext = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        // Each case picks a receiver class and an activity class, calls the static createInstance,
        // reads back the static instance and hands it the activity. A value outside 0 to 8 matches
        // no case, so jcReceveur stays null and the later scan calls do nothing.
        switch (strideType)
        {
            case 0:
                jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                // Types 0, 1, 5 and 8 share this path: both ids go in as strings, and the cases
                // differ only in the number passed to setType.
                jcReceveur.CallStatic("createInstance", numIdHR.ToString(), numIdStride.ToString());
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                // setType is sent after setContext, with the same number as the case.
                jcReceveur.CallStatic("setType", 0);
                strideTrouve = jcReceveur.GetStatic<int>("strideTrouve");
                HRTrouve = jcReceveur.GetStatic<int>("HRTrouve");
                break;
            case 1:
                jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                jcReceveur.CallStatic("createInstance", numIdHR.ToString(), numIdStride.ToString());
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                jcReceveur.CallStatic("setType", 1);
                strideTrouve = jcReceveur.GetStatic<int>("strideTrouve");
                HRTrouve = jcReceveur.GetStatic<int>("HRTrouve");
                break;
            case 2:
                jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                // Types 2, 4, 6 and 7 share this path: createInstance gets the type number and an
                // address stored in PlayerPrefs under that case's own key, and the found flag
                // comes from the static bandTrouve field.
                jcReceveur.CallStatic("createInstance", 2,PlayerPrefs.GetString("xiaomiMI2Adress"));
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                strideTrouve = jcReceveur.GetStatic<int>("bandTrouve");
                break;
            case 3:

                jcReceveur = new AndroidJavaClass("com.tordalor.running.garminconnectiqviewer.GarminStepsManager");
                jcActivite = new AndroidJavaClass("com.tordalor.running.garminconnectiqviewer.MainActivity");
                // In this case createInstance takes no arguments, and only strideTrouve is set,
                // from this class's own static found field.
                jcReceveur.CallStatic("createInstance");
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                strideTrouve = jcReceveur.GetStatic<int>("garminTrouve");
                break;
            case 4:
                jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                jcReceveur.CallStatic("createInstance", 4, PlayerPrefs.GetString("btleFootpodAdress"));
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                strideTrouve = jcReceveur.GetStatic<int>("bandTrouve");
                break;
            case 5:
                jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                jcReceveur.CallStatic("createInstance", numIdHR.ToString(), numIdStride.ToString());
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                jcReceveur.CallStatic("setType", 5);
                strideTrouve = jcReceveur.GetStatic<int>("strideTrouve");
                HRTrouve = jcReceveur.GetStatic<int>("HRTrouve");
                break;
            case 6:
                jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                jcReceveur.CallStatic("createInstance", 6, PlayerPrefs.GetString("btlePowerAdress"));
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                strideTrouve = jcReceveur.GetStatic<int>("bandTrouve");
                break;
            case 7:
                jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                jcReceveur.CallStatic("createInstance", 7, PlayerPrefs.GetString("btleGeneralAdress"));
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                strideTrouve = jcReceveur.GetStatic<int>("bandTrouve");
                break;
            case 8:
                jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                jcReceveur.CallStatic("createInstance", numIdHR.ToString(), numIdStride.ToString());
                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                receveur.Call("setContext", playerActivityContext);
                jcReceveur.CallStatic("setType", 8);
                strideTrouve = jcReceveur.GetStatic<int>("strideTrouve");
                HRTrouve = jcReceveur.GetStatic<int>("HRTrouve");
                break;

        }


    }
    /// <summary>
    /// Runs the Java scan method for strideType: scannerStride for 0, 5 and 8, scanGarminDevice for
    /// 3, and scannerBand for the rest. It does nothing before initialisation or for an unknown
    /// type.
    /// </summary>
    public void scannerStride()
    {
        if (jcReceveur != null)
        {
            switch (strideType)
            {
                case 0:
                    jcReceveur.CallStatic("scannerStride");
                    break;
                case 1:
                    jcReceveur.CallStatic("scannerBand");
                    break;
                case 2:
                    jcReceveur.CallStatic("scannerBand");
                    break;
                case 3:
                    jcReceveur.CallStatic("scanGarminDevice");
                    break;
                case 4:
                    jcReceveur.CallStatic("scannerBand");
                    break;
                case 5:
                    jcReceveur.CallStatic("scannerStride");
                    break;
                case 6:
                    jcReceveur.CallStatic("scannerBand");
                    break;
                case 7:
                    jcReceveur.CallStatic("scannerBand");
                    break;
                case 8:
                    jcReceveur.CallStatic("scannerStride");
                    break;
            }
        }
    }

    /// <summary>
    /// Sends 0, 3, 5 and 8 through scannerStride and 1, 2, 4, 6 and 7 through scannerBand. Each
    /// type ends in the same Java call either way, because scannerStride also calls scannerBand for
    /// 1, 2, 4, 6 and 7.
    /// </summary>
    public void scanner()
    {
        switch (strideType)
        {
            case 0:
                scannerStride();
                break;
            case 1:
                scannerBand();
                break;
            case 2:
                scannerBand();
                break;
            case 3:
                scannerStride();
                break;
            case 4:
                scannerBand();
                break;
            case 5:
                scannerStride();
                break;
            case 6:
                scannerBand();
                break;
            case 7:
                scannerBand();
                break;
            case 8:
                scannerStride();
                break;

        }
    }

    /// <summary>
    /// Only opens the sensor type panel on MenuControl; it starts no scan itself.
    /// </summary>
    public void wantToScan()
    {
        GameObject.Find("Interface").GetComponent<MenuControl>().showSensorTypeScanPanel();
    }

    /// <summary>
    /// Stores type 7 in PlayerPrefs so a later Start can reload it, and sets the field before
    /// searchClic reads it. With type 7, searchClic matches no case, so after the USB check it only
    /// resets the output slot, the results and the buttons.
    /// </summary>
    public void bluetoothSearchClic()
    {
        PlayerPrefs.SetInt("strideType", 7);
        this.strideType = 7;
        searchClic();
    }

    public void searchClic()
    {
        // The USB device count is checked first for every strideType. With none found, afficheInfo
        // is called with the message and 5f, and nothing else happens.
        if (ANT_Managed_Library.ANT_Common.getNumDetectedUSBDevices() == 0)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("No ANT USB key detected, please insert ANT USB key and try again.", 5f);
            return;
        }

        // Output slot 0 is selected and old results and buttons are cleared before any channel
        // opens; scannerHR does the same with slot 1.
        GetComponent<BackgroundScanning>().setSelectedOutput0();
        GetComponent<BackgroundScanning>().effaceResultats();
        GetComponent<BackgroundScanning>().hideAllBoutons();

        // Only 0, 5 and 8 open a background scan. Each sets its own focus before the panel is
        // shown and the channel is opened.
        switch (strideType)
        {
            case 0:
                GetComponent<BackgroundScanning>().setFocusFootpod();
                GameObject.Find("Interface").GetComponent<MenuControl>().showBackgroundScanningPanel();
                GetComponent<BackgroundScanning>().ouvreChannelBackgroundScanning();
                break;
            case 5:
                GetComponent<BackgroundScanning>().setFocusPower();
                GameObject.Find("Interface").GetComponent<MenuControl>().showBackgroundScanningPanel();
                GetComponent<BackgroundScanning>().ouvreChannelBackgroundScanning();
                break;
            case 8:
                GetComponent<BackgroundScanning>().setFocusFECTrainer();
                GameObject.Find("Interface").GetComponent<MenuControl>().showBackgroundScanningPanel();
                GetComponent<BackgroundScanning>().ouvreChannelBackgroundScanning();
                break;
        }
    }



    public void androidScanBluetooth()
    {
    }

    public void androidScanANTFootpod()
    {
    }

    public void androidScanANTPower()
    {
    }

    public void androidScanANTTrainer()
    {
    }

    public void androidScanGarmin()
    {
    }



    public void androidScanLater()
    {
    }

    /// <summary>
    /// Copies the dropdown index without a range check. The Java receiver is chosen in
    /// initialisation, so a changed type reaches the Java side only after initialisation runs
    /// again.
    /// </summary>
    public void setType()
    {
        this.strideType = dropdownmenu.value;
    }

    /// <summary>
    /// Reads the dropdown type first, then runs the same reset, show and open steps as searchClic,
    /// but with output slot 1, the HR focus and no USB check.
    /// </summary>
    public void scannerHR()
    {
        setType();
        GetComponent<BackgroundScanning>().setSelectedOutput1();
        GetComponent<BackgroundScanning>().effaceResultats();
        GetComponent<BackgroundScanning>().hideAllBoutons();
        GetComponent<BackgroundScanning>().setFocusHR();
        GameObject.Find("Interface").GetComponent<MenuControl>().showBackgroundScanningPanel();
        GetComponent<BackgroundScanning>().ouvreChannelBackgroundScanning();
    }

    /// <summary>
    /// Only copies the dropdown value into strideType.
    /// </summary>
    public void scannerHRBLE()
    {
        setType();
    }

    /// <summary>
    /// Calls scannerBand on whatever receiver class initialisation chose, whatever the current
    /// strideType; nothing happens if initialisation has not run.
    /// </summary>
    public void scannerBand()
    {
        if (jcReceveur != null)
        {
            jcReceveur.CallStatic("scannerBand");
        }
    }

    void FixedUpdate()
    {

    }

    public void OnDestroy()
    {
    }


}
