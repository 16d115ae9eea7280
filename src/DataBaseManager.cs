/*
 * Sends player statistics and finished workouts to a web service. Each coroutine gathers values
 * from the Parametres object, the Player-tagged object and Preferences, then serialises them with
 * JsonUtility and encrypts the JSON. The Base64 ciphertext and the plaintext length are wrapped in
 * a JSONEncrypted and sent with the user token as the Authorization header. A reply that contains
 * a message field is treated as an error. The workout flags form a handshake that FixedUpdate
 * closes one physics step after the request ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using SimpleJSON;
using easy;
using System.Text;

/// <summary>
/// JsonUtility writes these public fields under their exact names, so renaming a field changes the
/// JSON key.
/// </summary>
[Serializable]
public class JSONWorkout
{
    /// <summary>
    /// Holds the Photon room name in multiplayer, or "Off" in solo play.
    /// </summary>
    public string id_workout;
    
    public int id_player;
    
    public int id_level;
    
    public float time;
    
    public int nb_players;
    
    /// <summary>
    /// One plus the number of faster networked players who have arrived; see uploadWorkout.
    /// </summary>
    public int rank;
    
    /// <summary>
    /// Holds the ANT_Mobile_Stride_HR strideType, or -4 when moonRunTrouve is set.
    /// </summary>
    public int device_used;
    
    public int nb_players_touched;
    
    public int nb_points;
    
    public int nb_hurdle_contacts;
    
    public int fitness_level;
    
    public string fit_file;
    
    public int fit_file_length;
    
    /// <summary>
    /// The speed and power groups are filled in the alternative, so the group that is not filled
    /// stays 0.
    /// </summary>
    public float five_s_speed;
    
    public float one_m_speed;
    
    public float five_m_speed;
    
    public float twenty_m_speed;
    
    public int five_s_power;
    
    public int one_m_power;
    
    public int five_m_power;
    
    public int twenty_m_power;
    
    public bool is_running;
}



[Serializable]
public class JSONEncrypted
{
    public string encrypted_data;
    /// <summary>
    /// Character count of the plaintext JSON. It equals the UTF-8 byte count only for ASCII text.
    /// </summary>
    public int length;
}

public class DataBaseManager : MonoBehaviour
{

    /// <summary>
    /// Raised at the start of a workout upload. FixedUpdate lowers it one physics step after the
    /// request has finished.
    /// </summary>
    public bool wantToUploadWorkout = false;
    /// <summary>
    /// Stays true during an upload. Its false value is visible only from the end of the request
    /// until the next FixedUpdate.
    /// </summary>
    public bool workoutUploadTraite = true;
    public bool wantToUpdatePlayer = false;

    private void Start()
    {

        // Forces the idle state, overriding any values serialised from the inspector.
        wantToUploadWorkout = false;
        workoutUploadTraite = true;
        wantToUpdatePlayer = false;

    }
    
    public void startMAJPlayerInfo()
    {
        StartCoroutine(majPlayerInfo());
    }

    public System.Collections.IEnumerator majPlayerInfo()
    {

        // Waits one second before reading any scene value.
        yield return new WaitForSeconds(1f);
        
        wantToUpdatePlayer = true;

        var encryptionKey = "YOUR_ENCRYPTION_KEY";

        JSONPlayer file_to_upload = new JSONPlayer();

        Niveau parametres = GameObject.Find("Parametres").GetComponent<Niveau>();
        GameObject joueurLocal = GameObject.FindGameObjectWithTag("Player");

        file_to_upload.id = Preferences.Instance.tordalorUserId;
        file_to_upload.fitness_level = Preferences.niveauJoueurEquivalent(joueurLocal.GetComponent<PlayerExtras>().ftempsFinal);
        
        bool premier = false;
        if(joueurLocal.GetComponent<PlayerExtras>().classementFinal == 1)
            premier = true;
        // nb_points is only computed in multiplayer or in the pro version; otherwise it stays 0.
        // The first argument is the player's x divided by 2000, so x = 1000 gives 0.5.
        if(RetainedUserPicksScript.Instance.multiplayerGame || Preferences.Instance.proVersion)
            file_to_upload.nb_points = parametres.gameObject.GetComponent<NiveauGoogle>().retourneNbPoints(joueurLocal.transform.position.x / 2000f, premier, joueurLocal.GetComponent<PlayerExtras>().nbImpactPetard);

        file_to_upload.frog_unlocked = Preferences.Instance.frogUnlocked;
        file_to_upload.pig_unlocked = Preferences.Instance.pigUnlocked;
        file_to_upload.horse_unlocked = Preferences.Instance.horseUnlocked;

        // The cast truncates, so a distance of 1234.9 is sent as 1234.
        file_to_upload.total_distance = (int)Preferences.Instance.dstParcourue;
        file_to_upload.cycling_distance = (int)Preferences.Instance.cyclingDistance;
        Debug.Log("Cycling Distance : " + file_to_upload.cycling_distance);
        file_to_upload.time_played = (int)Preferences.Instance.timePlayed;
        file_to_upload.bombs_number = Preferences.Instance.nbBombes;
        file_to_upload.coins_number = Preferences.Instance.nbPieces;

        string jsonString = JsonUtility.ToJson(file_to_upload);
        
        byte[] cryptedData = Crypto.encrypt(jsonString, encryptionKey);

        string test = Crypto.decrypt(cryptedData, "");


        string jsonStringCrypted = JsonUtility.ToJson(new JSONEncrypted
        {
            encrypted_data = Convert.ToBase64String(cryptedData),
            length = jsonString.Length
        });

        string url = "https://workouts.example/api/users";

        byte[] data_byte = System.Text.Encoding.UTF8.GetBytes(jsonStringCrypted);

        using UnityWebRequest www = UnityWebRequest.Put(url, data_byte); //pas de formulaire a fournir

        // UnityWebRequest.Put attaches the bytes as a raw body, and the method is then set
        // explicitly.
        www.method = "PUT";
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);

        yield return www.SendWebRequest();//pour une requette web

        JSONNode resultatServeur = JSON.Parse(www.downloadHandler.text);

        // isNetworkError covers transport failures only. An HTTP error status reaches the else
        // branch, where only a message field in the body reports it.
        if (www.isNetworkError)
        {
            gameObject.GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
            Debug.Log("Error while updating user : " + www.error);
        }
        else
        {
            // A message field in the reply is shown through MainMenuControl and also logged.
            if (resultatServeur["message"] != null)
            {
                gameObject.GetComponent<MainMenuControl>().afficherInGameInfo(resultatServeur["message"]);
                Debug.Log("Error while updating user : " + resultatServeur["message"]);
            }
            else
            {
                Debug.Log("Player data saved");

            }

        }


    }


    public void startUploadWorkout()
    {
        StartCoroutine(uploadWorkout());
    }

    public System.Collections.IEnumerator uploadWorkout()
    {
        // Both flags go up before any work is done. workoutUploadTraite drops only once the
        // request has completed, whatever the outcome.
        wantToUploadWorkout = true;
        workoutUploadTraite = true;

        var encryptionKey = "YOUR_ENCRYPTION_KEY";

        JSONWorkout file_to_upload = new JSONWorkout();

        Niveau parametres = GameObject.Find("Parametres").GetComponent<Niveau>();
        GameObject joueurLocal = GameObject.FindGameObjectWithTag("Player");
        
        // In multiplayer the room name identifies the workout, and nb_players is
        // PUNMultiplayerManager.loadedPlayers. A solo upload uses "Off" and 1.
        if(RetainedUserPicksScript.Instance.multiplayerGame)
        {
            file_to_upload.id_workout = PhotonNetwork.room.Name;
            file_to_upload.nb_players = GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>().loadedPlayers;
        }
        else
        {
            file_to_upload.id_workout = "Off";
            file_to_upload.nb_players = 1;
        }

        file_to_upload.id_player = Preferences.Instance.tordalorUserId;
        file_to_upload.id_level = parametres.numero;
        file_to_upload.time = joueurLocal.GetComponent<PlayerExtras>().ftempsFinal;



        // Adds one for each arrived player with a NetworkPlayer component whose ftempsFinal is
        // lower than the local player's, found at index number - 1. Two such players give rank 3.
        // A tied time does not raise the rank.
        int rank = 1;
        for (int i = 0; i < parametres.tempsFinaux.Length; i++)
        {
            if (parametres.TableauJoueur[i].arrive)
            {
                if (parametres.TableauJoueur[i].ftempsFinal < parametres.TableauJoueur[joueurLocal.GetComponent<PlayerExtras>().number - 1].ftempsFinal)
                {
                    if (parametres.TableauJoueur[i].gameObject.GetComponent<NetworkPlayer>() != null)
                        rank++;
                }
            }
        }
        
        file_to_upload.rank = rank;

        if (joueurLocal.GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve)
            file_to_upload.device_used = -4;
        else
            file_to_upload.device_used = joueurLocal.GetComponent<ANT_Mobile_Stride_HR>().strideType;

        file_to_upload.nb_players_touched = joueurLocal.GetComponent<PlayerExtras>().nbImpactPetard;
        file_to_upload.nb_points = GameObject.Find("Parametres").GetComponent<NiveauGoogle>().retourneNbPoints(joueurLocal.transform.position.x / 2000f, (file_to_upload.rank == 1), joueurLocal.GetComponent<PlayerExtras>().nbImpactPetard);
        file_to_upload.nb_hurdle_contacts = parametres.joueurLocal.GetComponent<PlayerExtras>().nbContactHaie;

        file_to_upload.fitness_level = Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);

        sauvegarderFIT speedSaver = joueurLocal.GetComponent<sauvegarderFIT>();
        


        int strideType = joueurLocal.GetComponent<ANT_Mobile_Stride_HR>().strideType;

        // Stride types 5, 6, 8 and 9, and type 11 in riding mode, send the bests as power rounded
        // to integers, so 250.6 becomes 251. All other types send them as speeds multiplied by
        // 3.6, the factor from metres per second to kilometres per hour, so 5 becomes 18.
        if (strideType == 5 || strideType == 6 || strideType == 8 || strideType == 9 || (strideType == 11 && Preferences.Instance.ridingMode)) {
            file_to_upload.five_s_power = Mathf.RoundToInt(speedSaver.best5s);
            file_to_upload.one_m_power = Mathf.RoundToInt(speedSaver.best1m);
            file_to_upload.five_m_power = Mathf.RoundToInt(speedSaver.best5m);
            file_to_upload.twenty_m_power = Mathf.RoundToInt(speedSaver.best20m);
        } else {
            file_to_upload.five_s_speed = 3.6f * speedSaver.best5s;
            file_to_upload.one_m_speed = 3.6f * speedSaver.best1m;
            file_to_upload.five_m_speed = 3.6f * speedSaver.best5m;
            file_to_upload.twenty_m_speed = 3.6f * speedSaver.best20m;
        }

        file_to_upload.is_running = !Preferences.Instance.ridingMode;

        string jsonString = JsonUtility.ToJson(file_to_upload);

        Debug.Log("Unity workout : " + jsonString);

        byte[] cryptedData = Crypto.encrypt(jsonString, encryptionKey);
        
        string jsonStringCrypted = JsonUtility.ToJson(new JSONEncrypted
        {
            encrypted_data = Convert.ToBase64String(cryptedData),
            length = jsonString.Length
        });

        
        string url = "https://workouts.example/api/workouts";

        byte[] data_byte = System.Text.Encoding.UTF8.GetBytes(jsonStringCrypted);

        UnityWebRequest www = UnityWebRequest.Put(url, data_byte); //pas de formulaire a fournir

        // The body attached by Put is kept when the method is switched to POST.
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);

        yield return www.SendWebRequest();//pour une requette web

        if (www.isNetworkError)
        {
            gameObject.GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
            Debug.Log("Error workout upload : " + www.error);
        }
        else
        {
            // A message field is only logged here, whereas the player update also shows it on
            // screen.
            if (www.downloadHandler != null)
            {
                JSONNode resultatServeur = JSON.Parse(www.downloadHandler.text);
                if (resultatServeur["message"] != null)
                {
                    Debug.Log("Workout error : " + resultatServeur["message"]);
                }
                else
                {
                    Debug.Log("Workout data saved");
                }
            }
        }

        
        // Marks the request as finished. The next FixedUpdate sees this while wantToUploadWorkout
        // is still up and resets both flags.
        workoutUploadTraite = false;
    }

    
    private void FixedUpdate()
    {
        // Runs only in the first physics step after an upload ends, and returns the flags to their
        // idle values.
        if (wantToUploadWorkout && !workoutUploadTraite)
        {
            wantToUploadWorkout = false;
            workoutUploadTraite = true;
            
        }
    }
    
}
