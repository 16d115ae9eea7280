using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

// ANT Managed Library
using ANT_Managed_Library;

public class ANT_Mobile_Stride_HR : MonoBehaviour
{

	AndroidJavaClass jcReceveur;
	AndroidJavaObject receveur;
	AndroidJavaClass jcActivite;

    [DllImport("VisualBGLibExe")]
    private static extern void wstartBandService();
    [DllImport("VisualBGLibExe")]
    private static extern void wstopBandService();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwStrideConnected();
    [DllImport("VisualBGLibExe")]
    private static extern float getwvaleurSpeed();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurCad();
    [DllImport("VisualBGLibExe")]
    private static extern void wcreateInstance(int strideType,string btleAddress);
	float periodForResistanceUpdate = 1f;
    [DllImport("VisualBGLibExe")]
    private static extern void wresetDst();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurDirection();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurMoonRunJump();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurMoonRunSquats();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurMoonRunRTurn();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurMoonRunLTurn();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwmoonRunTrouve();
    [DllImport("VisualBGLibExe")]
    private static extern IntPtr getwCommentaire();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwEtat();
    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwBlueGigaDeviceFound();

	[DllImport("VisualBGLibExe")]
	private static extern Int32 setwvaleurResistanceTrainer(int val);

    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwStrideType();

    [DllImport("VisualBGLibExe")]
    private static extern Int32 getwvaleurHR();


	public int valeurHR=0;
	public int valeurCad=0;
	public int valeurSteps=0;
	public int valeurDirection=0; 
	public int valeurMoonRunJump=0;
	public int valeurMoonRunSquats=0;
	public int valeurMoonRunRTurn=0;
	public int valeurMoonRunLTurn=0;
	public int jumpMoonTemp=0;
	public int squatMoonTemp=0;
	public int lturnMoonTemp=0;
	public int rturnMoonTemp=0;
    public bool moonRunTrouve = false;
	public bool moonRunInitialise = false;
	public bool cadAlreadyPositive=false;
	public float valeurSpeed=0;
	public int valeurkcal=0;
	public float valeurdst=0.0f;
	public int nbJump = 0;
	public int nbReverse = 0;
	private AndroidJavaObject playerActivityContext = null;

	private int id;

    public int numIDFEC = 0;
    public int numIdHR = 0;
    public int numIdStride = 0;

    public int strideTrouve = 0;

    public int strideType = 0;
    // The saved strideType preference, read in Start for the heart-rate handler, which runs on the
    // radio library's thread.
    int strideTypeSauve;

    public Text textHR;
    public Text textCad;
    public Text textSpeed;
    public Text textDst;
    public Text textSteps;
    public Text textKcal;

    public String xiaomiMI1Adress = "";
    public String xiaomiMI2Adress = "";
    public String garminAdress = "";
    public String btleFootpodAdress = "";
    public String btlePowerAdress = "";
    public String btleGeneralAdress = "";
    public String btleFTMSBike = "";
    public String btleFTMSTreadmill = "";

    public int ANTPowerId = 0;

	public bool razDepartEffectue = false;

    bool searchingStride = false;

	string macAdress = "";

	bool appLancee=false;

	public bool strideConnected=false;
	public bool ordreSynchroDepartEnvoye=false;

	public bool infoMoonRunUpsideDownDone =false;

	public bool otherSensorExist = false;

	public SensorManager sensor;

    public string wcommentaire;
    public int wstate;

	float timeSinceLastResistance;

	public MoveOnPath3 mop;

	public float defaultResitanceTrainer = 0.0f;
	public float defaultMaxResitanceTrainer = 80.0f;
	public float defaultMinResitanceTrainer = 0.0f;

    byte USER_ANT_CHANNEL = 0;
	readonly ushort USER_DEVICENUM = 0;		    // Device number; 0 for pairing
	readonly byte USER_TRANSTYPE = 5;		    // Transmission type; 0 for pairing ... `5 for ANT+
	readonly byte USER_NETWORK_NUM = 0;		    // The network key is assigned to this network number
	readonly byte USER_ANT_CHANNEL_HeartRate1 = 2;
	readonly byte USER_DEVICETYPE = 11;
	readonly byte USER_RADIOFREQ = 57;			// RF Frequency + 2400 MHz
    readonly ushort USER_CHANNELPERIOD = 8182;		// Channel Period
    readonly byte[] USER_NETWORK_KEY = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
	readonly byte CHANNEL_TYPE_INVALID = 0x02;  // Invalid channel type


    ANT_Device device0;
    private ANT_Channel channel0;
    private ANT_Channel channelHeartRate1;


    ANT_ReferenceLibrary.ChannelType channelType = ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00;

    public ANT_ChannelID chanID = new ANT_ChannelID();
    public ANT_Response respID = new ANT_Response();


	byte[] txBuffer = new byte[8];
    bool bDone = false;
    bool bDisplay = true;
    bool bBroadcasting = false;
    int iIndex = 0;

	bool moonRunSpeedAdjusted=false;

	public void playWithoutSensor(){
		shutDownDevice();
		strideType =11;
		strideConnected=true;
		valeurSpeed=2.777f;
	}

	/// Sets the trainer resistance value
	/// <summary>
	/// Sets the trainer resistance value.
	/// </summary>
	/// <param name="f">Resistance modification.</param>
	public void setTrainerResistanceValue(float f){
		if(!otherSensorExist){
			if(strideType == 8){
				if(channel0 != null){
					byte[] txBuffer= new byte [8];
					txBuffer[0]=0x30;
					for(int i=1;i<=6;i++){
						txBuffer[i] = 0x00;
					}
					// caution: unit is 0.5% !
					txBuffer[7] = ((byte) Mathf.RoundToInt(2f * (Mathf.Min(defaultMaxResitanceTrainer, Mathf.Max(defaultMinResitanceTrainer , defaultResitanceTrainer + f)))));
					channel0.sendAcknowledgedData(txBuffer);
				}
			}
			if(strideType == 9){
				setwvaleurResistanceTrainer( Mathf.RoundToInt(Mathf.Min(defaultMaxResitanceTrainer, Mathf.Max(defaultMinResitanceTrainer , defaultResitanceTrainer + f))));
			}
		}
	}

