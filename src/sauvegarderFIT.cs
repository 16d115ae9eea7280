/*
 * Records one sample per wall-clock second of a race and turns the samples into a FIT activity
 * once the player finishes. FixedUpdate first waits for the level from MoveOnPath3, then appends
 * Enregistrement entries to activite. Each sample updates running means over 4, 59, 299 and 1199
 * samples, their best values and, in multiplayer, the climb. When PlayerExtras reports arrival, it
 * latches arrive, writes the file with EncodeMonitoringFile, and starts the upload, mail and
 * Strava steps or marks them done on the end screen. resetFit clears this state for the next race.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Timers;
using System.Runtime.CompilerServices;
using Dynastream.Fit;
using System.Linq;
using DateTime = System.DateTime;

public class sauvegarderFIT : MonoBehaviour
{

    uint[] temps;
    List<Enregistrement> activite;
    Dynastream.Fit.DateTime timeCreated;
    /// <summary>
    /// Wall-clock time of the last sample. A new sample is taken at the first fixed step more than
    /// one second after it, so spacing is slightly over one second and follows real time.
    /// </summary>
    DateTime tempsEnCours;
    /// <summary>
    /// Set true once the finish is handled; it stops sampling and keeps the export and upload steps
    /// from running twice until resetFit clears it.
    /// </summary>
    bool arrive;

    ANT_Mobile_Stride_HR _antStride;
    Niveau _niveau;
    StravaMailService _stravaMail;
    PlayerExtras _playerExtras;
    MainMenuControl _mainMenuControl;
    Text _commentaireResult;

    public float best5s;
    public float best1m;
    public float best5m;
    public float best20m;

    public float current5s;
    public float current1m;
    public float current5m;
    public float current20m;
    /// <summary>
    /// Offset added to x before it becomes a longitude. It is set to the level number times 100
    /// once the level is found, so level 3 gives 300.
    /// </summary>
    public float dec;
    public float totalClimb;
    /// <summary>
    /// lastHigh is the previous sample's scaled height, and totalClimb adds only the rises between
    /// consecutive samples.
    /// </summary>
    public float lastHigh;
    public bool firstHighSet = false;

    /// <summary>
    /// Read once in Start. It decides whether positions and climb are computed and whether the
    /// export writes latitude and longitude.
    /// </summary>
    public bool isMulti = false;

    // Start is called before the first frame update
    void Start()
    {
        activite = new List<Enregistrement>();
        tempsEnCours = DateTime.Now;

        _antStride = GetComponent<ANT_Mobile_Stride_HR>();
        _stravaMail = GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>();
        _playerExtras = GetComponent<PlayerExtras>();
        _mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();
        _commentaireResult = GameObject.Find("CommentaireResults").GetComponent<Text>();

        best5s = 0f;
        best1m = 0f;
        best5m = 0f;
        best20m = 0f;

        current5s = 0f;
        current1m = 0f;
        current5m = 0f;
        current20m = 0f;

        isMulti = Preferences.multiplayerOk();

    }

    /// <summary>
    /// Clears the samples, the rolling sums, best values, climb and altitude baseline, and the
    /// finish latch so the next race records a new activity.
    /// </summary>
    public void resetFit()
    {
        activite.Clear();
        arrive = false;
        best5s = best1m = best5m = best20m = 0f;
        current5s = current1m = current5m = current20m = 0f;
        totalClimb = 0f;
        firstHighSet = false;
    }



    void FixedUpdate()
    {

        if (_niveau == null)
        {
            // The level is fetched from MoveOnPath3 at each fixed step until one is found; nothing
            // is recorded until then.
            _niveau = GetComponent<MoveOnPath3>()._niveau;
            if (_niveau == null)
            {
                dec = 0;
                return;
            }
            else
            {
                dec = _niveau.numero * 100f;
            }
        }
        // Samples are taken only while the race clock is positive and before the finish latch is
        // set.
        if (DateTime.Now.CompareTo(tempsEnCours.AddSeconds(1)) > 0 && !arrive && _niveau.ftemps_course > 0)
        {

            float instSpeed = _antStride.valeurSpeed;
            // For these stride types the record's speed field holds a power estimate, so the
            // running means and bests below become power averages.
            if (_antStride.strideType == 5 || _antStride.strideType == 6
                || _antStride.strideType == 8 || _antStride.strideType == 9
                || (_antStride.strideType == 11 && Preferences.Instance.ridingMode)
                || _antStride.strideType == 1 || _antStride.strideType == 14)
            {
                float userWeight = 70;

                float instPower;
                if (instSpeed * 3.6f > 1.7f)
                {
                    // With the fixed userWeight of 70, 20 km/h gives ((20 × 3.5 / 1000) × 70 −
                    // 0.435) / 0.01141 ≈ 391. At 1.7 km/h or below, power is 0.
                    instPower = (((instSpeed * 3.6f * 3.5f) / 1000) * userWeight - 0.435f) / 0.01141f;
                }

                else
                {
                    instPower = 0;
                }

                instSpeed = instPower;
            }
            Enregistrement newSave;
            if (isMulti)
            {
                int lat;
                int lon;
                if (Preferences.Instance.ridingMode)
                {
                    // Longitude and latitude are linear in x plus dec and in z. Riding mode scales
                    // the offset by 2.5/3 instead of 1/3, so the same move covers 2.5 times the
                    // angle, in line with the 2.5 distance factor applied at export.
                    lon = (int)(((7.2855358029894785E-06 * (transform.position.x + dec) * (2.5 / 3)) + 23.652624) * 1.1930465E+07);
                    lat = (int)(((1.2179047095976934E-05 * transform.position.z * (2.5 / 3)) + 79.648643) * 1.1930465E+07);
                }
                else
                {
                    lon = (int)(((7.2855358029894785E-06 * (transform.position.x + dec) * (1.0 / 3)) + 23.652624130249023) * 1.1930465E+07);
                    lat = (int)(((1.2179047095976934E-05 * transform.position.z * (1.0 / 3)) + 79.64864349365234) * 1.1930465E+07);
                }

                // The first sample only sets the baseline, so no climb is counted from a starting
                // height of zero.
                if (!firstHighSet)
                {
                    firstHighSet = true;
                }
                else if ((transform.position.y / (_playerExtras.mop.spaceDreamteck ? 6 : 2) > lastHigh ))
                {
                    totalClimb += (transform.position.y / (_playerExtras.mop.spaceDreamteck ? 6 : 2) - lastHigh);
                }


                lastHigh = transform.position.y / (_playerExtras.mop.spaceDreamteck ? 6 : 2);

                // Distance is stored as distanceParcourue divided by 3. The multiplayer record
                // also carries the computed position and the same scaled height.
                newSave = new Enregistrement(new Dynastream.Fit.DateTime(DateTime.Now), _playerExtras.distanceParcourue / 3, _antStride.valeurHR, instSpeed, lon, lat, transform.position.y / (_playerExtras.mop.spaceDreamteck ? 6 : 2));
            }
            else
            {
                newSave = new Enregistrement(new Dynastream.Fit.DateTime(DateTime.Now), _playerExtras.distanceParcourue / 3, _antStride.valeurHR, instSpeed);
            }
            activite.Add(newSave);


            // After the Add, index Count − 5 is the sample just outside the latest four, so
            // current5s stays the mean of the last 4 values. Until 4 samples exist it is a partial
            // sum over 4; a steady 200 gives 50, 100, 150, 200. The 1m, 5m and 20m blocks do the
            // same over 59, 299 and 1199 samples.
            if (activite.Count < 5)
            {
                current5s += instSpeed / 4;
            }
            else
            {
                current5s += (instSpeed - activite.GetRange(activite.Count - 5, 1).ToArray()[0].speed) / 4;
            }
            // Each best keeps the highest running mean seen. Because the early partial sums are
            // low, they never raise a best above the full-window mean.
            if (current5s > best5s)
            {
                best5s = current5s;
            }

            if (activite.Count < 60)
            {
                current1m += instSpeed / 59;
            }
            else
            {
                current1m += (instSpeed - activite.GetRange(activite.Count - 60, 1).ToArray()[0].speed) / 59;
            }
            if (current1m > best1m)
            {
                best1m = current1m;
            }

            if (activite.Count < 300)
            {
                current5m += instSpeed / 299;
            }
            else
            {
                current5m += (instSpeed - activite.GetRange(activite.Count - 300, 1).ToArray()[0].speed) / 299;
            }
            if (current5m > best5m)
            {
                best5m = current5m;
            }

            if (activite.Count < 1200)
            {
                current20m += instSpeed / 1199;
            }
            else
            {
                current20m += (instSpeed - activite.GetRange(activite.Count - 1200, 1).ToArray()[0].speed) / 1199;
            }
            if (current20m > best20m)
            {
                best20m = current20m;
            }


            // The clock restarts from this sample rather than from the previous deadline, so the
            // small delays add up over a race.
            tempsEnCours = DateTime.Now;
        }

        // Runs once per finish: it needs PlayerExtras.arrive, a race clock above 1, and the latch
        // still clear.
        if ((_playerExtras.arrive && !arrive) && _niveau.ftemps_course > 1)
        {
            arrive = true;
            _commentaireResult.text = "Saving .FIT file";
            // The file is written before any upload or mail step starts.
            EncodeMonitoringFile();

            // The workout is uploaded to the database only in multiplayer games or with the pro
            // version.
            if (RetainedUserPicksScript.Instance.multiplayerGame || Preferences.Instance.proVersion)
            {
                GameObject.Find("Interface").GetComponent<DataBaseManager>().startUploadWorkout();
            }
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                StravaMailService _smail = this.GetComponent<StravaMailService>();
                // When mail is not wanted or the user is not logged in, the end screen's mailSend
                // flag is set here so it does not wait. The Strava branch does the same with
                // stravaUpload.
                if (_smail.mail == true && Preferences.Instance.userLoggedIn == true)
                {
                    _commentaireResult.text = "Sending .FIT file per mail";
                    _smail.sendEmail();
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.mailSend = true;
                }

                if (_smail.strava == true && Preferences.Instance.userLoggedIn == true)
                {
                    _commentaireResult.text = "Uploading to Strava";
                    GameObject.Find("Interface").GetComponent<MainMenuControl>().stravaObject.SetActive(false);
                    _smail.stravaUpload();
                }
                else
                {
                    _mainMenuControl.temoinFinJeu.stravaUpload = true;
                }
            } else
            {
                // Without a network, neither mail nor Strava runs; the Strava service is told, and
                // its stravaDone is set to 1.
                _stravaMail.infoInternetNotReachable();
                _stravaMail.stravaDone = 1;
            }
        }

    }

    /// <summary>
    /// Builds the same FIT messages as EncodeMonitoringFile, but in a MemoryStream. The finished
    /// bytes go to the Strava service's uploadData instead of a file.
    /// </summary>
    public void EncodeMonitoringFileTVOS()
    {
        Enregistrement[] loc_records = activite.ToArray();

        MemoryStream memStream = new MemoryStream();
        // Create the FIT encoder and write all messages in the array

        Encode encoder = new Encode(memStream);

        FileIdMesg fileIdMesg = new FileIdMesg();
        // The second SetManufacturer call replaces this first value.
        fileIdMesg.SetManufacturer(1);
        fileIdMesg.SetType(Dynastream.Fit.File.Activity);
        fileIdMesg.SetManufacturer(Manufacturer.Development);
        fileIdMesg.SetProductName("Arcade Fitness with barometer");
        fileIdMesg.SetSerialNumber(123456789);

        encoder.Write(fileIdMesg);

        SessionMesg sessionMesg = new SessionMesg();
        if (Preferences.Instance.ridingMode)
        {
            sessionMesg.SetSport(Sport.Cycling);
        }
        else
        {
            sessionMesg.SetSport(Sport.Running);
        }
        encoder.Write(sessionMesg);

        // One RecordMesg is reused for every record, so a field set for an earlier record, such as
        // heart rate, stays set when a later record skips that setter.
        RecordMesg recordMesg = new RecordMesg();
        for (uint i = 0; i < loc_records.Length; ++i)
        {
            recordMesg.SetTimestamp(loc_records[i].dtime);

            if (Preferences.Instance.ridingMode)
            {
                // Riding mode multiplies the stored distance by 2.5.
                recordMesg.SetDistance(loc_records[i].distance * 2.5f);
            }
            else
            {
                recordMesg.SetDistance(loc_records[i].distance);
            }

                    // Heart rate is written only when the HRActive preference is 1 and the reading
                    // is above 1.
                    if(UnityEngine.PlayerPrefs.GetInt("HRActive", 0) == 1 && loc_records[i].frequenceCardiaque > 1)
                    recordMesg.SetHeartRate((byte)loc_records[i].frequenceCardiaque);

            // Power is written for the same stride types whose samples store power;
            // Convert.ToUInt16 rounds to the nearest whole number.
            if (_antStride.strideType == 5 || _antStride.strideType == 6
                || _antStride.strideType == 8 || _antStride.strideType == 9
                || (_antStride.strideType == 11 && Preferences.Instance.ridingMode)
                || _antStride.strideType == 1 || _antStride.strideType == 14)
            {
                recordMesg.SetPower(Convert.ToUInt16(loc_records[i].speed));
            }

            if (isMulti)
            {
                // Only multiplayer samples carry positions: gpsY is written as latitude and gpsX
                // as longitude.
                recordMesg.SetPositionLat(loc_records[i].gpsY);
                recordMesg.SetPositionLong(loc_records[i].gpsX);
            }

            encoder.Write(recordMesg);
        }

        // Close finishes the FIT data, so it must run before the bytes are copied out of the
        // stream.
        encoder.Close();
        _stravaMail.uploadData = memStream.ToArray();
        memStream.Dispose();
    }


    /// <summary>
    /// Writes the samples to Activity1.fit under persistentDataPath, replacing any earlier file,
    /// while other readers may still open it.
    /// </summary>
    public void EncodeMonitoringFile()
    {

        Enregistrement[] loc_records = activite.ToArray();

        DateTime start = DateTime.Now;


        using FileStream fitDest = new FileStream(Application.persistentDataPath + "/" + "Activity1.fit",
            FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

        Encode encoder = new Encode();
        encoder.Open(fitDest);

        Dynastream.Fit.DateTime dtime;

        if (loc_records.Length >= 1)
        {
            dtime = loc_records[0].dtime;
        }
        else
        {
            dtime = new Dynastream.Fit.DateTime(new Dynastream.Fit.DateTime(start).GetTimeStamp() - (60 * 60));
        }

        FileIdMesg fileIdMesg = new FileIdMesg();
        fileIdMesg.SetManufacturer(1);
        fileIdMesg.SetType(Dynastream.Fit.File.Activity);
        fileIdMesg.SetManufacturer(Manufacturer.Development);
        fileIdMesg.SetProductName("Arcade Fitness with barometer");
        fileIdMesg.SetSerialNumber(123456789);

        encoder.Write(fileIdMesg);

        SessionMesg sessionMesg = new SessionMesg();
        if (Preferences.Instance.ridingMode)
        {
            sessionMesg.SetSport(Sport.Cycling);
        }
        else
        {
            sessionMesg.SetSport(Sport.Running);
        }
        encoder.Write(sessionMesg);

        RecordMesg recordMesg = new RecordMesg();
        for (uint i = 0; i < loc_records.Length; ++i)
        {
            recordMesg.SetTimestamp(loc_records[i].dtime);

            if (Preferences.Instance.ridingMode)
            {
                recordMesg.SetDistance(loc_records[i].distance * 2.5f);
            }
            else
            {
                recordMesg.SetDistance(loc_records[i].distance);
            }

                    if(UnityEngine.PlayerPrefs.GetInt("HRActive", 0) == 1 && loc_records[i].frequenceCardiaque > 1)
                    recordMesg.SetHeartRate((byte)loc_records[i].frequenceCardiaque);

            if (_antStride.strideType == 5 || _antStride.strideType == 6
                || _antStride.strideType == 8 || _antStride.strideType == 9
                || (_antStride.strideType == 11 && Preferences.Instance.ridingMode)
                || _antStride.strideType == 1 || _antStride.strideType == 14)
            {
                recordMesg.SetPower(Convert.ToUInt16(loc_records[i].speed));
            }

            if (isMulti)
            {
                recordMesg.SetPositionLat(loc_records[i].gpsY);
                recordMesg.SetPositionLong(loc_records[i].gpsX);
            }

            encoder.Write(recordMesg);
        }

        // The encoder is closed first so its final data reaches the file before the stream closes.
        encoder.Close();
        fitDest.Close();
    }
}
