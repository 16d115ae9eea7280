/*
 * Shows the target intensity and the time left in the current stage of a running workout. It also
 * colours a background by how the runner's measured power compares with that target, and draws the
 * stage profile as a bar chart with a moving player icon. Start reads the player preferences,
 * parses the chosen workout string into parallel arrays of stage start times and FTP multipliers,
 * sets the first stage and draws the chart. FixedUpdate moves to the next stage once race time
 * passes prochainChangementConsigne, announces it through MainMenuControl, moves the chart markers
 * and stores one power sample per second. UpdateIndicator runs every half second and refreshes the
 * text and the background colour. When finalWorkout becomes true, drawFinalWorkout redraws the
 * profile scaled to fit the recorded samples and overlays them as a line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Relies on scene objects named "Parametres" (Niveau) and "Interface" (MainMenuControl), and on an
/// object tagged "Player" that carries ANT_Mobile_Stride_HR.
/// </summary>
public class TrainingIndicator : MonoBehaviour
{

    /// <summary>
    /// Background whose colour is set in UpdateIndicator from the ratio of measured power to
    /// target.
    /// </summary>
    public Image fondPuissance;
    public Text consigneText;
    public Text tempsText;
	public RectTransform workoutArea;
	public Image iconPlayer;
	/// <summary>
	/// Template cloned as a chart marker every fifth recorded sample; drawFinalWorkout also reuses
	/// its colour for the recorded-power line.
	/// </summary>
	public GameObject point;
	/// <summary>
	/// Value of drawVerticalLine at the last drawWorkout call; when it differs, FixedUpdate redraws
	/// the chart.
	/// </summary>
	bool oldDrawVert = false;
	public RectTransform finalArea;
	/// <summary>
	/// Its "Visible" bool shows or hides the final chart; FixedUpdate reads it whenever finalArea
	/// is set.
	/// </summary>
	Animator finalAreaAnimator;

	/// <summary>
	/// Race time in seconds at which the next stage starts; initialiseConsigne replaces it with
	/// tableauTemps[1], and majConsigne counts down to it.
	/// </summary>
	public float prochainChangementConsigne = -15;

    /// <summary>
    /// FTP that recorded and live power are divided by to place them on the chart; updateFTP keeps
    /// consigne in proportion when it changes.
    /// </summary>
    public float initialFTP = 1;

    /// <summary>
    /// Bar thickness in the chart rect's units; both charts scale their template's height to this
    /// value.
    /// </summary>
    public float workoutLineWidth = 8;
    public bool drawVerticalLine = true;

    Color bleu;
    Color vert;
    Color gris;
    Color orange;
    Color rouge;

    /// <summary>
    /// typeCapteur 7 counts as "not yet known", so FixedUpdate keeps waiting for the stride sensor
    /// to report another type.
    /// </summary>
    bool typeCapteurDefini = false;
    int typeCapteur = 0;

    /// <summary>
    /// Current target in watts: the stage multiplier times the FTP read from PlayerPrefs.
    /// </summary>
    public float consigne;
    public int indiceConsigneEnCours;
    public bool estAvecPuissance = false;
    public bool finalWorkout = false;

    /// <summary>
    /// Race time of the last stored sample; recording happens only while the floor of race time is
    /// above its floor and it is not -1.
    /// </summary>
    public float lastSave = 0;

    public Image fondIndicateur;

    ANT_Mobile_Stride_HR _antStride;
    MainMenuControl _mainMenuControl;
    Niveau _niveau;

    public bool isOn;

    /// <summary>
    /// Parallel arrays: tableauTemps[i] is the start second of stage i and tableauConsignes[i] its
    /// intensity as a multiple of FTP.
    /// </summary>
    public float[] tableauTemps;
    public float[] tableauConsignes;

    /// <summary>
    /// Each entry alternates a start time in seconds and an FTP multiplier. For example,
    /// "0,1.11,90,2.7,105,1.11" gives 1.11 from 0 s, 2.7 from 90 s and 1.11 from 105 s. The entry
    /// is chosen by Preferences.Instance.entrainementChoisi, and the final empty entry parses to
    /// zero stages.
    /// </summary>
    string[] tableauEntrainement =
    {
		"0,0.5",
		"0,0.65",
		"0,0.83",
		"0,1.0",
		"0,1.11",
		"0,1.6",
		"0,2.7",
		"0,0.65,3,0.83,6,1.0,9,1.11,12,1.6,15,2.5,20,2.7,30,0",
		"0,0.7,10,0.85,30,0",
		"0,1.11,90,2.7,105,1.11",
		"0,1.66",
		"0,1.44",
		"0,1.11,60,1.25,120,1.6,240,1.11",
		"0,0.83,30,1.95,50,0.83,80,1.95,100,0.83,130,1.95,150,0.83,180,1.95,200,0.83,230,1.95,250,0.83,280,1.95,300,0.83,330,1.95,350,0.83",
		"0,1.25",
		"0,1.11,60,1.15,120,0.9,150,1.5,210,0.8,270,1.5,330,0.8,390,1.5,450,0.8,510,1.5,580,0.8",
		"0,0.83,30,1.95,50,0.83,80,1.95,100,0.83,130,1.95,150,0.83,180,1.95,200,0.83,230,1.95,250,0.83,300,1.95,320,0.83,350,1.95,370,0.83,400,1.95,420,0.83,450,1.95,470,0.83,500,1.95,520,0.83",
		"0,0.62,900,0.78,960,0.62,1020,0.78,1080,0.62,1140,0.78,1200,0.62,1260,0.78,1320,0.62,1380,0.68,1680,1.45,1800,0.65,1920,1.45,2040,0.65,2160,1.45,2280,0.65,2400,1.45,2520,0.65,2640,1.45,2760,0.65,2880,1.45,3000,0.65,3600,1.35,3960,0.65,4600,0",
		"0,2.5",
		"0,1.6",
		"0,1.44",
		"0,1.25",
		"0,1.11",
		"0,1.0",
		"0,0.9",
		"0,0.83",
		"0,0.5,300,0.6,600,0.8,800,1.1,850,0.7,1000,1.4,1020,0.6,1060,1.4,1080,0.6,1120,1.4,1140,0.6,1180,1.4,1200,0.6,1240,1.4,1260,0.6,1560,1.4,1580,0.6,1620,1.4,1640,0.6,1680,1.4,1720,0.6,1760,1.4,1800,0.6,1840,1.4,1860,0.6,2500,0",
		"0,0.4,960,0.5,1260,0.6,1560,0.75,1740,0.5,2700,0",
		"0,0.6,600,1.05,690,0.6,900,1.15,1080,0.6,1260,1.15,1440,0.6,1520,1.15,1700,0.6,2600,0",
		"0,0.6,600,1.05,690,0.6,900,1.28,990,0.6,1110,1.28,1200,0.6,1320,1.28,1410,0.6,1530,1.28,1650,0.6,1770,1.28,1860,0.6,2040,1.0,2100,0.6,2700,0",
		"0,0.6,600,1.4,630,0.6,660,1.4,690,0.6,720,1.4,750,0.6,780,1.4,810,0.6,840,1.4,870,0.6,900,1.4,930,0.6,960,1.4,990,0.6,1020,1.4,1050,0.6,1080,1.4,1110,0.6,1140,1.4,1170,0.6,1700,1.4,1730,0.6,1760,1.4,1790,0.6,1820,1.4,1850,0.6,1880,1.4,1910,0.6,1940,1.4,1970,0.6,2700,0",
		"0,0.6,600,1.2,660,0.6,720,1.8,730,0.6,780,1.8,790,0.6,840,1.8,850,0.6,900,1.8,910,0.6,960,1.8,970,0.6,1020,1.8,1030,0.6,1080,1.8,1090,0.6,1140,1.8,1150,0.6,1200,1.8,1210,0.6,1260,1.8,1270,0.6,1320,1.8,1330,0.6,1380,1.8,1390,0.6,1440,1.8,1450,0.6,1500,1.8,1510,0.6,1560,1.8,1570,0.6,1620,1.8,1630,0.6,1680,1.8,1690,0.6,1740,1.8,1750,0.6,1800,1.8,1810,0.6,1860,1.8,1870,0.6,2700,0",
		"0,0.4,960,0.5,1260,0.6,1560,0.75,1740,0.4,1860,0.5,2160,0.6,2460,0.75,2640,0.5,3600,0",
		"0,0.6,600,0.9,1500,0.6,2100,0.9,3000,0.75,3600,0.6,4200,0",
		"0,0.6,600,0.9,2100,0.6,3300,0",
		"0,0.6,600,0.95,900,0.6,1200,1.13,1320,0.6,1440,1.13,1660,0.6,1780,1.13,1900,0.6,2020,1.13,2140,0.6,2260,0.6,2660,0.95,2960,0.6,3600,0",
		"0,0.6,600,1,1200,0.6,1800,1,2100,0.6,2700,0",
		"0,0.6,600,0.82,800,0.85,1000,0.88,1200,0.76,1400,0.79,1600,0.82,1800,0.85,2000,0.88,2200,0.86,2400,0.84,2600,0.82,2800,0.8,3000,0.78,3200,0.88,3400,0.78,3600,0.88,3800,0.78,4000,0.88,4200,0.6,4800,0",
		"0,0.6,900,1.35,1020,0.6,1140,1.35,1260,0.6,1380,1.35,1500,0.6,1620,1.35,1740,0.6,1860,1.35,1980,0.6,2100,1.35,2220,0.6,2340,1.35,2460,0.6,2580,1.35,2600,0.6,3200,1.45,3260,0.6,3380,1.45,3440,0.6,3560,1.45,3620,0.6,4520,0",
		"0,0.6,900,0.85,960,0.6,1020,0.85,1080,0.6,1140,0.85,1200,0.6,1260,0.85,1320,0.6,1380,0.85,1440,0.7,1740,1.05,1980,2,2010,0.6,2370,1.05,2610,2,2640,0.6,3000,1.05,3240,2,3270,0.6,3630,1.05,3870,2,3900,0.6,4260,1.05,4500,2,4530,0.6,5220,0",
		""
	};

    /// <summary>
    /// Seven zone colours from blue to red; the charts pick one by the thresholds 0.6, 0.75, 0.9,
    /// 1.1, 1.5 and 2.2 times FTP.
    /// </summary>
    Color[] color =
    {
        new Color(0.25f, 0.45f, 1f),
        new Color(0.25f, 0.7f, 0.8f),
        new Color(0.25f, 0.75f, 0.5f),
        new Color(0.6f, 0.8f, 0.25f),
        new Color(0.85f, 0.75f, 0.3f),
        new Color(0.95f, 0.55f, 0.25f),
        new Color(0.95f, 0.1f, 0.1f)
    };

    /// <summary>
    /// Measured power in watts, at most one sample per whole second of race time; drawFinalWorkout
    /// plots it.
    /// </summary>
    List<float> record = new List<float>();

    /// <summary>
    /// Maps the level distance string to a preset FTP multiplier; any other distance falls back to
    /// 1.44.
    /// </summary>
    private float retourneConsigne()
    {
        switch (Preferences.Instance.levelDistance)
        {
            case "100":
                return Preferences.TRAINING_INDICATOR_100;
            case "400":
                return Preferences.TRAINING_INDICATOR_400;
            case "1000":
                return Preferences.TRAINING_INDICATOR_1000;
            case "2000":
                return Preferences.TRAINING_INDICATOR_2000;
            case "5000":
                return Preferences.TRAINING_INDICATOR_5000;
            case "10000":
                return Preferences.TRAINING_INDICATOR_10000;
            case "21097":
                return Preferences.TRAINING_INDICATOR_21;
            case "42195":
                return Preferences.TRAINING_INDICATOR_42;
            default:
                return 1.44f;
        }
    }

	/// <summary>
	/// Rescales the current target in proportion: 360 W at FTP 250 becomes 432 W at FTP 300. Later
	/// stage changes read FTP from PlayerPrefs, not from this field.
	/// </summary>
	public void updateFTP(float nouvelle_FTP) {
		consigne = consigne * nouvelle_FTP / initialFTP;
		initialFTP = nouvelle_FTP;
	}

    void Start()
    {
        // Defaults to on when the preference was never saved.
        isOn = PlayerPrefs.GetInt("isTrainingModeOn", 1) == 1;
        initialFTP = PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);

        bleu = new Color(0, 0, 1);
        vert = new Color(0, 1, 0);
        gris = new Color(0.5f, 0.5f, 0.5f);
        orange = new Color(0.8f, 0.4f, 0);
        rouge = new Color(1, 0, 0);

        _niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
        _mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();


        // Deactivating the object does not stop the rest of Start from running, but nothing is
        // scheduled because isOn is false.
        if (PlayerPrefs.GetInt("isTrainingModeOn", 1) == 0)
        {
            gameObject.SetActive(false);
        }
        fondIndicateur = GetComponent<Image>();
        if (fondIndicateur != null)
        {
            // Keeps the background's RGB and sets its alpha to 0.6.
            fondIndicateur.color = new Color(fondIndicateur.color.r, fondIndicateur.color.g, fondIndicateur.color.b, 0.6f);
        }

        // Preset target for the level distance; initialiseConsigne below replaces it with the
        // first stage when the workout has any stages.
        consigne = retourneConsigne() * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
        // 7 is the default and means the sensor type is still unknown.
        typeCapteur = PlayerPrefs.GetInt("strideType", 7);
        if (typeCapteur != 7)
        {
            typeCapteurDefini = true;
        }
        estAvecPuissance = Preferences.estAvecPuissance(typeCapteur);
        majConsigne(consigne, typeCapteur);


        //Conversion du string représentant les tableaux de l'entraînement choisi
        char[] delimiteur = { ',' };
        // Tokens are read in pairs; an odd trailing token is dropped because the array sizes use
        // integer division and the loop stops before Length-1.
        string[] tableauEntrainementCharge = tableauEntrainement[Preferences.Instance.entrainementChoisi].Split(delimiteur);
        tableauTemps = new float[tableauEntrainementCharge.Length / 2];
        tableauConsignes = new float[tableauEntrainementCharge.Length / 2];
        for (int i = 0; i < tableauEntrainementCharge.Length - 1; i += 2)
        {
            try
            {
                // InvariantCulture makes "1.11" parse with a dot whatever the device locale; a
                // failed parse is only logged and leaves 0 in that slot.
                tableauTemps[i / 2] = float.Parse(tableauEntrainementCharge[i], CultureInfo.InvariantCulture);
                tableauConsignes[i / 2] = float.Parse(tableauEntrainementCharge[i + 1], CultureInfo.InvariantCulture);
            }
            catch { Debug.Log("Error with training indicator"); }
        }
        initialiseConsigne(0);//Utile quelque soit la distance
        if (isOn) {
        	// Calls UpdateIndicator by name every 0.5 s, starting at once.
        	InvokeRepeating("UpdateIndicator", 0.0f, 0.5f);
        }
        if (workoutArea) {
        	drawWorkout();
        }
        if (finalArea) {
        	// finalArea must carry an Animator, since FixedUpdate reads its "Visible" bool without
        	// a null check.
        	finalAreaAnimator = finalArea.GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Writes the target and the countdown to the next stage. Power sensors show floored watts;
    /// otherwise the target is converted to a speed floored to one decimal.
    /// </summary>
    void majConsigne(float consigneAAppliquer, int strideType)
    {
        if (consigneText && tempsText)
        {
            //Affichage de la consigne
            float roundedValue;
            float tempsCourse = GameObject.Find("Parametres").GetComponent<Niveau>().ftemps_course;
            float remainingTime;
            // The countdown is rounded up to whole seconds and held at 0 once the change time has
            // passed.
            if (prochainChangementConsigne - tempsCourse > 0)
            {
                remainingTime = Mathf.Ceil(prochainChangementConsigne - tempsCourse);
            }
            else
            {
                remainingTime = 0;
            }
            if (estAvecPuissance)
            {
                roundedValue = Mathf.Floor(consigneAAppliquer);
                consigneText.text = roundedValue.ToString() + " W";
            }
            else
            {
                roundedValue = ((Mathf.Floor(10 * Preferences.powerToSpeed(consigneAAppliquer))) / 10);
                // Pads whole numbers: a speed of 12 prints as "12.0", while 12.5 is left as is.
                if (roundedValue.ToString().Length < 3)//0.0, 99.0 etc...
                {
                    consigneText.text = roundedValue.ToString() + ".0";
                }
                else
                {
                    consigneText.text = roundedValue.ToString();
                }
            }
            // Minutes are shown only from 60 s, and seconds get a leading zero after a minute
            // part: 125 s gives "2 '05 ''" and 8 s gives "8 ''".
            tempsText.text = (remainingTime >= 60 ? (int)(remainingTime / 60) + " '" : "")
                             + (((int)(remainingTime % 60) < 10 && remainingTime > 10) ? "0" : "") + (int)(remainingTime % 60) + " ''";




        }
    }

    /// <summary>
    /// Goes back to stage 0 and shows its target; an empty workout leaves everything unchanged, and
    /// a one-stage workout keeps the old prochainChangementConsigne.
    /// </summary>
    void initialiseConsigne(float tps)
    {
        //Initialisation du premier pallier de l'entraînement
        if (tableauConsignes.Length != 0)
        {
            indiceConsigneEnCours = 0;
            consigne = tableauConsignes[0] * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
            majConsigne(consigne, typeCapteur);
            if (tableauConsignes.Length > 1)
            {
                prochainChangementConsigne = tableauTemps[1];
            }
        }
    }

	/// <summary>
	/// The first call only looks up the stride component on the Player-tagged object; colouring
	/// starts on the next tick.
	/// </summary>
	void UpdateIndicator() {
		if (isOn) {
			if (_antStride != null)
            {
                majConsigne(consigne, typeCapteur);
                // Ratio of measured power to target: 270 W against 300 W gives 0.9, which falls in
                // the green band 0.85–0.95. Blue is below 0.85, grey 0.95–1.05, orange 1.05–1.15
                // and red from 1.15.
                float ratio = Preferences.speedToPower(_antStride.valeurSpeed) / consigne;
                if (ratio < 0.85f)
                    fondPuissance.color = bleu;
                if (ratio >= 0.85f && ratio < 0.95f)
                    fondPuissance.color = vert;
                if (ratio >= 0.95f && ratio < 1.05f)
                    fondPuissance.color = gris;
                if (ratio >= 1.05 && ratio < 1.15f)
                    fondPuissance.color = orange;
                if (ratio >= 1.15f)
                    fondPuissance.color = rouge;
            }
            else
            {
                _antStride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
            }
			
		}
	}

	/// <summary>
	/// The x axis spans the last stage start plus 5 s, and the y axis runs from 0 to 3 times FTP. A
	/// template image filling the area with a bottom-left pivot is cloned once per stage and
	/// stretched by that stage's duration.
	/// </summary>
	void drawWorkout() {
		if (tableauTemps.Length == 0) return; // the automatic training has no stage: no chart
		//Find the last one
		float period = 5 + tableauTemps[tableauTemps.Length - 1];
		float cumulatedTime = 0;

		// World-space bottom-left corner of workoutArea, given a centred pivot.
		Vector3 bottomLeft = workoutArea.TransformPoint(-workoutArea.rect.width/2, -workoutArea.rect.height/2,0);
		GameObject newImage = new GameObject("Workout");
		newImage.AddComponent<Image>();
		RectTransform newRectTransformComponent = newImage.GetComponent<RectTransform>();
		newRectTransformComponent.anchorMin = new Vector2(0,0);
		newRectTransformComponent.anchorMax = new Vector2(1,1);
		newRectTransformComponent.offsetMin = new Vector2(0,0);
		newRectTransformComponent.offsetMax = new Vector2(0,0);
		newRectTransformComponent.pivot = new Vector2(0,0);
		// An x scale of 1/period means a clone scaled by its duration covers duration/period of
		// the width; the y scale makes the bar workoutLineWidth high.
		newImage.transform.localScale = new Vector3(1/period, 1/workoutArea.rect.height*workoutLineWidth,1);
		// Removes the previous chart before building the new one.
		foreach (Transform child in workoutArea.transform) {
     	   Destroy(child.gameObject);
    	}

		for (int i = 0; i < tableauConsignes.Length; i ++) {
			GameObject newInstance = Object.Instantiate(newImage, bottomLeft, new Quaternion(), workoutArea.transform);
			// Each stage lasts until the next start time; the last one is given 5 s.
			float duree = (i != tableauTemps.Length - 1) ? tableauTemps[i+1] - tableauTemps[i] : 5;
			newInstance.transform.localScale = new Vector3(newInstance.transform.localScale.x * duree, newInstance.transform.localScale.y,newInstance.transform.localScale.z);
			// Shifts right by the elapsed fraction of the period and up by intensity/3 of the
			// height, so 1.5 × FTP sits halfway up.
			newInstance.transform.Translate(cumulatedTime * workoutArea.rect.width * workoutArea.transform.lossyScale.x/period, tableauConsignes[i]/3*workoutArea.rect.height * workoutArea.transform.lossyScale.y, 0);
			cumulatedTime += duree;

			if (tableauConsignes[i] < 0.6f) {
				newInstance.GetComponent<Image>().color = color[0];
			} else if (tableauConsignes[i] < 0.75f) {
				newInstance.GetComponent<Image>().color = color[1];
			} else if (tableauConsignes[i] < 0.9f) {
				newInstance.GetComponent<Image>().color = color[2];
			} else if (tableauConsignes[i] < 1.1f) {
				newInstance.GetComponent<Image>().color = color[3];
			} else if (tableauConsignes[i] < 1.5f) {
				newInstance.GetComponent<Image>().color = color[4];
			} else if (tableauConsignes[i] < 2.2f) {
				newInstance.GetComponent<Image>().color = color[5];
			} else {
				newInstance.GetComponent<Image>().color = color[6];
			}

			if(i != 0 && drawVerticalLine) {
				GameObject newVerticalLine = Object.Instantiate(newImage, newInstance.transform.position, new Quaternion(), workoutArea.transform);
				// jLeft is the higher of the two adjacent stages; the connector takes its colour
				// and is no wider than that stage's bar.
				int jLeft = (tableauConsignes[i-1] < tableauConsignes[i]) ? i : i-1;
				float horizontalThickness = Mathf.Min(workoutLineWidth, newImage.transform.localScale.x*(tableauTemps[jLeft+1] - tableauTemps[jLeft])*workoutArea.rect.width);
				// A negative y scale makes the connector hang down from the new bar's corner by
				// the height difference; on a drop, the 180° turn below makes it rise into the
				// previous, higher bar instead.
				newVerticalLine.transform.localScale = new Vector3(1/workoutArea.rect.width*horizontalThickness, -Mathf.Abs(tableauConsignes[i-1]-tableauConsignes[i])/3, 1);
				if(tableauConsignes[i-1] > tableauConsignes[i]) {
					newVerticalLine.transform.Rotate(0, 0, 180);
				}
				if (tableauConsignes[jLeft] < 0.6f) {
					newVerticalLine.GetComponent<Image>().color = color[0];
				} else if (tableauConsignes[jLeft] < 0.75f) {
					newVerticalLine.GetComponent<Image>().color = color[1];
				} else if (tableauConsignes[jLeft] < 0.9f) {
					newVerticalLine.GetComponent<Image>().color = color[2];
				} else if (tableauConsignes[jLeft] < 1.1f) {
					newVerticalLine.GetComponent<Image>().color = color[3];
				} else if (tableauConsignes[jLeft] < 1.5f) {
					newVerticalLine.GetComponent<Image>().color = color[4];
				} else if (tableauConsignes[jLeft] < 2.2f) {
					newVerticalLine.GetComponent<Image>().color = color[5];
				} else {
					newVerticalLine.GetComponent<Image>().color = color[6];
				}
			}
		}

		// The template itself is not part of the chart, so it is destroyed once all clones exist.
		Destroy(newImage);
		if(iconPlayer) {
			// Puts the player icon back at the start of the chart, centred on the bar thickness.
			iconPlayer.transform.position = bottomLeft + new Vector3(0, workoutLineWidth/2*workoutArea.transform.lossyScale.y,0);
		}
		oldDrawVert = drawVerticalLine;
	}

	/// <summary>
	/// Same profile as drawWorkout, but scaled to cover the whole recorded run. The width is at
	/// least the last start plus 5 s, or one second per sample gap. The height is at least 3 × FTP,
	/// or the highest recorded sample over FTP.
	/// </summary>
	void drawFinalWorkout() {
		if (tableauTemps.Length == 0) return; // the automatic training has no stage: no chart
		// For example, a last start of 2700 s and 3000 samples give a period of max(2705, 2999) =
		// 2999.
		int period = Mathf.Max(5 + (int)tableauTemps[tableauTemps.Length - 1],record.Count - 1);
		float height = 3;
		for (int i = 0; i < record.Count; i ++) {
			height = Mathf.Max(height, record[i]/initialFTP);
		}


		int cumulatedTime = 0;
		foreach (Transform child in finalArea.transform) {
     	   Destroy(child.gameObject);
    	}

		Vector3 bottomLeft = finalArea.TransformPoint(-finalArea.rect.width/2, -finalArea.rect.height/2,0);
		GameObject newImage = new GameObject("Workout");
		newImage.AddComponent<Image>();
		RectTransform newRectTransformComponent = newImage.GetComponent<RectTransform>();
		newRectTransformComponent.anchorMin = new Vector2(0,0);
		newRectTransformComponent.anchorMax = new Vector2(1,1);
		newRectTransformComponent.offsetMin = new Vector2(0,0);
		newRectTransformComponent.offsetMax = new Vector2(0,0);
		newRectTransformComponent.pivot = new Vector2(0,0);
		newImage.transform.localScale = new Vector3(1f/period, 1/finalArea.rect.height*workoutLineWidth,1);

		for (int i = 0; i < tableauTemps.Length; i ++) {
			GameObject newInstance = Object.Instantiate(newImage, bottomLeft, new Quaternion(), finalArea.transform);
			// Durations are whole seconds, and the last stage runs to the period so the profile
			// reaches the right edge.
			int duree = (int) ((i != tableauTemps.Length - 1) ? tableauTemps[i+1] - tableauTemps[i] : period - cumulatedTime);
			newInstance.transform.localScale = new Vector3(newInstance.transform.localScale.x * duree, newInstance.transform.localScale.y,newInstance.transform.localScale.z);
			newInstance.transform.Translate(cumulatedTime * finalArea.rect.width * finalArea.transform.lossyScale.x/period, tableauConsignes[i]/height*finalArea.rect.height * finalArea.transform.lossyScale.y, 0);
			cumulatedTime += duree;

			if (tableauConsignes[i] < 0.6f) {
				newInstance.GetComponent<Image>().color = color[0];
			} else if (tableauConsignes[i] < 0.75f) {
				newInstance.GetComponent<Image>().color = color[1];
			} else if (tableauConsignes[i] < 0.9f) {
				newInstance.GetComponent<Image>().color = color[2];
			} else if (tableauConsignes[i] < 1.1f) {
				newInstance.GetComponent<Image>().color = color[3];
			} else if (tableauConsignes[i] < 1.5f) {
				newInstance.GetComponent<Image>().color = color[4];
			} else if (tableauConsignes[i] < 2.2f) {
				newInstance.GetComponent<Image>().color = color[5];
			} else {
				newInstance.GetComponent<Image>().color = color[6];
			}

			if(i != 0 && drawVerticalLine) {
				GameObject newVerticalLine = Object.Instantiate(newImage, newInstance.transform.position, new Quaternion(), finalArea.transform);
				int jLeft = (tableauConsignes[i-1] < tableauConsignes[i]) ? i : i-1;
				float horizontalThickness = Mathf.Min(workoutLineWidth, newImage.transform.localScale.x*(tableauTemps[jLeft+1] - tableauTemps[jLeft])*finalArea.rect.width);
				newVerticalLine.transform.localScale = new Vector3(1/finalArea.rect.width*horizontalThickness, -Mathf.Abs(tableauConsignes[i-1]-tableauConsignes[i])/height, 1);
				if(tableauConsignes[i-1] > tableauConsignes[i]) {
					newVerticalLine.transform.Rotate(0, 0, 180);
				}
				if (tableauConsignes[jLeft] < 0.6f) {
					newVerticalLine.GetComponent<Image>().color = color[0];
				} else if (tableauConsignes[jLeft] < 0.75f) {
					newVerticalLine.GetComponent<Image>().color = color[1];
				} else if (tableauConsignes[jLeft] < 0.9f) {
					newVerticalLine.GetComponent<Image>().color = color[2];
				} else if (tableauConsignes[jLeft] < 1.1f) {
					newVerticalLine.GetComponent<Image>().color = color[3];
				} else if (tableauConsignes[jLeft] < 1.5f) {
					newVerticalLine.GetComponent<Image>().color = color[4];
				} else if (tableauConsignes[jLeft] < 2.2f) {
					newVerticalLine.GetComponent<Image>().color = color[5];
				} else {
					newVerticalLine.GetComponent<Image>().color = color[6];
				}
			}
		}

		// Recorded segments pivot on their left middle so each one is centred on its line, and
		// they are half as thick as the stage bars.
		newRectTransformComponent.pivot = new Vector2(0,0.5f);
		newImage.transform.localScale -= new Vector3(0,newImage.transform.localScale.y/2,0);//workload have half the height
		newImage.GetComponent<Image>().color = point.GetComponent<Image>().color;
		cumulatedTime = 0;
		// One segment joins each pair of consecutive samples, which are one second apart
		// horizontally.
		for (int i = 0; i < record.Count - 1; i ++) {
			GameObject newInstance = Object.Instantiate(newImage, bottomLeft, new Quaternion(), finalArea.transform);
			Vector3 targetPoint = bottomLeft + new Vector3((cumulatedTime + 1) * finalArea.rect.width * finalArea.transform.lossyScale.x/period, record[i+1]/initialFTP/height*finalArea.rect.height * finalArea.transform.lossyScale.y, 0);
			newInstance.transform.Translate(cumulatedTime * finalArea.rect.width * finalArea.transform.lossyScale.x/period, record[i]/initialFTP/height*finalArea.rect.height * finalArea.transform.lossyScale.y, 0);
			// World width of one second on the x axis. Since each segment's horizontal step is
			// exactly that width, the cosine of its angle is 1/relativeDistance: a flat segment
			// gives distance 1 and 0°.
			float One_pixel = (finalArea.TransformPoint(finalArea.rect.width,0,0) - finalArea.TransformPoint(0,0,0)).x / period;
			float relativeDistance = Vector3.Distance(newInstance.transform.position, targetPoint) / One_pixel;
			newInstance.transform.localScale = new Vector3(newInstance.transform.localScale.x * relativeDistance, newInstance.transform.localScale.y,newInstance.transform.localScale.z);
			newInstance.transform.Rotate(Vector3.forward, Mathf.Acos(1/relativeDistance)*180/Mathf.PI*(targetPoint.y < newInstance.transform.position.y ? -1 : 1));
			cumulatedTime ++;
		}
		Destroy(newImage);
	}

	/// <summary>
	/// Moves the player icon and the target label along the chart each physics step, and stores a
	/// power sample whenever race time enters a new second.
	/// </summary>
	void updateGraphWorkout() {
		if (tableauTemps.Length == 0) return; // the automatic training has no stage: no chart
		float period = 5 + tableauTemps[tableauTemps.Length - 1];
		float time = _niveau.ftemps_course;
		float pixelByDuree = workoutArea.rect.width * workoutArea.transform.lossyScale.x/period;
		// A vertical span of 0 to 3 × FTP, matching drawWorkout.
		float pixelByPower = workoutArea.rect.height * workoutArea.transform.lossyScale.y/3;//We assume that the intensity won't scale with the size of the user interface
		Vector3 bottomLeft = workoutArea.TransformPoint(-workoutArea.rect.width/2, -workoutArea.rect.height/2,0);
		if (iconPlayer) {
			//Sets the playericon
			float newHorizontalPositionPlayerIcon;
			// A one-stage workout keeps the icon centred; before the start and in the last 2.5 s,
			// the icon keeps its current x.
			if(tableauTemps.Length == 1) {
				newHorizontalPositionPlayerIcon = pixelByDuree*period/2;
			} else if (time < 0 || time > period - 2.5f) {
				newHorizontalPositionPlayerIcon = iconPlayer.transform.position.x - bottomLeft.x;
			} else {
				newHorizontalPositionPlayerIcon = time*pixelByDuree;
			}

			float newVerticalPositionPlayerIcon = Preferences.speedToPower(_antStride.valeurSpeed) / initialFTP;
			// Power is capped at 3 × FTP so the icon stays inside the chart, then raised by half
			// the bar thickness to sit on the bars.
			newVerticalPositionPlayerIcon = (newVerticalPositionPlayerIcon > 3 ? 3 : newVerticalPositionPlayerIcon) * pixelByPower + workoutLineWidth/2*workoutArea.transform.lossyScale.y;
			iconPlayer.transform.position = bottomLeft + new Vector3(newHorizontalPositionPlayerIcon, newVerticalPositionPlayerIcon, 0);
		}
		if (consigneText) {
			// Centres the label under the current stage; the last stage is 5 s wide on the chart,
			// so its middle is 2.5 s after its start.
			float timeCurrentTarget = tableauTemps[indiceConsigneEnCours];
			if (tableauTemps.Length == indiceConsigneEnCours + 1) {
				timeCurrentTarget += 2.5f;
			} else {
				timeCurrentTarget += (tableauTemps[indiceConsigneEnCours+1] - tableauTemps[indiceConsigneEnCours]) / 2;
			}
			consigneText.transform.position = bottomLeft + new Vector3(pixelByDuree*timeCurrentTarget, 0, 0);
		}

		// Race time 12.3 then 13.01 gives floors 12 and 13, so one sample is stored. Nothing is
		// stored on the results scene or while lastSave is -1.
		if(Mathf.Floor(time) > Mathf.Floor(lastSave) && lastSave != -1 && !_niveau.sceneresultats) {
			record.Add(Preferences.speedToPower(_antStride.valeurSpeed));
			lastSave = time;
			// Markers go on samples 1, 6, 11 and so on, at the icon's position, only on
			// multi-stage charts and before the last 2.5 s.
			if (point && time <= period - 2.5f && tableauTemps.Length != 1 && record.Count % 5 == 1) {
				GameObject newPoint = Object.Instantiate(point, iconPlayer.transform.position, new Quaternion(), workoutArea.transform);
				newPoint.SetActive(true);
			}
		}
	}

    void FixedUpdate()
    {
		if (isOn) {
			if(_mainMenuControl == null) {
				_mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();
			}
            //Vérifie si l'objet anT recherche a enfin été enregistré dans notre variable
            if(_antStride != null && typeCapteurDefini == false && _antStride.strideType != 7)
            {
                // Adopts the sensor type once and restarts at stage 0, so the targets are shown in
                // the right unit.
                estAvecPuissance = Preferences.estAvecPuissance(_antStride.strideType);
                typeCapteurDefini = true;
                majConsigne(retourneConsigne() * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue), _antStride.strideType);
                typeCapteur = _antStride.strideType;
                initialiseConsigne(0);
            }

	        if(_niveau != null) {
	        	// Moves forward at most one stage per FixedUpdate and never past the last one.
	        	if (_niveau.ftemps_course > prochainChangementConsigne && indiceConsigneEnCours + 1 < tableauConsignes.Length)
	            {
	                consigne = tableauConsignes[indiceConsigneEnCours + 1] * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
	                indiceConsigneEnCours++;
	                majConsigne(consigne, typeCapteur);
	                //Affichage d'informations
	                if (indiceConsigneEnCours + 1 < tableauTemps.Length)
	                {
	                    string infoFinalDisplay = "";
	                    //Première partie concernant la consigne
	                    if (estAvecPuissance)
	                    {
	                        infoFinalDisplay += Mathf.Floor(consigne).ToString() + "W ";//Affichage en watt
	                    }
	                    else
	                    {
	                        infoFinalDisplay += ((Mathf.Floor(10 * Preferences.powerToSpeed(consigne))) / 10).ToString() + " km/h ";
	                    }
	                    //Deuxième partie concernant la durée d'affichage de cette consigne
	                    if (tableauTemps[indiceConsigneEnCours + 1] - tableauTemps[indiceConsigneEnCours] >= 60)
	                    {
	                        int tempsAAfficher = (int)Mathf.Floor(tableauTemps[indiceConsigneEnCours + 1] - tableauTemps[indiceConsigneEnCours]);//On arrondit
	                        infoFinalDisplay += "for " + (tempsAAfficher / 60).ToString() + "min";
	                        if ((tempsAAfficher % 60) != 0)
	                        {
	                            infoFinalDisplay += " " + (tempsAAfficher % 60).ToString() + "s";
	                        }
	                    }
	                    else
	                    {
	                        infoFinalDisplay += "for " + (tableauTemps[indiceConsigneEnCours + 1] - tableauTemps[indiceConsigneEnCours]).ToString() + "s";
	                    }
	                    _mainMenuControl.afficherInGameInfo(infoFinalDisplay, 3);
	                    // Reached only when a later stage exists, so
	                    // tableauTemps[indiceConsigneEnCours + 1] is in range.
	                    prochainChangementConsigne = tableauTemps[indiceConsigneEnCours + 1];
	                }
	                else if (indiceConsigneEnCours > 0)
	                {
	                    // The last stage has started, so no further change time is set.
	                    _mainMenuControl.afficherInGameInfo("End of training session...\n Cool down and recover till the finish line!", 3);
	                }
	            }
	            // updateGraphWorkout reads the stride speed, so it waits until the sensor
	            // component has been found.
	            if (workoutArea && _antStride) {
	            	updateGraphWorkout();
	            }
	        } else {
	        	_niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
	        }
	        
	        // Redraws the chart when drawVerticalLine is toggled at run time.
	        if(oldDrawVert != drawVerticalLine && workoutArea) {
	        	drawWorkout();
	        }
			// Draws the final chart once when finalWorkout turns true and the chart is hidden,
			// then shows it; clearing finalWorkout hides it again.
			if (finalArea && finalWorkout && !finalAreaAnimator.GetBool("Visible")) {
				drawFinalWorkout();
				finalAreaAnimator.SetBool("Visible", true);
			} else if (finalArea && !finalWorkout && finalAreaAnimator.GetBool("Visible")) {
				finalAreaAnimator.SetBool("Visible", false);
			}
	    }
    }

	/// <summary>
	/// This redraws the profile, clears the recorded samples and resets lastSave so that
	/// recording resumes from second 0.
	/// </summary>
	public void restartWorkout() {
		//Initialisation du premier pallier de l'entraînement
        initialiseConsigne(0);
        // Redrawing clears any markers left from the previous attempt along with the old chart.
        drawWorkout();
		record.Clear();
		lastSave = 0;
	}
}