	public IEnumerator _startSensorWinCoroutine(){
		myThread = new Thread(new ThreadStart(_startSensorWin));
		myThreadIsRunning = true;
		myThread.IsBackground = true;
		Debug.Log("Before start thread");
		myThread.Start();
		Debug.Log("After start thread");
		while(myThread.IsAlive){
			yield return null;
		}
	}

	private System.Collections.IEnumerator checkBLED112Stick(){
		yield return new WaitForSeconds(5);
		if(getwBlueGigaDeviceFound() == -1){
			wstopBandService();
			GameObject.Find("Interface").GetComponent<MainMenuControl>().showNoBLED112Panel();
		}
	}
    public void _startSensorWin()
    {
        if (strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10 || strideType == 13 || strideType == 1)
        {
            Debug.Log("Before create instance");
            switch (strideType)
            {
			case 1:
                wcreateInstance(1, xiaomiMI1Adress);
                break;
            case 4:
                wcreateInstance(4, btleFootpodAdress);
                break;
            case 6:
                wcreateInstance(6, btlePowerAdress);
                break;
            case 7:
			case 13:
                wcreateInstance(7, btleGeneralAdress);
                break;
            case 9:
                wcreateInstance(9, btleFTMSBike);
                break;
            case 10:
				wcreateInstance(10, btleFTMSTreadmill);
                break;
            }
            wresetDst();
            Debug.Log("Before start band service");
            wstartBandService();
            Debug.Log("Thread BLED finishhed");
        }
    }

	IEnumerator startBLEBikeTrainer(){
		setTrainerResistanceValue(0f);
		yield return new WaitForSeconds (0.1f);
	}

