/*
 * Turns heart rate into a virtual power and speed. Start loads the rest and maximum heart rates
 * and FTP from PlayerPrefs and scales the rate constants by FTP. runPower is started once, either
 * at Start when the strideType preference is 1 or later from FixedUpdate when the stride type is 1
 * or 14. Each second it reads valeurHR, updates two five-sample windows, and derives the averaged
 * heart rate, its change and its place in the working range. These are smoothed into a power,
 * which becomes a speed written to the ANT service and, when present, the SensorManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class VirtualPowerCalc : MonoBehaviour {
	// script for interfacing HR with virtual power


	public int power = 0;				// HR virtual power
	public int hr = 0;				// heartrate
	protected float kd = 1.0f;			// dynamic variation of coef [1.0, KD_MAX]
	public float dHr = 0.0f;			// HR derivative

	/// <summary>
	/// hrVal is a ring of the last nbVal readings indexed by ihr. Before a slot is overwritten its
	/// value moves to the same slot of hrOldVal, which therefore holds the readings nbVal steps
	/// older.
	/// </summary>
	int[] hrVal;				// array storing time measurements
	int[] hrOldVal;				// array storing previous measurements
	int ihr = 0;				// iterator for handling the recurrent tables
	int ipow = 0;
	int sumHr = 0;				// add all the measurements
	int sumHrOld = 0;			// add all the previous measurements
	public float vHr = 0;				// average of measurements
	public float vHrOld = 0.0f;			// previous average
	public float txhr = 0.0f;			// [0.0, 1.0]  0: (hr <= hrmin) 1: (hr >= hrmax)	Heart rate within its working range

	public float coef = 0.2f;
	public float dcoef = 0.0f;			// coef derivative

	public bool startOk = false;					// has initialisation terminated
	public bool sensorConnected = false;

	/// <summary>
	/// Set in Start to ftp / 78.6, so it scales power directly with FTP.
	/// </summary>
	float km = 1.0f;					// proportionnal coef between real and virtual power 
    public int hrmin = 60;				// heart rate "zero" (= Rest)
    public int hrmax = 185;				// heart rate "one" (= Max)
    public int ftp = 240;               // Functionnal threshold power
	int nbVal = 5;				// numbers of measurements
	private float txhrmin = 0.25f;
	
	private float basecoef = 2.3f;					// lowest value of coef
	private float lowDerivativeCoef = 20.0f;		// derivative used to compute coef when power is low
	private float highDerivativeCoef = 90.0f;		// derivative used to co<mpute coef when power is high
	
	float smoothing = 0.2f;				// prevent abrupt change of virtual power 0.0f: no smoothing. near 1.0f: maximum smoothing

	// 101 values: 0: (hr <= hrmin), 100: (hr >= hrmax)
	double[] coef_tx = {
		0.047299, 0.0479751, 0.0486708, 0.0493867, 0.0501238, 0.0508831, 0.0516656, 0.0524723,
		0.0533044, 0.054163, 0.0550496, 0.0559653, 0.0569117, 0.0578904, 0.058903, 0.0599512,
		0.0610369, 0.0621623, 0.0633294, 0.0645407, 0.0657985, 0.0671057, 0.0684651, 0.0698799,
		0.0713536, 0.0728896, 0.0744922, 0.0761655, 0.0779144, 0.0797439, 0.0816596, 0.0836676,
		0.0857746, 0.0879879, 0.0903156, 0.0927666, 0.0953505, 0.0980782, 0.1009616, 0.104014,
		0.1072502, 0.1106865, 0.1143413, 0.1182352, 0.1223913, 0.1268355, 0.131597, 0.1367091,
		0.1422092, 0.1481397, 0.1545492, 0.1614926, 0.1690328, 0.1772414, 0.1861998, 0.1960009,
		0.2067498, 0.2185652, 0.2315794, 0.2459384, 0.2617994, 0.2793271, 0.2986851, 0.3200235,
		0.3434589, 0.3690496, 0.3967633, 0.4264465, 0.4578003, 0.4903759, 0.5235988, 0.5568217,
		0.5893973, 0.620751, 0.6504342, 0.678148, 0.7037386, 0.7271741, 0.7485124, 0.7678705,
		0.7853982, 0.8012592, 0.8156181, 0.8286323, 0.8404477, 0.8511967, 0.8609978, 0.8699562,
		0.8781647, 0.8857049, 0.8926483, 0.8990578, 0.9049884, 0.9104884, 0.9156005, 0.9203621,
		0.9248063, 0.9289623, 0.9328562, 0.9365111, 0.9399474
	};

    private ANT_Mobile_Stride_HR androidService;            //Listen to the connected ANT+ sensor (Stride or HR)
    private SensorManager sensorManager;
    /// <summary>
    /// Rate constants for get_taux: tr0 and tr1 bound the range used while heart rate rises, tf0
    /// and tf1 the range used otherwise. Start scales 4, 15, 5 and 18 by min(ftp, 250) / 250.
    /// </summary>
    private float tr0;
    private float tr1;
    private float tf0;
    private float tf1;
    public int time;

    bool hrAlreadyPos;
    void Start () 
	{
        startOk = false;
        hrAlreadyPos = false;
        time = 0;
        kd = 1.0f;
        started = false;
        androidService = GetComponent<ANT_Mobile_Stride_HR>();
        if(GameObject.FindGameObjectWithTag("Sensor")!=null)
        {
            sensorManager = GameObject.FindGameObjectWithTag("Sensor").GetComponent<SensorManager>();
        }
        else
        {
            sensorManager = null;
        }
        hrAlreadyPos = false;
        hrmax = PlayerPrefs.GetInt("ArcadeHRMax", 185);
        // The working floor is rest plus a quarter of the span: rest 60 and max 185 give 60 +
        // (int)(0.25 × 125) = 91.
        hrmin = PlayerPrefs.GetInt("ArcadeHRMin", 60) + (int)(txhrmin * (hrmax - PlayerPrefs.GetInt("ArcadeHRMin", 60)));
        // FTP is stored as a float preference and truncated here, replacing the field initialiser
        // of 240.
        ftp = (int)PlayerPrefs.GetFloat("FTPValue", 200);
        Debug.Log("Arcade HR Rest : " + hrmin.ToString());
        Debug.Log("Arcade HR Max : " + hrmax.ToString());
        Debug.Log("Arcade FTP : " + ftp.ToString());

        hrVal = new int[nbVal];
		hrOldVal = new int[nbVal];
		ihr = 0;
        ipow = 0;
		
		sumHr = 0;
		sumHrOld = 0;
		
		vHr = 0;
		vHrOld = 0;
		dHr = 0;
		
		txhr = 0;
		
		
		// km grows with FTP without a cap, while the rate constants stop growing at 250. For ftp
		// 200, km ≈ 2.54 and the scale is 0.8, giving tr0 3.2, tr1 12, tf0 4 and tf1 14.4.
		km = (ftp / 78.6f);
        tr0 = Mathf.Min(ftp, 250) / 250f * 4f;
        tr1 = Mathf.Min(ftp, 250) / 250f * 15f;
        tf0 = Mathf.Min(ftp, 250) / 250f * 5f;
        tf1 = Mathf.Min(ftp, 250) / 250f * 18f;

        for (int i = 0; i< nbVal; ++i)
        {
            hrVal[i] = 0;
            hrOldVal[i] = 0;
        }
        // With the strideType preference 1 the coroutine starts at once; otherwise FixedUpdate
        // starts it later. The started flag keeps a second copy from running.
        if(PlayerPrefs.GetInt("strideType", 7) == 1)
        {
            started = true;
            StartCoroutine(runPower());
        }
	}
	
	/// <summary>
	/// Rounds txhr to a percent index clamped to 0–100. It moves between tr0 and tr1 when dhr is
	/// positive, or between tf0 and tf1 otherwise, including dhr of 0. For txhr 0.5, ftp 250 and a
	/// rise, the result is 4 + 0.1545 × 11 ≈ 5.70.
	/// </summary>
	public float get_taux (float txhr, float dhr) 
	{

		int i_txhr = (int)(Mathf.Round(100f*txhr));
		
		if (i_txhr < 0) {
			i_txhr = 0;
		}	
		if (i_txhr >= coef_tx.Length) {
			i_txhr = coef_tx.Length - 1;
		}
		
		if(dhr > 0)
		{
			return tr0 + (float)coef_tx[i_txhr]  * (tr1 - tr0);
		}
		return tf0 + (float)coef_tx[i_txhr] * (tf1 - tf0);
	}

    private float KD_MAX = 1.2f;

    /// <summary>
    /// Fills both windows and both sums with the current reading, so the first averages equal it
    /// and dHr starts at 0 instead of jumping from the zero-filled buffers.
    /// </summary>
    private void resetHRVals()
    {
        Debug.Log("HR2VP HR reset");
        
        oldHr = hr;

        sumHr = nbVal * hr;
        sumHrOld = nbVal * hr;
        for (int i = 0; i < nbVal; ++i)
        {
            hrVal[i] = hr;
            hrOldVal[i] = hr;
        }
        startOk = true;
    }
    bool started;
    int oldHr;
    int nbPowerSteps;
    /// <summary>
    /// Loops forever with one step per second. Nothing is computed until a positive reading
    /// arrives; after that, steps continue even if the reading falls back to 0.
    /// </summary>
    IEnumerator runPower()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            oldHr = hr;
            // sensorConnected is set on every step, whatever the reading.
            hr = androidService.valeurHR;
            sensorConnected = true;
            if (hr > 0)
            {
                if (!hrAlreadyPos)
                {
                    resetHRVals();
                }
                hrAlreadyPos = true;
            }

            if (hrAlreadyPos)
            {

                // kd is 1 whenever txhr is 0.8 or more. Below that it is 1.2 for the first 240
                // steps, then falls linearly to 1 at step 480; for example, step 360 gives 1.2 −
                // 120/240 × 0.2 = 1.1.
                if (time < 480)                             // Kcoef linear decrease between 4 and 8 minutes
                {
                    if (time < 240)                     // KD_MAX during the first 4 minutes while txhr < 0.8
                    {
                        if (txhr < 0.8f)
                        {
                            kd = KD_MAX;
                        }
                        else
                        {
                            kd = 1;
                        }
                    }
                    else
                    {
                        if (txhr < 0.8f)
                        {
                            kd = KD_MAX - (time - 240) / 240f * (KD_MAX - 1);
                        }
                        else
                        {
                            kd = 1;
                        }
                    }
                }
                else
                {
                    kd = 1;
                }

                nbPowerSteps++;

                // The old slot must be copied before the new reading overwrites hrVal. Both sums
                // change only by the difference, so a slot going from 100 to 110 adds 10 to sumHr.
                sumHrOld += hrVal[ihr] - hrOldVal[ihr];
                hrOldVal[ihr] = hrVal[ihr];

                sumHr += hr - hrVal[ihr];
                hrVal[ihr] = hr;

                vHr = (float)sumHr / nbVal;

                vHrOld = (float)sumHrOld / nbVal;

                dHr = vHr - vHrOld;

                // txhr is not clamped here and can leave 0–1; get_taux clamps its own index. With
                // hrmin 91, hrmax 185 and vHr 138, txhr is 0.5.
                txhr = (vHr - hrmin) / (hrmax - hrmin); // between 0 and 1

                // The target uses the averaged slope dHr but the latest reading for the level.
                // With km 2.54, kd 1, rate 5, dHr 2, hr 130 and hrmin 91, the target is 2.54 × (10
                // + 39) ≈ 124. From a previous power of 100, the new power is 0.8 × 100 + 0.2 ×
                // 124 ≈ 104.
                power = (int)((1f - smoothing) * power + smoothing * (km * kd * (get_taux(txhr, dHr) * dHr + (hr - hrmin))));
                if (power < 0)
                {
                    power = 0;
                }

                ihr++;

                time++;
                if (ihr >= nbVal)
                {
                    ihr = 0;
                    startOk = true;
                }
                // The floor of 50 applies after the zero clamp and only while the reading is
                // positive. The floored value feeds the next step's smoothing.
                if (hr > 0 && power < 50)
                {
                    power = 50;
                }

                // The derived speed goes to the ANT service and is mirrored to SensorManager, so
                // readers of either see the virtual speed.
                androidService.valeurSpeed = Preferences.powerToSpeed(power) / 3.6f;
                if (sensorManager != null)
                {
                    sensorManager.valeurSpeed = androidService.valeurSpeed;
                }
            }
        }
        
    }
    /// <summary>
    /// In multiplayer the stride type comes from SensorManager, whose lookup by the Sensor tag is
    /// retried each fixed step until found; otherwise it comes from the ANT service. Either path
    /// starts runPower only once.
    /// </summary>
    private void FixedUpdate()
    {
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            if (sensorManager != null)
            {
                if ((sensorManager.strideType == 1 || sensorManager.strideType == 14) && !started)
                {
                    Debug.Log("Start virtual power !");
                    started = true;
                    StartCoroutine(runPower());
                }
            }

            else
            {
                if (GameObject.FindGameObjectWithTag("Sensor") != null)
                {
                    sensorManager = GameObject.FindGameObjectWithTag("Sensor").GetComponent<SensorManager>();
                }
                else
                {
                    Debug.Log("Sensor game object not found!");
                }
            }
        }

        else
        {
            if (androidService.strideType == 1 || androidService.strideType == 14)
            {
                if (!started)
                {
                    Debug.Log("Start virtual power !");
                    started = true;
                    StartCoroutine(runPower());
                }

            }
        }
    }
}
