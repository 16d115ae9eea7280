/*
 * Connects the game to one fitness sensor, chosen by an integer type saved in PlayerPrefs, either
 * through an ANT radio handled by the ANT managed library or through a native library started on a
 * background thread. A search runs searchSensor, which tears down what the current type had
 * opened, then waits one second before searchSensorAfter reloads the preferences and calls scanner
 * to open ANT channels or start the native service. ANT channel handlers and the FixedUpdate
 * polling of the native library write the shared public fields, such as valeurSpeed, valeurHR and
 * strideConnected, that the rest of the game reads. FixedUpdate ends the search when a sensor
 * shows up or after 30 seconds, and while a trainer is connected it sends a slope-based resistance
 * once per second. Update turns valeurSpeed into a power or speed text, and teardown goes through
 * stopSearchSensor, deconnexion or OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using ANT_Managed_Library;

/// <summary>
/// Keeps all sensor state in public fields read by other scripts. After a sensor is found the
/// GameObject is kept across scene loads, and Start removes the component from any duplicate
/// Sensor-tagged object.
/// </summary>
public class SensorManager : MonoBehaviour
{
    /// <summary>
    /// Entry points of the native library. After _startSensorWin calls wcreateInstance, wresetDst
    /// and wstartBandService, FixedUpdate polls the getw functions on every fixed step and copies
    /// their results into the public fields below, so native values reach the rest of the game only
    /// through that polling.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern void wstartBandService ();
    
    [DllImport ("VisualBGLibExe")]
    static extern void wstopBandService ();
    
    /// <summary>
    /// Polled only while strideType is 7, and its result replaces strideType, which then selects
    /// every later branch.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern int getwStrideType ();
    
    /// <summary>
    /// A result of 1 sets strideConnected, which FixedUpdate treats as a found sensor and as the
    /// condition for sending trainer resistance.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern int getwStrideConnected ();
    
    [DllImport ("VisualBGLibExe")]
    static extern float getwvaleurSpeed ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurCad ();
    
    /// <summary>
    /// Takes the integer sensor type and the address string saved for that type. _startSensorWin
    /// pairs each type with one address field, for example type 9 with btleFTMSBike.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern void wcreateInstance (int strideType, string btleAddress);
    
    [DllImport ("VisualBGLibExe")]
    static extern void wresetDst ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurDirection ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurMoonRunJump ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurMoonRunSquats ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurMoonRunRTurn ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurMoonRunLTurn ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwmoonRunTrouve ();
    
    /// <summary>
    /// Returns a pointer to a native character string. FixedUpdate reads it with
    /// Marshal.PtrToStringAnsi and skips a null result.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern System.IntPtr getwCommentaire ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwEtat ();
    
    [DllImport ("VisualBGLibExe")]
    static extern int getwBlueGigaDeviceFound ();
    
    /// <summary>
    /// Takes the resistance after setTrainerResistanceValue has doubled and rounded it, the same
    /// scale that the ANT path writes into byte 7.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern int setwvaleurResistanceTrainer (int val);
    
    /// <summary>
    /// FixedUpdate copies this value only when it is above zero, so a zero or negative reading
    /// leaves the previous heart rate in valeurHR.
    /// </summary>
    [DllImport ("VisualBGLibExe")]
    static extern int getwvaleurHR ();
    
    public AndroidJavaClass jcReceveur;
    
    AndroidJavaObject receveur;
    
    /// <summary>
    /// Last heart rate, written either by the native poll in FixedUpdate or from byte 7 of a
    /// heart-rate ANT payload in HeartRateResponse1.
    /// </summary>
    public int valeurHR;
    
    public int valeurCad;
    
    public int valeurDirection;
    
    public int valeurMoonRunJump;
    
    public int valeurMoonRunSquats;
    
    public int valeurMoonRunRTurn;
    
    public int valeurMoonRunLTurn;
    
    public bool moonRunTrouve;
    
    public bool moonRunInitialise;
    
    public int valeurkcal;
    
    public float valeurdst;
    
    public int valeurSteps;
    
    /// <summary>
    /// Value that decides both scan success and the display. ANT handlers store the output of
    /// Preferences.powerToSpeed divided by 3.6, or a footpod integer-plus-fraction value. Update
    /// multiplies it by 3.6 for the speed text, or passes it to Preferences.speedToPower for the
    /// power text.
    /// </summary>
    public float valeurSpeed;
    
    AndroidJavaObject playerActivityContext;

    int id;
    
    /// <summary>
    /// Device numbers used in the heart-rate and footpod channel IDs. resetValues sets both to 0
    /// before every scan, and no other value is assigned to them in this class.
    /// </summary>
    public int numIdHR;
    
    public int numIdStride;
    
    public int strideTrouve;
    
    /// <summary>
    /// Selects every branch in this class. Types 0, 5 and 8 use the ANT channel0 path, while types
    /// 4, 6, 7, 9, 10, and type 1 when HRActive is 0, use the native library. FixedUpdate can
    /// replace type 7 with the type the native library reports. resetValues reloads it from the
    /// strideType preference, with 7 as the default.
    /// </summary>
    public int strideType;
    
    // The saved strideType preference, read by scanner on the main thread for the heart-rate
    // handler, which runs on the radio library's thread.
    int strideTypeSauve;
    
    public string xiaomiMI1Adress;
    
    public string xiaomiMI2Adress;
    
    public string garminAdress;
    
    public string btleFootpodAdress;
    
    public string btlePowerAdress;
    
    public string btleGeneralAdress;
    
    public string btleFTMSBike;
    
    public string btleFTMSTreadmill;
    
    /// <summary>
    /// Device number in the type 5 channel ID. resetValues reads it from a preference whose key has
    /// the client id appended when the Windows client is logged in.
    /// </summary>
    public int ANTPowerId;
    
    public int nbJump;
    
    public int nbReverse;
    
    string macAdress;
    
    bool searchingStride;
    
    /// <summary>
    /// Set by the ANT data handlers or by the native poll. FixedUpdate treats true as a found
    /// sensor and also requires it before sending trainer resistance.
    /// </summary>
    public bool strideConnected;
    
    /// <summary>
    /// True from scanner until FixedUpdate sees a sensor, the 30 second limit passes, or
    /// checkBLED112Device ends the search. FixedUpdate runs its found and timeout checks only while
    /// this is true.
    /// </summary>
    public bool scanning;
    
    public UnityEngine.UI.Text speedMenuDisplay;
    
    AndroidJavaClass jcActivite;
    
    /// <summary>
    /// Seconds between resistance sends. timeSinceLastResistance collects Time.deltaTime and is
    /// reset to 0 at each send.
    /// </summary>
    float periodForResistanceUpdate = 1f;
    
    float timeSinceLastResistance;
    
    readonly byte CHANNEL_TYPE_INVALID = 2;
    
    /// <summary>
    /// Fixed channel index for heart rate. Init1 skips this index when it looks for a free channel
    /// for channel0, and binds the heart-rate handler to this index.
    /// </summary>
    readonly byte USER_ANT_CHANNEL_HeartRate1 = 2;
    
    readonly byte USER_DEVICETYPE = 11;
    
    /// <summary>
    /// Radio frequency value passed to every channel that ConfigureANT sets up: footpod, power,
    /// trainer and heart rate.
    /// </summary>
    readonly byte USER_RADIOFREQ = 57;
    
    /// <summary>
    /// Channel period used only for type 5. The trainer, footpod and heart-rate branches of
    /// ConfigureANT pass their own literal periods.
    /// </summary>
    readonly ushort USER_CHANNELPERIOD = 8182;
    
    // ANT+ network key
    readonly byte[] USER_NETWORK_KEY = new byte[]{0, 0, 0, 0, 0, 0, 0, 0};
    
    /// <summary>
    /// Payload shared by all four channel handlers. Every EVENT_TX increments byte 0 and, while
    /// bBroadcasting is true, sends the whole buffer on that handler's channel.
    /// </summary>
    byte[] txBuffer = new byte[8];
    
    /// <summary>
    /// Resistance sent at zero slope. scanner overwrites it from the defaultResistanceTrainer
    /// preference, default 20, before any trainer value is sent.
    /// </summary>
    float defaultResitanceTrainer = 20f;
    
    /// <summary>
    /// Lower resistance bound. scanner sets it to the default resistance when the maximum equals
    /// the default, and to 0 otherwise, so a default of 20 with a maximum of 60 gives a range of 0
    /// to 60.
    /// </summary>
    float defaultMinResitanceTrainer;
    
    /// <summary>
    /// Found lazily by FixedUpdate on the Player-tagged object. Its pente value drives the trainer
    /// resistance.
    /// </summary>
    MoveOnPath3 mop;
    
    /// <summary>
    /// Upper resistance bound. scanner overwrites it from the defaultMaxResistanceTrainer
    /// preference, default 60, and setTrainerResistanceValue clamps to it before doubling.
    /// </summary>
    float defaultMaxResitanceTrainer = 60f;
    
    /// <summary>
    /// Slope copied from mop on each fixed step. It is 0 while mop has not been found.
    /// </summary>
    float pente;
    
    bool waitingForResistanceVariationActivation;

    //voir ANT Specs pour les autres devices
    byte USER_ANT_CHANNEL = 0;
    readonly ushort USER_DEVICENUM = 0; //voir ANT Specs pour les autres devices
    readonly byte USER_TRANSTYPE = 0;
    readonly byte USER_NETWORK_NUM = 0x00; // The network key is assigned to this network number

    /// <summary>
    /// Managed ANT device and its channels. channel0 carries the selected sensor type.
    /// channelHeartRate1 is fetched only when HRActive is 1, so code that uses it checks that
    /// preference first.
    /// </summary>
    ANT_Device device0;
    ANT_Channel channel0;
    ANT_Channel channelHeartRate1;

    /// <summary>
    /// Set by scanner before it calls Init1 and ConfigureANT, which assign both channels with this
    /// type.
    /// </summary>
    ANT_ReferenceLibrary.ChannelType channelType;
    public ANT_ChannelID chanID;
    /// <summary>
    /// Reply to the channel-ID request in scanner. Only its messageContents are logged.
    /// </summary>
    public ANT_Response respID;
    
    bool bDone;

    // Display the message content when in continuous messenger demo
    bool bDisplay;
    /// <summary>
    /// When true, every EVENT_TX makes the handlers rebroadcast txBuffer. ConfigureANT sets it
    /// before each open and clears it when an open fails, and teardown clears it before shutting
    /// the device down.
    /// </summary>
    bool bBroadcasting;
    /// <summary>
    /// Position in the four-character console spinner of the EVENT_TX branches. Masking with 3
    /// after each use keeps it in 0 to 3, so it steps 0, 1, 2, 3, 0.
    /// </summary>
    int iIndex;
    /// <summary>
    /// Device number in the type 8 channel ID. ConfigureANT reads it from a preference whose key
    /// has the client id appended when the Windows client is logged in.
    /// </summary>
    int numIDFEC;
    
     /// <summary>
     /// Background thread that runs _startSensorWin. deconnexion clears myThreadIsRunning and
     /// aborts the thread if it is still alive.
     /// </summary>
     Thread myThread;
     bool myThreadIsRunning;

    /// <summary>
    /// Last native comment and state seen by FixedUpdate. Each poll is compared with them, so only
    /// changes reach the log.
    /// </summary>
    public string wcommentaire;

    public int wstate;

    //fonction qui gere les differences entre platesformes et capteurs
    public IEnumerator _startSensorWinCoroutine ()
    {
        // Runs the native start-up on a background thread so the main thread is not held during
        // it, and yields one frame at a time until the thread ends. IsBackground lets the process
        // exit without waiting for the thread.
        myThread = new Thread(_startSensorWin);
        // start thread and loop while it is running
        myThreadIsRunning = true;
        myThread.IsBackground = true;
        myThread.Start();
        while (myThread.IsAlive) {
            yield return null;
        }
    }
    
    /// <summary>
    /// Creates the native instance for the current strideType with the address saved for that type,
    /// then resets the distance and starts the native service. It runs on myThread, so the log line
    /// appears only after wstartBandService returns.
    /// </summary>
    public void _startSensorWin ()
    {
        // The outer condition lists the same types as the switch cases. For any other type no
        // native call is made and the thread ends at once.
        if (strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10 || strideType == 1) {

            switch (strideType) {
                case 1:
                    wcreateInstance (1, xiaomiMI1Adress);
                    break;
                case 4:
                    wcreateInstance (4, btleFootpodAdress);
                    break;
                case 6:
                    wcreateInstance (6, btlePowerAdress);
                    break;
                case 7:
                    wcreateInstance (7, btleGeneralAdress);
                    break;
                case 9:
                    wcreateInstance (9, btleFTMSBike);
                    break;
                case 10:
                    wcreateInstance (10, btleFTMSTreadmill);
                    break;
                default:
                    break;
            }
            // Called after wcreateInstance, so the reset and the start apply to the instance that
            // was just created.
            wresetDst ();
            wstartBandService ();
            Debug.Log ("Thread BLED finishhed");
        }
    
    }

    /// <summary>
    /// Started by scanner for type 9 only. After the wait it sends an offset of 0, which
    /// setTrainerResistanceValue turns into the default resistance through the native setter.
    /// </summary>
    IEnumerator startBLEBikeTrainer()
    {
        yield return new WaitForSeconds(6);// Il faut attendre 6 secondes pour que le startBLEBikeTrainer soit opérationnel
        setTrainerResistanceValue (0f);
        
    }

    /// <summary>
    /// f is an offset from the default resistance. The sum is clamped between the minimum and the
    /// maximum, doubled and rounded, then sent through ANT for type 8 or through the native setter
    /// for type 9; other types send nothing. With default 20, minimum 0 and maximum 60, f = -25
    /// gives max(0, -5) = 0 and sends 0, and f = 10 gives 30 and sends 60.
    /// </summary>
    public void setTrainerResistanceValue (float f)
    {   
        // channel0 is null until Init1 has run, so the ANT send is skipped until an ANT scan has
        // created the channel.
        if (strideType == 8 && channel0 != null) {
            byte[] messageData = new byte[8];
            // voir Ant FE specs
            messageData [0] = 0x30;
            // Bytes 1 to 6 stay zero, so only byte 0 and byte 7 carry values.
            for (int i = 1; i <= 6; i++) {
                messageData [i] = 0;
            }
            // The doubled value must fit in a byte. With the maximum at 60 it is at most 120, but
            // a maximum preference above 127.5 gives more than 255, and the cast then keeps only
            // the low 8 bits in the default unchecked context.
            messageData [7] = (byte)Mathf.RoundToInt (2 * Mathf.Min (defaultMaxResitanceTrainer, Mathf.Max (defaultMinResitanceTrainer, defaultResitanceTrainer + f)));
            // Sent as acknowledged data on the same channel0 that FECResponse listens on.
            channel0.sendAcknowledgedData (messageData);
        }
        if (strideType == 9) {
            // Same clamp and doubling as the ANT path, so both trainer types receive equal numbers
            // for equal slopes.
            setwvaleurResistanceTrainer (Mathf.RoundToInt (2 * Mathf.Min (defaultMaxResitanceTrainer, Mathf.Max (defaultMinResitanceTrainer, defaultResitanceTrainer + f))));
        }
    }

    /// <summary>
    /// True when the current type goes through the native library rather than ANT. It is false for
    /// 0, 3, 5, 8 and 14, and false for type 1 only when HRActive is 1. For example, type 1 with
    /// HRActive 0 gives true, type 1 with HRActive 1 gives false, and type 12 gives true.
    /// </summary>
    public bool estBLE(){
    
    return (strideType != 0 && strideType != 3 && strideType != 5 && strideType != 8 && strideType != 14 && (strideType !=1 || (strideType==1 && PlayerPrefs.GetInt ("HRActive", 0) == 0)));
    }

    /// <summary>
    /// Starts a connection attempt for the strideType loaded by resetValues. It first loads the
    /// resistance preferences, then opens the ANT channels and then starts the native path. Both
    /// paths start in one call when HRActive is 1 and the type is 4, 6, 7, 9, 10 or 12.
    /// </summary>
    public void scanner ()
    {
        
        // Set first, so FixedUpdate begins its found check and its 30 second timeout, measured
        // from scanStartTime, which searchSensorAfter recorded just before.
        scanning = true;


        // These preferences are read on every scan, so changes made in settings take effect at the
        // next scanner call.
        defaultResitanceTrainer = PlayerPrefs.GetFloat ("defaultResistanceTrainer", 20f);
        defaultMaxResitanceTrainer = PlayerPrefs.GetFloat ("defaultMaxResistanceTrainer", 60f);
        // Read here, before any polling. FixedUpdate may later overwrite strideType for type 7,
        // while this copy keeps the preference as it was saved.
        strideTypeSauve = PlayerPrefs.GetInt ("strideType", 7);
        // A maximum equal to the default pins the range to one value. With both at 40 the minimum
        // becomes 40, both slope formulas in FixedUpdate give 0, and every send carries 80.
        if (defaultMaxResitanceTrainer == defaultResitanceTrainer) {
            defaultMinResitanceTrainer = defaultResitanceTrainer;
        } else {
            defaultMinResitanceTrainer = 0f;
        }
        
        // ANT path. HRActive 1 opens it even for native types, so a heart-rate channel can run
        // alongside the native sensor.
        if ((strideType == 0 || strideType == 5 || strideType == 8 || PlayerPrefs.GetInt ("HRActive", 0) == 1)) {/*HR1*/
            
            
            
            // Must be set before ConfigureANT, which assigns channel0 and the heart-rate channel
            // with this type.
            channelType = ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00;
            
           Debug.Log ("ANT Version : " + ANT_VersionInfo.getUnmanagedLibraryVersion ());
            // Init1 must come first: it creates device0, picks channel0 and attaches the handlers
            // that receive traffic once ConfigureANT opens the channels. ConfigureANT throws on
            // any failed step and nothing here catches it, so a failure also skips the native
            // branch below.
            Init1 ();
            ConfigureANT ();
            // Request capabilities to HUB
            respID = device0.requestMessageAndResponse (0, ANT_ReferenceLibrary.RequestMessageID.CHANNEL_ID_0x51, 5000);
            Debug.Log ("Debut reponse requete ID");
            // respID comes from a request with a 5000 ms timeout, and this loop only logs its
            // bytes.
            for (int i = 0; i < respID.messageContents.Length; i++) {
                Debug.Log (i.ToString () + " : " + respID.messageContents [i].ToString ());
            }
            Debug.Log ("Fin reponse requete ID");
            // Set FE trainer resistance
            if (strideType == 8) {
                // The FE trainer gets the saved default resistance as soon as the channel is open.
                setTrainerResistanceValue (0f);
            }
            // Set Bike Trainer resistance
            if (strideType == 9) {
                // Type 9 gets its default resistance later in a coroutine, so scanner returns
                // without waiting.
                StartCoroutine (startBLEBikeTrainer ());
            }
            
        }
        
        // Native path, which also covers type 12 and covers type 1 only when HRActive is 0. The 5
        // second adapter check and the native thread start together.
        if (strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10|| strideType==12 || (strideType == 1 && PlayerPrefs.GetInt ("HRActive", 0) == 0)) {
            StartCoroutine (checkBLED112Device ());
            // The coroutine only waits for the thread, so scanner returns while the native
            // start-up is still running.
            StartCoroutine (_startSensorWinCoroutine ());
        }
    }

    /// <summary>
    /// After 5 seconds, if the native library reports no adapter while the scan is still running,
    /// it shows a 6 second message, clears scanning and stops the sensor search.
    /// </summary>
    IEnumerator checkBLED112Device(){
        yield return new WaitForSeconds(5f);
        // Testing scanning skips the message when the scan has already ended, for example because
        // FixedUpdate found a sensor within the 5 seconds.
        if(getwBlueGigaDeviceFound()!=1 && scanning){
        GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Bluegiga BLED 112 USB key not found, please plugin BLED112 USB key and install driver...", 6);
        scanning = false;
            stopSearchSensor ();
    }
    }
    
    /// <summary>
    /// Clears the connection flags and device numbers, then reloads the sensor type, the address
    /// fields and ANTPowerId from preferences. The catch blocks fall back to type 7, empty strings
    /// or 0 if PlayerPrefs throws.
    /// </summary>
    private void resetValues ()
    {
        strideTrouve = 0;
        strideConnected = false;
        valeurSpeed = 0;
        moonRunTrouve = false;
        moonRunInitialise = false;
        numIdHR = 0;
        numIdStride = 0;
        try {
            // The type is 7 both when the key is absent and when reading it fails.
            strideType = PlayerPrefs.GetInt ("strideType", 7);
        } catch {
            strideType = 7;
        }
        
        try {
            xiaomiMI1Adress = PlayerPrefs.GetString ("xiaomiMI1Adress");
        } catch {
            xiaomiMI1Adress = "";
        }
        
        try {
            xiaomiMI2Adress = PlayerPrefs.GetString ("xiaomiMI2Adress");
        } catch {
            xiaomiMI2Adress = "";
        }
        
        try {
            garminAdress = PlayerPrefs.GetString ("garminAdress");
        } catch {
            garminAdress = "";
        }
        try {
            btleFootpodAdress = PlayerPrefs.GetString ("btleFootpodAdress");
        } catch {
            btleFootpodAdress = "";
        }
        // When the Windows client is logged in, the ANTPowerId key has the client id appended, so
        // each client keeps its own device number. Otherwise the key without a suffix is read.
        try {
            //it's for compatibility with tordalor...
            if (Preferences.Instance.windowsClientLoggedIn)
                ANTPowerId = PlayerPrefs.GetInt ("ANTPowerId" + Preferences.Instance.tordalorClientId, 0);
            else
                ANTPowerId = PlayerPrefs.GetInt ("ANTPowerId", 0);
        } catch {
            ANTPowerId = 0;
        }
        try {
            btlePowerAdress = PlayerPrefs.GetString ("btlePowerAdress");
        } catch {
            btlePowerAdress = "";
        }
       //getting btleGeneral adresse
        btleGeneralAdress =     PlayerPrefs.GetString ("btleGeneralAdress", "");

        //getting btleFTMS bike
        btleFTMSBike =     PlayerPrefs.GetString ("btleFTMSBikeAdress", "");

        //getting btleFTMS treadmill
        btleFTMSTreadmill =     PlayerPrefs.GetString ("btleFTMSTreadmillAdress", "");
    
    }
    
    /// <summary>
    /// Full teardown, also run by OnDestroy. It sets the multiplayer status to 0, shuts down the
    /// ANT device for ANT setups, and for native setups stops the service and aborts myThread if it
    /// is still alive.
    /// </summary>
    public void deconnexion ()
    {
        // Wrapped so that the teardown below still runs if Preferences.Instance throws.
        try {
            Preferences.Instance.multiplayerSensorStatus = 0;
        } catch (System.Exception) {
        }
        if ((strideType == 0 || strideType == 5 || strideType == 8 || PlayerPrefs.GetInt ("HRActive", 0) == 1)) {
            try {
                bBroadcasting = false;    
                // Any failure here is rethrown in a new exception, which leaves deconnexion before
                // the native part below runs.
                ANT_Device.shutdownDeviceInstance (ref device0);
                
            } catch (Exception Ex) {                
                throw new Exception                (
                    "Demo failed: " + Ex.Message + Environment.NewLine);                
            }
        }
        // && binds tighter than ||, so HRActive matters only for type 1, and types 4, 6, 7, 9 and
        // 10 always take this branch.
        if (strideType == 1 && PlayerPrefs.GetInt ("HRActive", 0) == 0 || strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10) {
            // Cleared before the service stops. The abort below runs only if the thread is still
            // alive after wstopBandService returns.
            myThreadIsRunning = false;
            try {
                wstopBandService ();
            } catch (Exception) {
            }
            
            if (myThread != null && myThread.IsAlive) {
                try {
                    myThread.Abort ();
                    myThread = null;
                } catch (Exception) {
                    Debug.Log ("Unable to stop thread BGLib");
                }
            }
        }     
    }
    
    /// <summary>
    /// Restarts the search. It tears down what the current strideType opened, then after one second
    /// searchSensorAfter reloads the preferences and calls scanner. The teardown uses the type from
    /// before the reload, so switching the sensor type in settings still closes the old connection.
    /// </summary>
    public void searchSensor ()
    {
        // Type 14 is listed here as well, so a heart-rate-only setup also goes through
        // deconnexion.
        if ((strideType == 0 || strideType == 5 || strideType == 8 || PlayerPrefs.GetInt ("HRActive", 0) == 1 || strideType==14)) {
            deconnexion ();
        }
        
        // For native types this only stops the service and, unlike deconnexion, does not abort
        // myThread.
        if (strideType == 1 && PlayerPrefs.GetInt ("HRActive", 0) == 0 || strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10) {
            Preferences.Instance.multiplayerSensorStatus = 0;
            wstopBandService();
        }
        // Started by name, so StopCoroutine with the same string can cancel a restart that is
        // still pending.
        StartCoroutine("waitAndScan");
    }
    
    /// <summary>
    /// Waits one second after the teardown above before starting the new scan.
    /// </summary>
    IEnumerator waitAndScan(){
        yield return new WaitForSeconds(1f);
        searchSensorAfter ();
    }
    public float scanStartTime;
    /// <summary>
    /// Records the scan start time for FixedUpdate's 30 second timeout, reloads the preferences,
    /// sets status 3 and refreshes the sensor check panel, then runs scanner.
    /// </summary>
    public void searchSensorAfter ()
    {
        scanStartTime = Time.realtimeSinceStartup;
        // Must come before scanner, which reads the strideType, address fields and device numbers
        // that resetValues loads.
        resetValues ();
        Preferences.Instance.multiplayerSensorStatus = 3;
        if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
            GameObject.Find ("Interface").GetComponent<MenuControl> ().majSensorCheckInfo ();
        }
        scanner ();
    }
    
    /// <summary>
    /// Stops the search, then hides the sensor check panel, restores the settings values and opens
    /// the sensor page of the settings panel, in that order.
    /// </summary>
    public void stopAndHideGoToSettings ()
    {
        stopSearchSensor ();
        MenuControl mc = GameObject.Find ("Interface").GetComponent<MenuControl> ();
        mc.hideSensorCheckPanel ();
        mc.settingsPanel.GetComponent<SettingsScript> ().Restaurer ();
        mc.showToggleSettingsPanel ();
        mc.settingsPanel.GetComponent<SettingsMenuControl> ().showSensorPanel ();
        
    }

    /// <summary>
    /// Stops the search without aborting the thread. It sets status 1, refreshes the panel, and
    /// then shuts down the ANT device or stops the native service for the current type. FixedUpdate
    /// calls it on timeout, and checkBLED112Device calls it when no adapter is found.
    /// </summary>
    public void stopSearchSensor ()
    {
        Preferences.Instance.multiplayerSensorStatus = 1;
        if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
            GameObject.Find ("Interface").GetComponent<MenuControl> ().majSensorCheckInfo ();
        }
        
        // A failure rethrows as in deconnexion, so the native stop below is not reached.
        if ((strideType == 0 || strideType == 5 || strideType == 8 || PlayerPrefs.GetInt ("HRActive", 0) == 1 || strideType ==14)) {
            try {
                bBroadcasting = false;    
                ANT_Device.shutdownDeviceInstance (ref device0);
                
            } catch (System.Exception Ex) {                
                throw new Exception                (
                    "Demo failed: " + Ex.Message + Environment.NewLine);                
            }
        }
        if (strideType == 1 && PlayerPrefs.GetInt ("HRActive", 0) == 0 || strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10) {
            wstopBandService ();
            
        }
        
    }
    
  
    //On indique que le capteur est trouve
    public void capteurTrouve ()
    {
        // Called once by FixedUpdate when a scan succeeds. It marks the sensor as checked and
        // fills the panel with the type number, macAdress and the status text.
        Preferences.Instance.multiplayerSensorStatus = Preferences.SENSOR_CHECKED;
        if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
            GameObject.Find ("Interface").GetComponent<MenuControl> ().majSensorCheckInfo ();
        }
        
        GameObject interfaceObject = GameObject.Find ("Interface");
        if (interfaceObject != null) {
            interfaceObject.GetComponent<MenuControl> ().sensorCheckType.text = strideType.ToString ();
            // When macAdress is null, the id text keeps its previous content.
            if (macAdress != null) {
                interfaceObject.GetComponent<MenuControl> ().sensorCheckId.text =  macAdress;
            }
            
            interfaceObject.GetComponent<MenuControl> ().sensorCheckStatus.text = "Connected";
        }
    }
    
    /// <summary>
    /// Runs on each fixed step. It ends the scan on success or timeout, polls the native library
    /// for native types, reads the slope, and for types 8 and 9 sends trainer resistance once per
    /// second.
    /// </summary>
    void FixedUpdate ()
    {
        if (scanning) {
            // Any positive speed counts as a found sensor, even if strideConnected was never set.
            if (strideConnected || valeurSpeed > 0) {
                // Cleared first, so this branch runs only once per scan.
                scanning = false;
                if (GameObject.Find ("Interface") != null) {
                    GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Sensor found!", 2);
                }
                
                //Pour que l'instance ne soit pas détruite au redémarrage
                DontDestroyOnLoad (gameObject);              
                
                // The panel is filled before the navigation script is told the sensor has been
                // checked.
                capteurTrouve ();
                GameObject.Find ("Interface").GetComponent<NavigationMenuPrincipal> ().OnMultiplayerSensorChecked ();
                
            } else if ((Time.realtimeSinceStartup- scanStartTime )>30f){
                // The timeout uses realtimeSinceStartup, the same clock as scanStartTime, so time
                // scaling does not affect it. A scan started at 12 s ends at the first fixed step
                // after 42 s.
                scanning = false;
                stopSearchSensor();
                if (GameObject.Find ("Interface") != null) {
                    GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Sensor not found, please try again", 3f);
                }
            }
        }
        
        /* Thread pour BLE 4.0 */
        if (strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10 || (strideType == 1 && PlayerPrefs.GetInt ("HRActive", 0) == 0)) {
            // Type 7 takes whatever type the native library reports. If that type is outside this
            // branch's list, polling stops from the next step, and every other branch in this
            // class follows the new type as well.
            if (strideType == 7) {
                strideType = getwStrideType ();
            }
            // Speed is not polled for type 1, so valeurSpeed keeps the 0 set by resetValues unless
            // an ANT handler writes it.
            if (strideType != 1) {
                valeurSpeed = getwvaleurSpeed ();
            }
            
            int hr = getwvaleurHR ();
            if (hr > 0) {
                valeurHR = hr;
            }
            // Cadence, connection, direction and the movement counters are copied on every step
            // without filtering.
            valeurCad = getwvaleurCad ();
            strideConnected = getwStrideConnected () == 1;
            
            moonRunTrouve = getwmoonRunTrouve () == 1;
            valeurDirection = getwvaleurDirection ();
            valeurMoonRunJump = getwvaleurMoonRunJump ();
            valeurMoonRunSquats = getwvaleurMoonRunSquats ();
            valeurMoonRunLTurn = getwvaleurMoonRunLTurn ();
            valeurMoonRunRTurn = getwvaleurMoonRunRTurn ();
            // The native state and comment are logged only when they differ from the last values
            // seen.
            int etatcpp = getwEtat ();
            if (etatcpp != wstate) {
                wstate = etatcpp;
                Debug.Log ("BGLib new state : " + wstate);
            }
            
            // PtrToStringAnsi returns null for a null pointer, and the check below skips that
            // case.
            string commentaire = Marshal.PtrToStringAnsi (getwCommentaire ());
            
            if (commentaire != null) {
                if (!commentaire.Equals (wcommentaire)) {
                    wcommentaire = commentaire;
                    Debug.Log ("BGLib commentaire : " + wcommentaire);
                }
            }
        }
        
        /* Gerer la pente pour FEC trainer et bike trainer */
        if (mop == null) {
            // The Player object is searched for only while mop is null, and pente stays 0 on every
            // step until it is found.
            if (GameObject.FindGameObjectWithTag ("Player") != null)
                mop = GameObject.FindGameObjectWithTag ("Player").GetComponent<MoveOnPath3> ();
            pente = 0;
        } else {
            // Read on every step, so the slope used at the next send is the latest one.
            pente = mop.pente;
        }
        
       
        // Resistance is sent for the ANT trainer and for the native bike trainer, and only while
        // strideConnected is true.
        if (strideType == 8 || strideType == 9) {
            if (strideConnected) {
                
                float newValResistance = 0;
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the
                // sum passes 1 about every 50 steps.
                timeSinceLastResistance += Time.deltaTime;
                if (timeSinceLastResistance > periodForResistanceUpdate) {
                    timeSinceLastResistance = 0;
                    // Positive slopes scale toward the maximum and negative slopes toward the
                    // minimum, with a slope of 30 mapping to the full span. With default 20,
                    // maximum 60 and minimum 0, slope 15 gives 15 / 30 times 40 = 20, sent as 2
                    // times 40 = 80. Slope -15 gives -15 / 30 times 20 = -10, sent as 2 times 10 =
                    // 20.
                    if (pente >= 0) {
                        newValResistance = pente / 30 * (defaultMaxResitanceTrainer - defaultResitanceTrainer);
                    } else {
                        newValResistance = pente / 30 * (defaultResitanceTrainer - defaultMinResitanceTrainer);
                    }
                    // Keeps the offset between minus the default and the maximum minus the
                    // default. Slope 45 gives 60, which is clamped to 40, so the total is 60 and
                    // is sent as 120.
                    newValResistance = Mathf.Clamp (newValResistance, -defaultResitanceTrainer, (defaultMaxResitanceTrainer - defaultResitanceTrainer));
                    setTrainerResistanceValue (newValResistance);
                }
            }
        }
    }
    
    /// <summary>
    /// Destroying the component tears down the ANT device or the native service through
    /// deconnexion. An exception from the ANT shutdown there leaves OnDestroy.
    /// </summary>
    public void OnDestroy ()
    {
        deconnexion ();
    }
    /// <summary>
    /// Destroy(this) removes only this component, and only at the end of the frame, so the rest of
    /// Start still runs. A second Sensor-tagged object can appear when a scene loads while an
    /// earlier one was kept with DontDestroyOnLoad.
    /// </summary>
    void Start ()
    {
        Debug.Log ("Nb Sensor : " + GameObject.FindGameObjectsWithTag ("Sensor").Length);
        // The count includes this object, so a lone instance sees 1 and stays.
        if (GameObject.FindGameObjectsWithTag ("Sensor").Length > 1) {
            Destroy (this);
        }
        
        if (GameObject.FindGameObjectWithTag ("SpeedIndicator") != null) {
            speedIndicatorText = GameObject.FindGameObjectWithTag ("SpeedIndicator").GetComponent<UnityEngine.UI.Text> ();
        }
    }
    
    
    // Update is called once per frame
    
    UnityEngine.UI.Text speedIndicatorText;
    
    /// <summary>
    /// Refreshes the speed indicator every frame, provided Start found one.
    /// </summary>
    void Update ()
    {
        if (speedIndicatorText != null) {
            
            float vitesseAff = 0f;
            // Power is shown for types 5, 6, 8 and 9, and for types 1, 11 and 14 only in riding
            // mode. Every other case shows speed.
            if (strideType == 5 || strideType == 6 || strideType == 8 || strideType == 9 || (strideType == 11 && Preferences.Instance.ridingMode) || (strideType == 1 && Preferences.Instance.ridingMode) || (strideType == 14 && Preferences.Instance.ridingMode)) {
                // Puissance a afficher
                float power = Preferences.speedToPower (valeurSpeed);
                speedIndicatorText.text = Mathf.RoundToInt (power).ToString ();
            } else {
                // valeurSpeed times 36, rounded, then divided by 10 gives one decimal. For
                // example, 2.78 gives 100.08, rounded to 100 and shown as 10. 28 gives 100.8,
                // which has five characters and is cut to "100.".
                vitesseAff = Mathf.Round (valeurSpeed * 36f) / 10f;
                if (vitesseAff.ToString ().Length > 4) {
                    speedIndicatorText.text = vitesseAff.ToString ().Substring (0, 4);
                } else {
                    speedIndicatorText.text = vitesseAff.ToString ();
                }
            }
        }
    }

    /// <summary>
    /// Creates device0 and hooks DeviceResponse. It then walks the channel indices from
    /// USER_ANT_CHANNEL to find an unassigned channel for channel0, attaches the handler for the
    /// current type, and with HRActive 1 binds the heart-rate handler to channel 2.
    /// </summary>
    public void Init1 ()
    {

        device0 = new ANT_Device();
        device0.deviceResponse += new ANT_Device.dDeviceResponseHandler(DeviceResponse);    //Hook up device response function, to be called if no channel response registered.
        // USER_ANT_CHANNEL is a field that is not reset, so a later call starts from the index the
        // last call stopped at.
        channel0 = device0.getChannel(USER_ANT_CHANNEL);
        bool bSearchingFreeChannel = true;
        // The loop stops below the last index. With 8 channels where 0 and 1 are busy, it moves 0,
        // then 1, then 3, skipping the heart-rate channel 2, and takes 3 if it is unassigned.
        while (bSearchingFreeChannel && USER_ANT_CHANNEL < device0.getNumChannels() - 1)
        {
            try
            {
                if (channel0.requestStatus(5).BasicStatus != ANT_ReferenceLibrary.BasicChannelStatusCode.UNASSIGNED_0x0)
                {
                    USER_ANT_CHANNEL++;
                    // Channel 2 is skipped even when free, so it stays available for heart rate.
                    if (USER_ANT_CHANNEL == USER_ANT_CHANNEL_HeartRate1)
                        USER_ANT_CHANNEL++;
                    channel0 = device0.getChannel(USER_ANT_CHANNEL);
                }
                else
                {
                    bSearchingFreeChannel = false;
                   Debug.Log("ANT channel " + USER_ANT_CHANNEL.ToString() + " is free.");
                }
            }
            catch (Exception)
            {
                Debug.Log("Unable to know if ANT channel " + USER_ANT_CHANNEL.ToString() + " is ok...");
                // If the status request throws, the search stops and the current channel0 is used
                // as it is.
                bSearchingFreeChannel = false;
            }
        }

        //Set channel specific responses.
        if (strideType == 5)
        {
            // Only one data handler is attached to channel0, chosen by type: power for 5, footpod
            // for 0 and trainer for 8. Other types leave channel0 without a channel handler.
            channel0.channelResponse += new dChannelResponseHandler(ChannelResponse);
        }
        if (strideType == 0)
        {
            channel0.channelResponse += new dChannelResponseHandler(FootpodResponse);
        }
        if (strideType == 8)
        {
            channel0.channelResponse += new dChannelResponseHandler(FECResponse);
        }
        // This is the only place channelHeartRate1 is created. ConfigureANT checks the same
        // preference before configuring it.
        if (PlayerPrefs.GetInt("HRActive", 0) == 1)
        {
            Debug.Log("HR1");
            channelHeartRate1 = device0.getChannel(USER_ANT_CHANNEL_HeartRate1);
            channelHeartRate1.channelResponse += new dChannelResponseHandler(HeartRateResponse1);
        }
    }

    /// <summary>
    /// Handles channel0 events and data for type 8. Events are mostly logged, EVENT_TX rebroadcasts
    /// txBuffer, a close event unassigns the channel, and data frames update valeurSpeed and
    /// strideConnected. The outer catch logs any exception, so none leaves the handler.
    /// </summary>
    public void FECResponse(ANT_Response response)
    {
        try
        {
            ANT_ReferenceLibrary.ANTMessageID msgId = (ANT_ReferenceLibrary.ANTMessageID)response.responseID;
            // Response events are sorted by event code. The six data message kinds share one
            // branch, and anything else is logged as unknown.
            if (msgId == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40)
            {
                ANT_ReferenceLibrary.ANTEventID eventID = response.getChannelEventCode();

                switch (eventID)
                {
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
                        {
                            // The counter in byte 0 goes from 255 back to 0, because ++ on a byte
                            // wraps in the default unchecked context.
                            ++txBuffer[0];
                            if (bBroadcasting)
                            {
                                channel0.sendBroadcastData(txBuffer);
                                if (bDisplay)
                                    Debug.Log("Tx: (" + response.antChannel.ToString() + ")" + BitConverter.ToString(txBuffer));
                            }
                            else
                            {
                                // When not broadcasting, a rotating character is written to the
                                // console instead of sending.
                                String[] sTx = { "|", "/", "_", "\\" };
                                //hack for console mode
                                Console.Write("Tx: " + sTx[iIndex++] + "\r");
                                iIndex &= 3;
                            }
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
                        {
                            Debug.Log("Search Timeout");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
                        {
                            Debug.Log("Rx Fail");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
                        {
                            Debug.Log("Burst receive has failed");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
                        {
                            Debug.Log("Transfer Completed");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
                        {
                            Debug.Log("Transfer Failed");
                            
                            break;
                        }
                    // On close the channel is unassigned, and bDone is set only if the unassign
                    // succeeds within the 500 argument.
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
                        {
                            Debug.Log("Channel Closed");
                            
                            Debug.Log("Unassigning Channel...");
                            if (channel0.unassignChannel(500))
                            {
                                Debug.Log("Unassigned Channel");
                                Debug.Log("Press enter to exit");
                                bDone = true;
                            }

                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
                        {

                            Debug.Log("Go to Search");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
                        {
                            //Two receivers try to synch onto the same transmitter.
                            //On the next time this occurs, RX_FAIL_GO_TO_SEARCH will be code instead
                            Debug.Log("Channel Collision");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
                        {
                            Debug.Log("Burst Started");
                            break;
                        }
                    default:
                        {
                            Debug.Log("Unhandled Channel Event " + response.getChannelEventCode());
                            break;
                        }
                }
            }//Check ANT message type.
            else if ((msgId == ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (msgId == ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (msgId == ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50)
                || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D) || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E) || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F))
            {
                // The channel ID and message kind are printed only when bDisplay is set, and
                // parsing below runs either way.
                if (bDisplay)
                {
                    if (response.isExtended())
                    {
                        var idfromext = response.getDeviceIDfromExt();
                        Console.Write("Chan ID(" + 
                            idfromext.deviceNumber + "," + 
                            idfromext.deviceTypeID + "," + 
                            idfromext.transmissionTypeID + ") - ");
                    }

                    if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D))
                        Console.Write("Rx:(" + response.antChannel + "): \n");
                    else if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E))
                        Console.Write("Acked Rx:(" + response.antChannel + "): ");
                    else
                        Console.Write("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel + "): ");

                }
                // adapter pour élite qui ne respecte pas le protocole 

                if (response.getDataPayload()[0] >= 20 && response.getDataPayload()[0] <= 24 && strideType == 8) {
                    // Values of byte 0 from 20 to 24 are handled as one group. Bytes 5 and 6 form
                    // a little-endian 16-bit value, so 44 and 1 give 44 + 256 = 300, which goes
                    // through powerToSpeed and is divided by 3.6.
                    int instantaneousPower = response.getDataPayload()[5] + response.getDataPayload()[6] * 256;
                    strideConnected = true;
                    valeurSpeed = Preferences.powerToSpeed (instantaneousPower) / 3.6f;
                    

                }
                if (response.getDataPayload()[0] == 25 && strideType == 8) {
                	// When byte 0 is 25, the value uses byte 5 plus the low four bits of byte 6,
                	// so it spans 0 to 4095. Byte 5 = 200 with byte 6 = 0x31 gives 200 + 256 =
                	// 456.
                	int frequence = response.getDataPayload()[5] + (response.getDataPayload()[6]& 0x0F) * 256;
                    Debug.Log("Frequence : " + frequence);
                    // Values above 3000 are set to 0 before conversion, so such a frame yields the
                    // speed that powerToSpeed gives for 0.
                    if(frequence > 3000){
                        frequence = 0;
                    }
                    strideConnected = true;
                    valeurSpeed = Preferences.powerToSpeed(frequence) / 3.6f;
                    
                }
            }
            else
                Debug.Log("Unknown Message " + response.responseID);
        }
        catch (Exception ex)
        {
            Debug.Log("Channel response processing failed with exception: " + ex.Message);
        }
    }
    

    /// <summary>
    /// Handler for channel0 when strideType is 5. It handles events the same way as FECResponse,
    /// and data frames whose byte 0 is 0x10 set strideConnected and valeurSpeed.
    /// </summary>
    public void ChannelResponse(ANT_Response response)
    {
        try
        {
            ANT_ReferenceLibrary.ANTMessageID msgId = (ANT_ReferenceLibrary.ANTMessageID)response.responseID;
            if (msgId == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40)
            {
                ANT_ReferenceLibrary.ANTEventID eventID = response.getChannelEventCode();

                switch (eventID)
                {
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
                        {
                            ++txBuffer[0];
                            if (bBroadcasting)
                            {
                                channel0.sendBroadcastData(txBuffer);
                                if (bDisplay)
                                    Debug.Log("Tx: (" + response.antChannel.ToString() + ")" + BitConverter.ToString(txBuffer));
                            }
                            else
                            {
                                String[] sTx = { "|", "/", "_", "\\" };
                                //hack for console mode
                                Console.Write("Tx: " + sTx[iIndex++] + "\r");
                                iIndex &= 3;
                            }
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
                        {
                            Debug.Log("Search Timeout");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
                        {
                            Debug.Log("Rx Fail");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
                        {
                            Debug.Log("Burst receive has failed");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
                        {
                            Debug.Log("Transfer Completed");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
                        {
                            Debug.Log("Transfer Failed");
                            
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
                        {
                            
                            Debug.Log("Channel Closed");
                            
                            Debug.Log("Unassigning Channel...");
                            if (channel0.unassignChannel(500))
                            {
                                Debug.Log("Unassigned Channel");
                                Debug.Log("Press enter to exit");
                                bDone = true;
                            }

                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
                        {
                            
                            Debug.Log("Go to Search");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
                        {
                            //Two receivers try to synch onto the same transmitter.
                            //On the next time this occurs, RX_FAIL_GO_TO_SEARCH will be code instead
                            Debug.Log("Channel Collision");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
                        {
                            Debug.Log("Burst Started");
                            break;
                        }
                    default:
                        {
                            Debug.Log("Unhandled Channel Event " + response.getChannelEventCode());
                            break;
                        }
                }
            }//Check ANT message type.
            else if ((msgId == ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (msgId == ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (msgId == ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50)
                || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D) || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E) || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F))
            {
                if (bDisplay)
                {
                    if (response.isExtended())
                    {
                        var idfromext = response.getDeviceIDfromExt();
                        Console.Write("Chan ID(" + 
                            idfromext.deviceNumber + "," + 
                            idfromext.deviceTypeID + "," + 
                            idfromext.transmissionTypeID + ") - ");
                    }

                    if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D))
                        Console.Write("Rx:(" + response.antChannel + "): \n");
                    else if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E))
                        Console.Write("Acked Rx:(" + response.antChannel + "): ");
                    else
                        Console.Write("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel + "): ");

                }
                // Computed for every data frame as a little-endian value from bytes 6 and 7, so 44
                // and 1 give 300. It is used only when the frame passes the check below.
                int instantaneousPower = response.getDataPayload()[6] + (response.getDataPayload()[7] * 256);

                if (response.getDataPayload()[0] == 0x10 && strideType == 5) {// message pour tous les capteurs de puissances
                    strideConnected = true;
                    valeurSpeed = Preferences.powerToSpeed(instantaneousPower) / 3.6f; 
                }
            }
            else
                Debug.Log("Unknown Message " + response.responseID);
        }
        catch (Exception ex)
        {
            Debug.Log("Channel response processing failed with exception: " + ex.Message);
        }
    }


    /// <summary>
    /// Handler for channel0 when strideType is 0. On a close event it also clears strideConnected,
    /// and data frames whose byte 0 is 1 set the speed.
    /// </summary>
    public void FootpodResponse(ANT_Response response)
    {
        try
        {
            ANT_ReferenceLibrary.ANTMessageID msgId = (ANT_ReferenceLibrary.ANTMessageID)response.responseID;
            if (msgId == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40)
            {
                ANT_ReferenceLibrary.ANTEventID eventID = response.getChannelEventCode();

                switch (eventID)
                {
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
                        {
                            ++txBuffer[0];
                            if (bBroadcasting)
                            {
                                channel0.sendBroadcastData(txBuffer);
                                if (bDisplay)
                                    Debug.Log("Tx: (" + response.antChannel.ToString() + ")" + BitConverter.ToString(txBuffer));
                            }
                            else
                            {
                                String[] sTx = { "|", "/", "_", "\\" };
                                //hack for console mode
								Debug.Log("Tx: " + sTx[iIndex++] + "\r");
                                iIndex &= 3;
                            }
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
                        {
                            Debug.Log("Search Timeout");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
                        {
                            Debug.Log("Rx Fail");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
                        {
                            Debug.Log("Burst receive has failed");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
                        {
                            Debug.Log("Transfer Completed");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
                        {
                            Debug.Log("Transfer Failed");
                            
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
                        {
                            // Only this handler clears strideConnected on close, so FixedUpdate
                            // stops sending or counting this sensor as found.
                            strideConnected = false;
                            Debug.Log("Channel Closed");
                            
                            Debug.Log("Unassigning Channel...");
                            if (channel0.unassignChannel(500))
                            {
                                Debug.Log("Unassigned Channel");
                                Debug.Log("Press enter to exit");
                                bDone = true;
                            }
                            
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
                        {
                            
                            Debug.Log("Go to Search");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
                        {
                            //Two receivers try to synch onto the same transmitter.
                            //On the next time this occurs, RX_FAIL_GO_TO_SEARCH will be code instead
                            Debug.Log("Channel Collision");
                            break;
                        }
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
                        {
                            Debug.Log("Burst Started");
                            break;
                        }
                    default:
                        {
                            Debug.Log("Unhandled Channel Event " + response.getChannelEventCode());
                            break;
                        }
                }
            }//Check ANT message type.
            else if ((msgId == ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (msgId == ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (msgId == ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50)
                || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D) || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E) || (msgId == ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F))
            {
                if (bDisplay)
                {
                    if (response.isExtended())
                    {
                        var idfromext = response.getDeviceIDfromExt();
                        Console.Write("Chan ID(" + 
                            idfromext.deviceNumber + "," + 
                            idfromext.deviceTypeID + "," + 
                            idfromext.transmissionTypeID + ") - ");
                    }

                    if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D))
                        Console.Write("Rx:(" + response.antChannel + "): \n");
                    else if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E))
                        Console.Write("Acked Rx:(" + response.antChannel + "): ");
                    else
                        Console.Write("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel + "): ");

                }
                // The low four bits of byte 4 give the whole part, and byte 5 gives a fraction in
                // 256ths. Byte 4 = 0x23 and byte 5 = 128 give 3 + 0.5 = 3.5.
                int speedInteger = response.getDataPayload()[4]&0xF;
                int speedFrac = response.getDataPayload()[5];

                if (response.getDataPayload()[0] == 0x01 && strideType == 0) {// Speed message
                    strideConnected = true;
                    valeurSpeed = speedInteger+((float)speedFrac/256);
                }
            }
            else
                Debug.Log("Unknown Message " + response.responseID);
        }
        catch (Exception ex)
        {
           Debug.Log("Channel response processing failed with exception: " + ex.Message);
        }
    }

    /// <summary>
    /// Handler for the heart-rate channel. Its event handling mirrors the channel0 handlers but
    /// acts on channelHeartRate1, and every data frame stores byte 7 in valeurHR.
    /// </summary>
    public void HeartRateResponse1(ANT_Response response)
    {
        try {
            ANT_ReferenceLibrary.ANTMessageID msgId1 = (ANT_ReferenceLibrary.ANTMessageID)response.responseID;
            if (msgId1 == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40) {
                ANT_ReferenceLibrary.ANTEventID eventID1 = response.getChannelEventCode ();
                
                switch (eventID1) {
                case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03: {
                            // Shares txBuffer and iIndex with the channel0 handlers, so the byte 0
                            // counter advances on TX events from either channel.
                            ++txBuffer [0];
                            if (bBroadcasting) {
                                channelHeartRate1.sendBroadcastData (txBuffer);
                                if (bDisplay)
                                    Debug.Log ("Tx: (" + response.antChannel.ToString () + ")" + BitConverter.ToString (txBuffer));
                            } else {
                                String[] sTx = { "|", "/", "_", "\\" };
                                //hack for console mode
                                Console.Write ("Tx: " + sTx [iIndex++] + "\r");
                                iIndex &= 3;
                            }
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01: {
                            Debug.Log ("Search Timeout");
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02: {
                            Debug.Log ("Rx Fail");
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04: {
                            Debug.Log ("Burst receive has failed");
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05: {
                            Debug.Log ("Transfer Completed");
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06: {
                           Debug.Log ("Transfer Failed");
                            
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07: {
                        
                          Debug.Log ("Channel Closed");
                            
                          Debug.Log ("Unassigning Channel...");
                            // Only the heart-rate channel is unassigned here. channel0 is left as
                            // it is.
                            if (channelHeartRate1.unassignChannel (500)) {
                          Debug.Log ("Unassigned Channel");
                         Debug.Log ("Press enter to exit");
                                bDone = true;
                            }
                            
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08: {
                           Debug.Log ("Go to Search");
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09: {
                            //Two receivers try to synch onto the same transmitter.
                            //On the next time this occurs, RX_FAIL_GO_TO_SEARCH will be code instead
                           Debug.Log ("Channel Collision");
                            break;
                        }
                case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A: {
                           Debug.Log ("Burst Started");
                            break;
                        }
                default: {
                           Debug.Log ("Unhandled Channel Event " + response.getChannelEventCode ());
                            break;
                        }
                }
            }//Check ANT message type.
            else if ((msgId1 == ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (msgId1 == ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (msgId1 == ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50)
                || (msgId1 == ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D) || (msgId1 == ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E) || (msgId1 == ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F)) {
                // The saved preference is used here, not the strideType field, so heart-rate-only
                // setups (types 1 and 14) count as connected when any heart-rate frame arrives.
                if (strideTypeSauve == 1  || strideTypeSauve == 14) {
                    strideConnected = true;
                }
                if (bDisplay) {
                    if (response.isExtended ()) {
                        var idfromext = response.getDeviceIDfromExt ();
                        Console.Write ("Chan ID(" +
                    idfromext.deviceNumber + "," +
                    idfromext.deviceTypeID + "," +
                    idfromext.transmissionTypeID + ") - ");
                    }
                    
                    if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D))
                        Console.Write ("Rx:(" + response.antChannel + "): \n");
                    else if ((response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F) || (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E))
                        Console.Write ("Acked Rx:(" + response.antChannel + "): ");
                    else
                        Console.Write ("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel + "): ");
                    
                }
                // There is no page check, so any data frame on this channel overwrites valeurHR.
                // Byte 7 = 72 sets 72.
                valeurHR = response.getDataPayload () [7];
            }
            else
                Debug.Log ("Unknown Message " + response.responseID);
        } catch (Exception ex) {
            Debug.Log ("Channel response processing failed with exception: " + ex.Message);
        }
    }
    /// <summary>
    /// Device-level messages. It logs the version string and the reset reason, unassigns channel0
    /// when a close request hits a channel that is already closed, and logs configuration failures
    /// reported for the listed commands.
    /// </summary>
    public void DeviceResponse(ANT_Response response)
    {
        switch (response.responseID)
        {
            case ((byte)ANT_ReferenceLibrary.ANTMessageID.VERSION_0x3E):
                {
                    Debug.Log("VERSION: " + new ASCIIEncoding().GetString(response.messageContents));
                    break;
                }
            case ((byte)ANT_ReferenceLibrary.ANTMessageID.STARTUP_MESG_0x6F):
                {
                    Console.Write("RESET Complete, reason: ");

                    // Only the values listed below are named. Any other value logs nothing after
                    // the console prefix.
                    int startupMessage = response.messageContents[0];

                    if (startupMessage == 0x00)                     // 0000 0000	// RESET_POR
                    {
                        Debug.Log("RESET_POR");
                    }
                    else if (startupMessage == 0x01)                // 0000 0001	// RESET_RST
                    {
                        Debug.Log("RESET_RST");
                    }
                    else if (startupMessage == 0x02)                // 0000 0010    // RESET_WDT
                    {
                        Debug.Log("RESET_WDT");
                    }
                    else if (startupMessage == 0x20)                // 0010 0000	// RESET_CMD
                    {
                        Debug.Log("RESET_CMD");
                    }
                    else if (startupMessage == 0x40)                // 0100 0000    // RESET_SYNC
                    {
                        Debug.Log("RESET_SYNC");
                    }
                    else if (startupMessage == 0x80)                // 1000 0000	// RESET_SUSPEND
                    {
                        Debug.Log("RESET_SUSPEND");
                    }

                    break;
                }
            case ((byte)ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40):
                {
                    // getMessageID gives the command this response answers, and the event code
                    // tells whether that command worked.
                    switch (response.getMessageID())
                    {
                        case ANT_ReferenceLibrary.ANTMessageID.CLOSE_CHANNEL_0x4C:
                            {
                                // This allows us to resume no matter when the close channel message is sent, 
                                // though in theory it should only be sent to a closed channel when the open_rx_scan_channel is used.
                                if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.CHANNEL_IN_WRONG_STATE_0x15)
                                {
                                   Debug.Log("Channel is already closed");
                                    Debug.Log("Unassigning Channel...");
                                    // Unassigns channel0 even when the close request was meant for
                                    // the heart-rate channel, since only channel0 is checked here.
                                    if (channel0.unassignChannel(500))
                                    {
                                    Debug.Log("Unassigned Channel");
                                       Debug.Log("Press enter to exit");
                                        bDone = true;
                                    }

                                }
                                break;
                            }
                        case ANT_ReferenceLibrary.ANTMessageID.UNASSIGN_CHANNEL_0x41:
                        case ANT_ReferenceLibrary.ANTMessageID.ASSIGN_CHANNEL_0x42:
                        case ANT_ReferenceLibrary.ANTMessageID.CHANNEL_MESG_PERIOD_0x43:
                        case ANT_ReferenceLibrary.ANTMessageID.CHANNEL_RADIO_FREQ_0x45:
                        case ANT_ReferenceLibrary.ANTMessageID.NETWORK_KEY_0x46:
                        case ANT_ReferenceLibrary.ANTMessageID.OPEN_CHANNEL_0x4B:
                        case ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51:
                            {
                                // Any code other than NO_EVENTS is logged and the method returns.
                                // Success falls through to the outer break.
                                if (response.getChannelEventCode() != ANT_ReferenceLibrary.ANTEventID.NO_EVENTS_0x00)
                                {
                                    Debug.Log(string.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                                    return;
                                }
                                break;
                            }
                        case ANT_ReferenceLibrary.ANTMessageID.RX_EXT_MESGS_ENABLE_0x66:
                            {
                                // Each of the three outcomes for enabling extended messages is
                                // logged and then returns.
                                if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.INVALID_MESSAGE_0x28)
                                {
                                    Debug.Log("Extended messages not supported in this ANT product");
                                    return;
                                }
                                else if (response.getChannelEventCode() != ANT_ReferenceLibrary.ANTEventID.NO_EVENTS_0x00)
                                {
                                    Debug.Log(string.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                                    return;
                                }
                                else
                                {
                                    Debug.Log("Extended messages enabled");
                                    return;
                                }
                            }
                        case ANT_ReferenceLibrary.ANTMessageID.REQUEST_0x4D:
                            {
                                if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.INVALID_MESSAGE_0x28)
                                {
                                    Debug.Log("Requested message not supported in this ANT product");
                                    return;
                                }
                                break;
                            }
                        default:
                            {
                                Debug.Log("Unhandled response " + (response.getChannelEventCode() + " to message ") + response.getMessageID());
                                break;
                            }
                    }//Check type of response
                    break;
                }
        }
    }

    /// <summary>
    /// Configures the radio in a fixed order: reset, network key and assignment of channel0, then
    /// channel ID, frequency, period and open for the branch that matches strideType. With HRActive
    /// 1 the same sequence follows on the heart-rate channel. Each step throws on failure, which
    /// leaves the later steps undone.
    /// </summary>
    void ConfigureANT()
    {

        //Reset system
        device0.ResetSystem();
        // scanner runs on the main thread, so the game stalls for these 500 ms.
        Thread.Sleep(500); //Wait for a bit after reset

        //Set network key
        if (device0.setNetworkKey(USER_NETWORK_NUM, USER_NETWORK_KEY, 500))
        {
            Debug.Log("Network key set");
        }
        else
        {
            // The exception propagates out of scanner, since nothing there catches it.
            throw new Exception("Error configuring network key");
        }
        // Assign as slave channel
        Debug.Log("Assigning channel...");
        // Uses the channelType that scanner set before calling Init1.
        if (channel0.assignChannel(channelType, USER_NETWORK_NUM, 500))
        {
            Debug.Log("Channel assigned");
        }
        else
        {
            throw new Exception("Error assigning channel");
        }

        // Set channel Id
        Debug.Log("Setting Channel ID...");

        if (strideType == 8)  // trainer elite d'abord
        {
            // As with ANTPowerId, the key has the client id appended when the Windows client is
            // logged in, and the default is 0.
            if (Preferences.Instance.windowsClientLoggedIn)
                numIDFEC = PlayerPrefs.GetInt("ANTFECId" + Preferences.Instance.tordalorClientId, 0);
            else
                numIDFEC = PlayerPrefs.GetInt("ANTFECId", 0);
            // The type 8 channel ID uses numIDFEC with the literal 17, while USER_DEVICETYPE is
            // used only by type 5.
            if (channel0.setChannelID((ushort)numIDFEC, false, 17, USER_TRANSTYPE, 500))
            {
                Debug.Log("Channel ID set");
            }
            else
            {
                throw new Exception("Error configuring Channel ID");
            }
            //Set channel RF frequency
            Debug.Log("Setting Radio Frequency...");
                    // Same frequency as the other branches, so all channels share USER_RADIOFREQ.
                    if (channel0.setChannelFreq(USER_RADIOFREQ, 500))
                    {
                       Debug.Log("Radio Frequency set");
                    }
                    else
                    {
                        throw new Exception("Error configuring Radio Frequency");
                    }

            //Set Channel Period
            Debug.Log("Setting Channel Period...");
            // Each branch passes its own period: 8192 for type 8, USER_CHANNELPERIOD for type 5,
            // 8134 for type 0 and 8070 for heart rate.
            if (channel0.setChannelPeriod(8192, 500))
            {
                Debug.Log("Channel Period set");
            }
            else
            {
                throw new Exception("Error configuring Channel Period");
            }

            //Open channel
            Debug.Log("Opening channel...");
            // Set before the open and cleared again if the open fails, so it stays true only after
            // a successful open.
            bBroadcasting = true;
            if (channel0.openChannel(500))
            {
                Debug.Log("Channel opened");
            }
            else
            {
                bBroadcasting = false;
                throw new Exception("Error opening channel");
            }
        }



        // Type 5 takes its device number from ANTPowerId, which resetValues loaded.
        if (strideType == 5) // trainer ANT classique
        {
            if (channel0.setChannelID((ushort)ANTPowerId, false, USER_DEVICETYPE, USER_TRANSTYPE, 500))
            {
                Debug.Log("Channel ID set");
            }
            else
            {
                throw new Exception("Error configuring Channel ID");
            }
            //Set channel RF frequency
            Debug.Log("Setting Radio Frequency...");
            if (channel0.setChannelFreq(USER_RADIOFREQ, 500))
            {
                Debug.Log("Radio Frequency set");
            }
            else
            {
                throw new Exception("Error configuring Radio Frequency");
            }
            //Set Channel Period
            Debug.Log("Setting Channel Period...");
            if (channel0.setChannelPeriod(USER_CHANNELPERIOD, 500))
            {
                Debug.Log("Channel Period set");
            }
            else
            {
                throw new Exception("Error configuring Channel Period");
            }

            //Open channel
            Debug.Log("Opening channel...");
            bBroadcasting = true;
            if (channel0.openChannel(500))
            {
                Debug.Log("Channel opened");
            }
            else
            {
                bBroadcasting = false;
                throw new Exception("Error opening channel");
            }
        } // fin trainer classique

        if (strideType == 0)                   // footpod
        {
            Debug.Log("StrideType Footpod");

            // numIdStride is 0 after resetValues, so this ID carries device number 0.
            if (channel0.setChannelID((ushort)numIdStride, false, 124, USER_TRANSTYPE, 500))
            {
                Debug.Log("Channel ID set");
            }
            else
            {
                throw new Exception("Error configuring Channel ID");
            }
            //Set channel RF frequency
            Debug.Log("Setting Radio Frequency...");
            if (channel0.setChannelFreq(USER_RADIOFREQ, 500))
            {
                Debug.Log("Radio Frequency set");
            }
            else
            {
                throw new Exception("Error configuring Radio Frequency");
            }
            //Set Channel Period
            Debug.Log("Setting Channel Period...");
            // A failure here throws before bBroadcasting is set, so it stays as it was.
            if (channel0.setChannelPeriod(8134, 500))
            {
                Debug.Log("Channel Period set");
            }
            else
            {
                throw new Exception("Error configuring Channel Period");
            }

            //Open channel
            Debug.Log("Opening channel...");
            bBroadcasting = true;
            if (channel0.openChannel(500))
            {
                Debug.Log("Channel opened");
            }
            else
            {
                bBroadcasting = false;
                throw new Exception("Error opening channel");
            }
        }                         // Fin Footpod ant+

        // Start HeartrateMonitor Tracking
        if (PlayerPrefs.GetInt("HRActive", 0) == 1)
        {

            // Assigned with the same channelType and network number as channel0.
            if (channelHeartRate1.assignChannel(channelType, USER_NETWORK_NUM, 500))
            {
               Debug.Log("Channel assigned");
            }
            else
            {
                throw new Exception("Error assigning channel");
            }

            // Set channel Id
           Debug.Log("Setting Channel ID...");

            // numIdHR is 0 after resetValues, so the heart-rate ID carries device number 0.
            if (channelHeartRate1.setChannelID((ushort)numIdHR, false, 120, USER_TRANSTYPE, 500))
            {
               Debug.Log("Channel ID set");
            }
            else
            {
                throw new Exception("Error configuring Channel ID");
            }
            //Set channel RF frequency
         Debug.Log("Setting Radio Frequency...");
            if (channelHeartRate1.setChannelFreq(USER_RADIOFREQ, 500))
            {
             Debug.Log("Radio Frequency set");
            }
            else
            {
                throw new Exception("Error configuring Radio Frequency");
            }
            //Set Channel Period
            Debug.Log("Setting Channel Period...");
            if (channelHeartRate1.setChannelPeriod(8070, 500))
            {
             Debug.Log("Channel Period set");
            }
            else
            {
                throw new Exception("Error configuring Channel Period");
            }

            //Open channel
            Debug.Log("Opening channel...");
            // One bBroadcasting flag covers both channel0 and the heart-rate channel, so a failed
            // heart-rate open clears it for both.
            bBroadcasting = true;
            if (channelHeartRate1.openChannel(500))
            {
               Debug.Log("ChannelHR opened");
            }
            else
            {
                bBroadcasting = false;
                throw new Exception("Error opening channel");
            }
        }
    }// End HeartrateMonitor Tracking

}