	private void Start()
	{
		appLancee = false;
		valeurSpeed = 0.0f;

		otherSensorExist = GameObject.FindGameObjectWithTag ("Sensor") != null;

		mop = GetComponent<MoveOnPath3>();

		defaultResitanceTrainer = PlayerPrefs.GetFloat("defaultResistanceTrainer",20.0f);
		defaultMaxResitanceTrainer = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer",60.0f);
		strideTypeSauve = PlayerPrefs.GetInt("strideType", 7);
		if(defaultMaxResitanceTrainer == defaultResitanceTrainer){
			defaultMinResitanceTrainer = defaultResitanceTrainer;
		}else{
			defaultMinResitanceTrainer = 0.0f;
		}

		if (!otherSensorExist) {
			moonRunTrouve = false;
			moonRunInitialise = false;
			numIdHR = 0;
			numIdStride = 0;


			try {
				strideType = PlayerPrefs.GetInt ("strideType", 7);
			} catch {
				strideType = 7;
			}
			try {
				xiaomiMI1Adress = PlayerPrefs.GetString("xiaomiMI1Adress");
			} catch {
				xiaomiMI1Adress = "";
			}
            try
            {
                xiaomiMI2Adress = PlayerPrefs.GetString("xiaomiMI2Adress");
            }
            catch
            {
                xiaomiMI2Adress = "";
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
		try {
			if(Preferences.Instance.windowsClientLoggedIn){
				ANTPowerId = PlayerPrefs.GetInt("ANTPowerId",0);
			}else{
				ANTPowerId = PlayerPrefs.GetInt("ANTPowerId",0);
			}
		} catch {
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
			btleFTMSBike = PlayerPrefs.GetString("btleFTMSBikeAdress","");
			btleFTMSTreadmill = PlayerPrefs.GetString("btleFTMSTreadmillAdress","");

            if (Preferences.Instance.windowsClientLoggedIn) {
                numIDFEC = PlayerPrefs.GetInt("ANTFECId", 0);
            } else {
                numIDFEC = PlayerPrefs.GetInt("ANTFECId", 0);
            }
			btleGeneralAdress = PlayerPrefs.GetString("btleGeneralAdress",SettingsScript.type7Comment);

            if (strideType == 0 || strideType == 5 || strideType == 8 || strideType == 12 || PlayerPrefs.GetInt("HRActive", 0) == 1)
            {
				try
				{
					if(ANT_Common.getNumDetectedUSBDevices() == 0){
						if(strideType != 0 && strideType != 5 && strideType != 8 && strideType != 12){
							GameObject.Find ("Interface").GetComponent<MainMenuControl> ().afficherInGameInfo ("No ANT+ USB stick detected for heart rate.");
						}else{
							GameObject.Find ("Interface").GetComponent<MainMenuControl> ().showNoANTUSBPanel ();
						}
					}
					channelType = ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00;
					Debug.Log("ANT Version : "+ANT_VersionInfo.getUnmanagedLibraryVersion());
					Init1();
					ConfigureANT();

					respID = device0.requestMessageAndResponse(0, ANT_ReferenceLibrary.RequestMessageID.CHANNEL_ID_0x51, 5000);
					Debug.Log("Debut reponse requete ID");

					Debug.Log("Fin reponse requete ID..");

					if(strideType == 8){
						setTrainerResistanceValue(0f);
					}
				}catch (Exception e) {
					Debug.Log("ANT+ setup failed: " + e.Message);
				}
            }


            if (strideType == 9) {
				Debug.Log ("Before set resistance value");
				StartCoroutine(startBLEBikeTrainer());
				Debug.Log ("After set resistance value");
			}

            if (strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10 || strideType == 13 || (strideType == 1 && PlayerPrefs.GetInt("HRActive", 0) == 0)) {
			Debug.Log ("Before start sensor");
				StartCoroutine(_startSensorWinCoroutine());
			Debug.Log("After start sensor");
			}
			if (strideType == 11) {
			GameObject.Find ("Interface").GetComponent<MainMenuControl> ().playWithoutSensorButtonClick ();
			}

			if(estBLE()){
				StartCoroutine(checkBLED112Stick());
			}
			if(strideType == 11){
				GameObject.Find("Interface").GetComponent<MainMenuControl>().playWithoutSensorButtonClick();
			}
		}
		else
        {
			sensor = GameObject.FindGameObjectWithTag("Sensor").GetComponent<SensorManager>();
			moonRunTrouve = sensor.moonRunTrouve;
            numIdHR = sensor.numIdHR;
            numIdStride = sensor.numIdStride;

            strideType = sensor.strideType;
        }
        textHR = GameObject.Find ("HRjl").GetComponent<Text>();
		textSpeed = GameObject.Find ("Speedjl").GetComponent<Text>();
		textCad = GameObject.Find ("Cadjl").GetComponent<Text>();
		textKcal = GameObject.Find ("Kcaltxtjl").GetComponent<Text>();
		textSteps = GameObject.Find ("Stepsttxtjl").GetComponent<Text>();
	}

	public bool estBLE(){
		return strideType!=0 && strideType!=3 && strideType!=5 && strideType!=8 && strideType != 11 && strideType != 12 && ! (strideType == 1 && PlayerPrefs.GetInt("HRActive", 0) != 0) && strideType!= 14;
	}

	private void FixedUpdate()
	{
		if (valeurCad > 1) {cadAlreadyPositive = true;}


		if (!mop) {
			mop = this.GetComponent<MoveOnPath3>();

		}

		if(!mop._niveau){
			mop._niveau = GameObject.Find("Interface").GetComponent<Niveau>();
		}



		if (otherSensorExist) {
			
			if (sensor) {


				if (sensor.moonRunTrouve) {

					if ((sensor.valeurMoonRunJump > valeurMoonRunJump) && this.gameObject.tag.Equals ("Player")) {
						this.GetComponent<PlayerExtras> ().onJump ();
					}
					if ((sensor.valeurMoonRunSquats > valeurMoonRunSquats) && this.gameObject.tag.Equals ("Player")) {
						this.GetComponent<PlayerExtras> ().onPetard ();
					}
					if (sensor.valeurMoonRunLTurn > valeurMoonRunLTurn) {
						if (valeurMoonRunRTurn > 0 || valeurMoonRunLTurn > 0) {
							if (this.gameObject.tag.Equals ("Player")) {
								this.GetComponent<PlayerExtras> ().moveLeft ();
							}
						}
					}
					if (sensor.valeurMoonRunRTurn > valeurMoonRunRTurn) {
						if (valeurMoonRunRTurn > 0 || valeurMoonRunLTurn > 0) {
							if (this.gameObject.tag.Equals ("Player")) {
								this.GetComponent<PlayerExtras> ().moveRight ();
							}
						}
					}
				}
				valeurDirection = sensor.valeurDirection;
				valeurMoonRunJump = sensor.valeurMoonRunJump;
				valeurMoonRunSquats = sensor.valeurMoonRunSquats;
				valeurMoonRunRTurn = sensor.valeurMoonRunRTurn;
				valeurMoonRunLTurn = sensor.valeurMoonRunLTurn;
				valeurHR = sensor.valeurHR;
				strideConnected = sensor.strideConnected;
                valeurCad = sensor.valeurCad;
                valeurSteps = sensor.valeurSteps;
                valeurSpeed = sensor.valeurSpeed;
                valeurkcal = sensor.valeurkcal;
                strideType = sensor.strideType;

				if(sensor.nbJump > nbJump && this.gameObject.tag.Equals("Player")){
					this.GetComponent<PlayerExtras>().onJump();
				}
				if(sensor.nbReverse > nbReverse && this.gameObject.tag.Equals("Player")){
					this.GetComponent<PlayerExtras>().onDemiTour();
				}

				nbJump = sensor.nbJump;
				nbReverse = sensor.nbReverse;
            }
        } else {
			if(strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10 || strideType == 13 || (strideType == 1 && PlayerPrefs.GetInt("HRActive",0)==0)){
				if(strideType == 7){
					strideType = getwStrideType();
				}
				if(strideType == 4  || strideType == 7){
					if (moonRunTrouve) {

						jumpMoonTemp = getwvaleurMoonRunJump();
						squatMoonTemp = getwvaleurMoonRunSquats();
						lturnMoonTemp = getwvaleurMoonRunLTurn();
						rturnMoonTemp = getwvaleurMoonRunRTurn();

						if ((jumpMoonTemp > valeurMoonRunJump) && this.gameObject.tag.Equals ("Player")) {
							this.GetComponent<PlayerExtras> ().onJump ();
						}
						if ((squatMoonTemp > valeurMoonRunSquats) && this.gameObject.tag.Equals ("Player")) {
							this.GetComponent<PlayerExtras> ().onPetard ();
						}
						if (rturnMoonTemp > valeurMoonRunRTurn && PlayerPrefs.GetInt ("MoonRunTurns", 0) == 1 && this.gameObject.tag.Equals ("Player")) {							
							this.GetComponent<PlayerExtras> ().moveRight ();
						}
						if (lturnMoonTemp>valeurMoonRunLTurn && PlayerPrefs.GetInt ("MoonRunTurns", 0) == 1 && this.gameObject.tag.Equals ("Player")) {
							this.GetComponent<PlayerExtras> ().moveLeft ();
						}
						valeurMoonRunJump = jumpMoonTemp;
						valeurMoonRunSquats = squatMoonTemp;
						valeurMoonRunLTurn = lturnMoonTemp;
						valeurMoonRunRTurn = rturnMoonTemp;

					}
				}

                try
                {
					if(strideType != 1){
						valeurSpeed = getwvaleurSpeed();
					}


					int hr = getwvaleurHR();
					if(hr > 0){
						valeurHR = hr;	
					}
                    

                    valeurCad = getwvaleurCad();

					strideConnected = getwStrideConnected()==1;
					moonRunTrouve = getwmoonRunTrouve()==1;
					valeurDirection = getwvaleurDirection();

					int etat = getwEtat();
					if(etat != wstate){
						wstate = etat;
						Debug.Log("BGLib new state : "+wstate);
					}
					string commentaire = Marshal.PtrToStringAnsi(getwCommentaire());
					if(commentaire != null && !commentaire.Equals(wcommentaire)){
						wcommentaire = commentaire;
						Debug.Log ("BGLib commentaire : "+wcommentaire);
					}


                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
		}
		if(!razDepartEffectue || !ordreSynchroDepartEnvoye){
			if((mop != null) && (mop._niveau != null)){

				if((valeurSpeed > 0 || (valeurHR > 0 && (strideType == 1 || strideType == 14))) && ((PhotonNetwork.isMasterClient) || (!RetainedUserPicksScript.Instance.multiplayerGame)) 
					|| ((mop._niveau.force_depart) && (!mop._niveau.footpodConnected)) ){
					if(RetainedUserPicksScript.Instance.multiplayerGame && PhotonNetwork.isMasterClient && !ordreSynchroDepartEnvoye){
						mop._niveau.onFootpodConnected();
						ordreSynchroDepartEnvoye = true;
					}

					if(!RetainedUserPicksScript.Instance.multiplayerGame ||
						((mop._niveau.force_depart) && (!mop._niveau.footpodConnected)) ){
						mop._niveau.onFootpodConnected();
						razDepartEffectue = true;
						ordreSynchroDepartEnvoye = true;
					}

				}
			}
		}

		if(strideType == 8 || strideType == 9){
			if(strideConnected){
				float correction = 0f;
				timeSinceLastResistance += Time.deltaTime;
				if(timeSinceLastResistance > periodForResistanceUpdate){
					timeSinceLastResistance = 0;
					if (mop.pente >= 0)
					{
						correction = (mop.pente / 60.0f) * (defaultMaxResitanceTrainer - defaultResitanceTrainer);
					}
					else
					{
						correction = (mop.pente / 60.0f) *  (defaultResitanceTrainer - defaultMinResitanceTrainer) ;
					}
					correction = Mathf.Clamp(correction,-defaultResitanceTrainer, defaultMaxResitanceTrainer-defaultResitanceTrainer);
					setTrainerResistanceValue(correction);
				}

			}
		}

		if (!moonRunSpeedAdjusted && strideType != 7) {
			moonRunSpeedAdjusted = true;
			if (strideType == 4) {
				if (mop._niveau.distanceTour < 2000f && mop._niveau.distanceTour > 1000f) {
					mop._niveau.reduceAISpeed (1.1857144f);
				}
				if (mop._niveau.distanceTour < 500f) {
					mop._niveau.reduceAISpeed (1.6666666f);
				}
				if (mop._niveau.distanceTour < 4000f && mop._niveau.distanceTour > 2000f) {
					mop._niveau.reduceAISpeed (1.1076922f);
				}
				Debug.Log ("Running AI speed adjusted");
			}
		}
        if (Preferences.Instance.ridingMode)
        {
            valeurdst += valeurSpeed*2.5f * Time.deltaTime;
        }
        else
        {
            valeurdst += valeurSpeed * Time.deltaTime;
        }
	}


    void Update()
    {
        if (textHR != null)
        {
			textHR.text = valeurHR.ToString();
        }
		if (textCad != null)
		{
			textCad.text = valeurCad.ToString();
		}
        if (textSpeed != null)
        {
			float vitesseAff;
			if (strideType  == 5 || strideType  == 6 || strideType  == 8 || strideType  == 9) {
				float puissance = Preferences.speedToPower(valeurSpeed);
				textSpeed.text = Mathf.RoundToInt(puissance).ToString ();

			} else {
				if (strideType == 11 && Preferences.Instance.ridingMode) {
					float puissance = Preferences.speedToPower (valeurSpeed);
					textSpeed.text = Mathf.RoundToInt (puissance).ToString ();
				} else {
					if (strideType == 1 && Preferences.Instance.ridingMode) {
						float puissance = Preferences.speedToPower (valeurSpeed);
						textSpeed.text = Mathf.RoundToInt (puissance).ToString ();
					} else {
						if (strideType == 14 && Preferences.Instance.ridingMode) {
							float puissance = Preferences.speedToPower (valeurSpeed);
							textSpeed.text = Mathf.RoundToInt (puissance).ToString ();
						} else {
							if (strideType == 12) {
								vitesseAff = Mathf.Round(36.0f * valeurSpeed * 2.5f) / 10.0f;  
							} else {
								vitesseAff = Mathf.Round(36.0f * valeurSpeed) / 10.0f;  
							}
							if (vitesseAff.ToString ().Length > 4) {
								textSpeed.text = vitesseAff.ToString ().Substring (0, 4).Replace (',', '.');
							} else {
								textSpeed.text = vitesseAff.ToString ().Replace (',', '.');
							}
						}
					}
				}
			}
		} else {
			textSpeed = GameObject.Find ("Speedjl").GetComponent<Text> ();
		}


		if (textDst != null) {
			textDst.text = Mathf.Floor(valeurdst/1000.0f).ToString () + "." + ( Mathf.Floor(100.0f*(valeurdst/1000.0f - Mathf.Floor(valeurdst/1000.0f))) < 10.0f ? "0":"")+Mathf.Floor(100.0f*(valeurdst/1000.0f - Mathf.Floor(valeurdst/1000.0f))).ToString();
		}

		if (textKcal != null && valeurkcal>0) {
			textKcal.text = valeurkcal.ToString ();
		}

        if (textSteps != null)
        {
            textSteps.text = valeurSteps.ToString();
        }
    }

    public void shutDownDevice()
    {
		if (!otherSensorExist) {
			if (strideType == 0 || strideType == 5 || strideType == 8 || strideType == 12 || (PlayerPrefs.GetInt ("HRActive", 0) == 1)) {

				try {
					bBroadcasting = false;
					ANT_Device.shutdownDeviceInstance (ref device0);
				} catch (Exception ex) {
					throw new Exception ("Demo failed: " + ex.Message + Environment.NewLine);
				}
			}

			if (strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10 || strideType == 13 || (strideType == 1 && PlayerPrefs.GetInt ("HRActive", 0) == 0)) {
			
				myThreadIsRunning = false;
				wstopBandService ();
				if(myThread != null && myThread.IsAlive){
					try{
						myThread.Abort();
						myThread = null;
					}catch{
						Debug.Log("Unable to stop thread BGLib");
					}
				}
			}
		
		}
	}

    public void OnDestroy()
    {
        shutDownDevice();
    }

	private Thread myThread = null;
	private bool myThreadIsRunning;

    #region Initialize Device and Channel

    public void Init1()
    {
        device0 = new ANT_Device();
        device0.deviceResponse += new ANT_Device.dDeviceResponseHandler(DeviceResponse);

        channel0 = device0.getChannel(USER_ANT_CHANNEL);

        bool bSearchingFreeChannel = true;

        while (bSearchingFreeChannel == true && USER_ANT_CHANNEL < ((device0.getNumChannels() - 1)))
        {
            try
            {
                ANT_ChannelStatus stat = channel0.requestStatus(5);
                switch (stat.BasicStatus)
                {
                    case ANT_ReferenceLibrary.BasicChannelStatusCode.UNASSIGNED_0x0: // unassigned use this channel
                        bSearchingFreeChannel = false;
                        Debug.Log("ANT channel " + USER_ANT_CHANNEL + " is free.");
                        break;
                    default: // already in use keep going
                        USER_ANT_CHANNEL++;
                        if (USER_ANT_CHANNEL == USER_ANT_CHANNEL_HeartRate1)
                        {
                            USER_ANT_CHANNEL++;
                        }
                        channel0 = device0.getChannel(USER_ANT_CHANNEL);
                        break;
                }
            }
            catch
            {
                Debug.Log("Unable to know if ANT channel " + USER_ANT_CHANNEL + " is ok...");
                bSearchingFreeChannel = false;
            }
        }
        if (strideType == 5)
        {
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
        if (PlayerPrefs.GetInt("HRActive", 0) == 1)
        {
            channelHeartRate1 = device0.getChannel(USER_ANT_CHANNEL_HeartRate1);

            channelHeartRate1.channelResponse += new dChannelResponseHandler(HeartRateResponse1);
        }


    }

    #endregion Initialize Device and Channel

	public void FECResponse(ANT_Response response)
	{
		try
		{
			switch ((ANT_ReferenceLibrary.ANTMessageID)response.responseID)
			{
			case ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40:
				switch (response.getChannelEventCode())
				{
				case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
					++txBuffer[0];
					if (bBroadcasting)
					{
						channel0.sendBroadcastData(txBuffer);
						if (bDisplay)
						{
							Debug.Log("Tx: (" + response.antChannel + ")" + BitConverter.ToString(txBuffer));
						}
					}
					else
					{
						String[] sChar = new String[] { "|", "/", "_", "\\" };
						Console.Write("Tx: " + sChar[iIndex++] + "\r");
						iIndex &= 0x3;
					}
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
					Debug.Log("Search Timeout");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
					Debug.Log("Rx Fail");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
					Debug.Log("Burst receive has failed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
					Debug.Log("Transfer Completed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
					Debug.Log("Transfer Failed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
					Debug.Log("Channel Closed");
					Debug.Log("Unassigning Channel...");
					if (channel0.unassignChannel(500))
					{
						Debug.Log("Unassigned Channel");
						Debug.Log("Press enter to exit");
						bDone = true;
					}
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
					Debug.Log("Go to Search");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
					Debug.Log("Channel Collision");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
					Debug.Log("Burst Started");
					break;

				default:
					Debug.Log("Unhandled Channel Event " + response.getChannelEventCode());
					break;
				}
				break;

			case ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E:
			case ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F:
			case ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F:
				if (bDisplay)
				{
					if (response.isExtended())
					{
						ANT_ChannelID devID = response.getDeviceIDfromExt();
						Console.Write("Chan ID(" + devID.deviceNumber + "," + devID.deviceTypeID + "," + devID.transmissionTypeID + ") - ");
					}

					if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D)
					{
						Console.Write("Rx:(" + response.antChannel + "): \n");
					}
					else if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E)
					{
						Console.Write("Acked Rx:(" + response.antChannel + "): ");
					}
					else
					{
						Console.Write("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel + "): ");
					}

					if ((response.getDataPayload()[0] >= 0x14) && (response.getDataPayload()[0] <= 0x18) && strideType == 8)
					{
						int accPower = response.getDataPayload()[5] + response.getDataPayload()[6] * 256;
						strideConnected = true;
						valeurSpeed = Preferences.powerToSpeed(accPower) / 3.6f;
						valeurCad = response.getDataPayload()[2];
					}

					//GTR
					if ((response.getDataPayload()[0] == 0x19) && strideType == 8)
					{

						int freqValue = response.getDataPayload()[5] + (response.getDataPayload()[6] & 0x0F) * 256;

						Debug.Log("Frequence : " + freqValue);
						if (freqValue > 3000)
						{
							freqValue = 0;
						}
						strideConnected = true;
							
						valeurSpeed = Preferences.powerToSpeed(freqValue) / 3.6f;
						valeurCad = response.getDataPayload()[2];
					}
				}
				else
				{

					if ((response.getDataPayload()[0] >= 0x14) && (response.getDataPayload()[0] <= 0x18) && strideType == 8)
					{
						int accPower = response.getDataPayload()[5] + response.getDataPayload()[6] * 256;
						strideConnected = true;
						valeurSpeed = Preferences.powerToSpeed(accPower) / 3.6f;
						valeurCad = response.getDataPayload()[2];
					}

					//GTR
					if ((response.getDataPayload()[0] == 0x19) && strideType == 8)
					{
						int freqValue = response.getDataPayload()[5] + (response.getDataPayload()[6] & 0x0F) * 256;
						Debug.Log("Frequence : " + freqValue);
						if (freqValue > 3000)
						{
							freqValue = 0;
						}
							
						strideConnected = true;
							
						valeurSpeed = Preferences.powerToSpeed(freqValue) / 3.6f;
						valeurCad = response.getDataPayload()[2];
					}
				}
				break;
			default:
				Debug.Log("Unknown Message " + response.responseID);
				break;
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Channel response processing failed with exception: " + ex.Message);
		}
	}

public void ChannelResponse(ANT_Response response)
	{
		try {
			switch ((ANT_ReferenceLibrary.ANTMessageID)response.responseID) {
			case ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40:
				switch (response.getChannelEventCode ()) {
				case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
					++txBuffer [0];
					if (bBroadcasting) {
						channel0.sendBroadcastData (txBuffer);
						if (bDisplay) {
							Debug.Log ("Tx: (" + response.antChannel + ")" + BitConverter.ToString (txBuffer));
						}
					} else {
						String[] sChar = new String[] { "|", "/", "_", "\\" };
						Console.Write ("Tx: " + sChar [iIndex++] + "\r");
						iIndex &= 0x3;
					}
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
					Debug.Log ("Search Timeout");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
					Debug.Log ("Rx Fail");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
					Debug.Log ("Burst receive has failed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
					Debug.Log ("Transfer Completed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
					Debug.Log ("Transfer Failed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
					Debug.Log ("Channel Closed");
					Debug.Log ("Unassigning Channel...");
					if (channel0.unassignChannel (500)) {
						Debug.Log ("Unassigned Channel");
						Debug.Log ("Press enter to exit");
						bDone = true;
					}
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
					Debug.Log ("Go to Search");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
					Debug.Log ("Channel Collision");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
					Debug.Log ("Burst Started");
					break;

				default:
					Debug.Log ("Unhandled Channel Event " + response.getChannelEventCode ());
					break;
				}
				break;

			case ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E:
			case ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F:
			case ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F:
				if (bDisplay) {
					if (response.isExtended ()) {
						ANT_ChannelID devID = response.getDeviceIDfromExt ();
						Console.Write ("Chan ID(" + devID.deviceNumber + "," + devID.deviceTypeID + "," + devID.transmissionTypeID + ") - ");
					}

					if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D) {
						Console.Write ("Rx:(" + response.antChannel + "): \n");
					} else if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E) {
						Console.Write ("Acked Rx:(" + response.antChannel + "): ");
					} else {
						Console.Write ("Burst(" + response.getBurstSequenceNumber ().ToString ("X2") + ") Rx:(" + response.antChannel + "): ");
					}

					int instantaneousPower = response.getDataPayload () [6] + response.getDataPayload () [7] * 256;
					if ((response.getDataPayload () [0] == 0x10) && strideType == 5) {
						strideConnected = true;
						valeurSpeed = Preferences.powerToSpeed (instantaneousPower) / 3.6f;
						valeurCad = response.getDataPayload () [3];

					}

				} else {

					int instantaneousPower = response.getDataPayload () [6] + response.getDataPayload () [7] * 256;
					if ((response.getDataPayload () [0] == 0x10) && strideType == 5) {
						strideConnected = true;
						valeurSpeed = Preferences.powerToSpeed (instantaneousPower) / 3.6f;
						valeurCad = response.getDataPayload () [3];
					}

				}
				break;
			default:
				Debug.Log ("Unknown Message " + response.responseID);
				break;
			}
		} catch (Exception ex) {
			Debug.Log("Channel response processing failed with exception: " + ex.Message);
		}
	}

	public void FootpodResponse(ANT_Response response)
	{
		try
		{
			switch ((ANT_ReferenceLibrary.ANTMessageID)response.responseID)
			{
			case ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40:
				switch (response.getChannelEventCode())
				{
				case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
					++txBuffer[0];
					if (bBroadcasting)
					{
						channel0.sendBroadcastData(txBuffer);
						if (bDisplay)
						{
							Debug.Log("Tx: (" + response.antChannel + ")" + BitConverter.ToString(txBuffer));
						}
					}
					else
					{
						String[] sChar = new String[] { "|", "/", "_", "\\" };
						Debug.Log("Tx: " + sChar[iIndex++] + "\r");
						iIndex &= 0x3;
					}
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
					Debug.Log("Search Timeout");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
					Debug.Log("Rx Fail");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
					Debug.Log("Burst receive has failed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
					Debug.Log("Transfer Completed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
					Debug.Log("Transfer Failed");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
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

				case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
					Debug.Log("Go to Search");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
					Debug.Log("Channel Collision");
					break;

				case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
					Debug.Log("Burst Started");
					break;

				default:
					Debug.Log("Unhandled Channel Event " + response.getChannelEventCode());
					break;
				}
				break;

			case ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E:
			case ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F:
			case ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F:
				if (bDisplay) {
					if (response.isExtended ()) {
						ANT_ChannelID devID = response.getDeviceIDfromExt ();
						Console.Write ("Chan ID(" + devID.deviceNumber + "," + devID.deviceTypeID + "," + devID.transmissionTypeID + ") - ");
					}

					if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D) {
						Console.Write ("Rx:(" + response.antChannel + "): \n");
					} else if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E) {
						Console.Write ("Acked Rx:(" + response.antChannel + "): ");
					} else {
						Console.Write ("Burst(" + response.getBurstSequenceNumber ().ToString ("X2") + ") Rx:(" + response.antChannel + "): ");
					}

					int speedInteger = response.getDataPayload () [4] & 0x0F;
				


					int speedDecimal = response.getDataPayload () [5];

					if ((response.getDataPayload () [0] == 0x01) && strideType == 0) {
						strideConnected = true;
						valeurSpeed = speedInteger + speedDecimal / 256.0f;
					}
				} else {

					int speedInteger = response.getDataPayload () [4] & 0x0F;
					int speedDecimal = response.getDataPayload () [5];

					if ((response.getDataPayload () [0] == 0x01) && strideType == 0) {
						strideConnected = true;
						valeurSpeed = speedInteger+ speedDecimal / 256.0f;
					}

				}
				break;
			default:
				Debug.Log("Unknown Message " + response.responseID);
				break;
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Channel response processing failed with exception: " + ex.Message);
		}
	}
	

    #region Handlers

    public void HeartRateResponse1(ANT_Response response)
    {
        Debug.Log("In HR Response");
        try
        {
            switch ((ANT_ReferenceLibrary.ANTMessageID)response.responseID)
            {
                case ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40:
                    switch (response.getChannelEventCode())
                    {
                        case ANT_ReferenceLibrary.ANTEventID.EVENT_TX_0x03:
                            ++txBuffer[0];
                            if (bBroadcasting)
                            {
                                channelHeartRate1.sendBroadcastData(txBuffer);
                                if (bDisplay)
                                {
                                    Debug.Log("Tx: (" + response.antChannel + ")" + BitConverter.ToString(txBuffer));
                                }
                            }
                            else
                            {
                                String[] sChar = new String[] { "|", "/", "_", "\\" };
                                Console.Write("Tx: " + sChar[iIndex++] + "\r");
                                iIndex &= 0x3;
                            }
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
                            Debug.Log("Search Timeout");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02:
                            Debug.Log("Rx Fail");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
                            Debug.Log("Burst receive has failed");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
                            Debug.Log("Transfer Completed");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
                            Debug.Log("Transfer Failed");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
                            Debug.Log("Channel Closed");
                            Debug.Log("Unassigning Channel...");
                            if (strideTypeSauve == 1) {
                                strideConnected = false;
                            }
                            if (channelHeartRate1.unassignChannel(500))
                            {
                                Debug.Log("Unassigned Channel");
                                Debug.Log("Press enter to exit");
                                bDone = true;
                            }
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
                            Debug.Log("Go to Search");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
                            Debug.Log("Channel Collision");
                            break;

                        case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
                            Debug.Log("Burst Started");
                            break;

                        default:
                            Debug.Log("Unhandled Channel Event " + response.getChannelEventCode());
                            break;
                    }
                    break;

                case ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E:
                case ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F:
                case ANT_ReferenceLibrary.ANTMessageID.BURST_DATA_0x50:
                case ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D:
                case ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E:
                case ANT_ReferenceLibrary.ANTMessageID.EXT_BURST_DATA_0x5F:
                    Debug.Log("HR data received");
                    if (strideTypeSauve == 1 || strideTypeSauve == 14)
                    {
                        strideConnected = true;
                    }
                    if (bDisplay)
                    {
                        if (response.isExtended())
                        {
                            ANT_ChannelID devID = response.getDeviceIDfromExt();
                            Console.Write("Chan ID(" + devID.deviceNumber + "," + devID.deviceTypeID + "," + devID.transmissionTypeID + ") - ");
                        }

                        if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D)
                        {
                            Console.Write("Rx:(" + response.antChannel + "): \n");
                        }
                        else if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E)
                        {
                            Console.Write("Acked Rx:(" + response.antChannel + "): ");
                        }
                        else
                        {
                            Console.Write("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel + "): ");
                        }

                        int ant_valeurHR = response.getDataPayload()[7];
						if(strideTypeSauve == 1) {
							strideConnected = true;
						}
                        valeurHR = ant_valeurHR;

                    }
                    else
                    {
                        int ant_valeurHR = response.getDataPayload()[7];
						if(strideTypeSauve == 1) {
							strideConnected = true;
						}

                        valeurHR = ant_valeurHR;

                    }
                    break;
                default:
                    Debug.Log("Unknown Message " + response.responseID);
                    break;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Channel response processing failed with exception: " + ex.Message);
        }
     }






    public void DeviceResponse(ANT_Response response)
    {
        ANT_ReferenceLibrary.ANTMessageID resp = (ANT_ReferenceLibrary.ANTMessageID)response.responseID;


        switch (resp)
        {
            case ANT_ReferenceLibrary.ANTMessageID.STARTUP_MESG_0x6F:				
                Console.Write("RESET Complete, reason: ");

                byte reset_code = response.messageContents[0];
                if (reset_code == (byte)ANT_ReferenceLibrary.StartupMessage.RESET_POR)
                {
					Debug.Log ("RESET_POR");
                }

                if (reset_code == (byte)ANT_ReferenceLibrary.StartupMessage.RESET_RST)
                {
					Debug.Log ("RESET_RST");
                }

                if (reset_code == (byte)ANT_ReferenceLibrary.StartupMessage.RESET_WDT)
                {
					Debug.Log ("RESET_WDT");
                }

                if (reset_code == (byte)ANT_ReferenceLibrary.StartupMessage.RESET_CMD)
                {
					Debug.Log ("RESET_CMD");
                }

                if (reset_code == (byte)ANT_ReferenceLibrary.StartupMessage.RESET_SYNC)
                {
					Debug.Log ("RESET_SYNC");
                }

                if (reset_code == (byte)ANT_ReferenceLibrary.StartupMessage.RESET_SUSPEND)
                {
					Debug.Log ("RESET_SUSPEND");
                }

                break;

            case ANT_ReferenceLibrary.ANTMessageID.VERSION_0x3E:
				Debug.Log ("VERSION: " + new System.Text.ASCIIEncoding ().GetString (response.messageContents));
                break;

            case ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40:
                switch (response.getMessageID())
                {
                    case ANT_ReferenceLibrary.ANTMessageID.CLOSE_CHANNEL_0x4C:
                        if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.CHANNEL_IN_WRONG_STATE_0x15)
                        {
                            Debug.Log("Channel is already closed");
                            Debug.Log("Unassigning Channel...");
                            if (channel0.unassignChannel(500))
                            {
                                Debug.Log("Unassigned Channel");
                                Debug.Log("Press enter to exit");
                                bDone = true;
                            }
                        }
                        break;

                    case ANT_ReferenceLibrary.ANTMessageID.UNASSIGN_CHANNEL_0x41:
                    case ANT_ReferenceLibrary.ANTMessageID.ASSIGN_CHANNEL_0x42:
                    case ANT_ReferenceLibrary.ANTMessageID.CHANNEL_MESG_PERIOD_0x43:
                    case ANT_ReferenceLibrary.ANTMessageID.CHANNEL_RADIO_FREQ_0x45:
                    case ANT_ReferenceLibrary.ANTMessageID.NETWORK_KEY_0x46:
                    case ANT_ReferenceLibrary.ANTMessageID.OPEN_CHANNEL_0x4B:
					case ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51:
                        if (response.getChannelEventCode() != ANT_ReferenceLibrary.ANTEventID.NO_EVENTS_0x00)
                        {
                            Debug.Log(String.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                        }
                        break;

                    case ANT_ReferenceLibrary.ANTMessageID.RX_EXT_MESGS_ENABLE_0x66:
                        if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.INVALID_MESSAGE_0x28)
                        {
                            Debug.Log("Extended messages not supported in this ANT product");
                        }
                        else if (response.getChannelEventCode() != ANT_ReferenceLibrary.ANTEventID.NO_EVENTS_0x00)
                        {
                            Debug.Log(String.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                        }
                        else
                        {
                            Debug.Log("Extended messages enabled");
                        }
                        break;

                    case ANT_ReferenceLibrary.ANTMessageID.REQUEST_0x4D:
                        if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.INVALID_MESSAGE_0x28)
                        {
                            Debug.Log("Requested message not supported in this ANT product");
                        }
                        break;

                    default:
                        Debug.Log("Unhandled response " + response.getChannelEventCode() + " to message " + response.getMessageID());
                        break;
                }
                break;
        }
    }

    #endregion Handlers

    #region Configuration Methods


    /// <summary>
    /// Configures the ANT module to be used in this instance
    /// </summary>
    private void ConfigureANT()
    {


        //Calls the base method to reset the module
        device0.ResetSystem();
        // Wait for the evt_system_boot event before communicating further

        System.Threading.Thread.Sleep(500);



        //Sets the network key
        if (device0.setNetworkKey(USER_NETWORK_NUM, USER_NETWORK_KEY, 500))
        {
            Debug.Log("Network key set");
        }
        else
            throw new Exception("Error configuring network key");
        Debug.Log("Assigning channel...");
        if (channel0.assignChannel(channelType, USER_NETWORK_NUM, 500))
        {
            Debug.Log("Channel assigned");
        }
        else
            throw new Exception("Error assigning channel");
        Debug.Log("Setting Channel ID...");
        if (strideType == 5) {
			if (channel0.setChannelID ((ushort)ANTPowerId, false, USER_DEVICETYPE, USER_TRANSTYPE, 500)) {
				Debug.Log ("Channel ID set");
			} else
				throw new Exception ("Error configuring Channel ID");
			Debug.Log ("Setting Radio Frequency...");
			if (channel0.setChannelFreq (USER_RADIOFREQ, 500)) {
				Debug.Log ("Radio Frequency set");
			} else
				throw new Exception ("Error configuring Radio Frequency");
			Debug.Log ("Setting Channel Period...");
			if (channel0.setChannelPeriod (USER_CHANNELPERIOD, 500)) {
				Debug.Log ("Channel Period set");
			} else
				throw new Exception ("Error configuring Channel Period");
			Debug.Log ("Opening channel...");
			bBroadcasting = true;
			if (channel0.openChannel (500)) {
				Debug.Log ("Channel opened");
			} else {
				bBroadcasting = false;
				throw new Exception ("Error opening channel");
			}
		}

        if (strideType == 8)
        {
            if (channel0.setChannelID((ushort)numIDFEC, false, 17, 0, 500))
            {
                Debug.Log("Channel ID set");
            }
            else
                throw new Exception("Error configuring Channel ID");
            Debug.Log("Setting Radio Frequency...");
            if (channel0.setChannelFreq(USER_RADIOFREQ, 500))
            {
                Debug.Log("Radio Frequency set");
            }
            else
                throw new Exception("Error configuring Radio Frequency");
            Debug.Log("Setting Channel Period...");
            if (channel0.setChannelPeriod(8192, 500))
            {
                Debug.Log("Channel Period set");
            }
            else
                throw new Exception("Error configuring Channel Period");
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
        }

        if (strideType == 0)
        {
            Debug.Log("StrideType Footpod");
            if (channel0.setChannelID((ushort)numIdStride, false, 124, 0, 500))
            {
                Debug.Log("Channel ID set");
            }
            else
                throw new Exception("Error configuring Channel ID");
            Debug.Log("Setting Radio Frequency...");
            if (channel0.setChannelFreq(USER_RADIOFREQ, 500))
            {
                Debug.Log("Radio Frequency set");
            }
            else
                throw new Exception("Error configuring Radio Frequency");
            Debug.Log("Setting Channel Period...");
            if (channel0.setChannelPeriod(8134, 500))
            {
                Debug.Log("Channel Period set");
            }
            else
                throw new Exception("Error configuring Channel Period");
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
        }
        if (PlayerPrefs.GetInt("HRActive", 0) == 1)
        {
			if (channelHeartRate1.assignChannel(channelType, USER_NETWORK_NUM, 500))
			{
				Debug.Log("Channel assigned");
			}
			else
				throw new Exception("Error assigning channel");
			Debug.Log("Setting Channel ID...");
			if (channelHeartRate1.setChannelID((ushort)numIdHR, false, 0x78, 0, 500))
			{
				Debug.Log("Channel ID set");
			}
			else
				throw new Exception("Error configuring Channel ID");
			Debug.Log("Setting Radio Frequency...");
			if (channelHeartRate1.setChannelFreq(USER_RADIOFREQ, 500))
			{
				Debug.Log("Radio Frequency set");
			}
			else
				throw new Exception("Error configuring Radio Frequency");
			Debug.Log("Setting Channel Period...");
			if (channelHeartRate1.setChannelPeriod(8070, 500))
			{
				Debug.Log("Channel Period set");
			}
			else
				throw new Exception("Error configuring Channel Period");
			Debug.Log("Opening channel...");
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

    }


    #endregion Configuration Methods
}
