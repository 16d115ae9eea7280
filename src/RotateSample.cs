/*
 * Runs an end-of-game waiting screen. A looping iTween spin named working plays until all three of
 * the mail, Strava and Google flags are set, or until more than 60 seconds of fixed-step time have
 * passed since topDepartAffichage was called. The spin is then stopped once and the menu button
 * appears, plus the replay button outside multiplayer games. Other scripts set the public flags;
 * the Strava flag starts true unless the stravaAuto preference is 1.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RotateSample : MonoBehaviour
{
    public bool stravaUpload = false;
    public bool mailSend = false;
    public bool googleSaved = false;
    public float tempsAffichage = 0;
    public bool augmenterTemps = false;

    public bool animationStopped;

    public GameObject boutonMain;
    public GameObject boutonReplay;
    public GameObject boutonStrava;
    public MainMenuControl mmc;
    public bool finGameSelected;
    // Start is called before the first frame update
    void Start()
    {
        iTween.RotateBy(this.gameObject, iTween.Hash("z", 1, "easeType", "linear", "loopType", "loop", "name", "working"));
        tempsAffichage = 0;
        boutonMain.SetActive(false);
        boutonReplay.SetActive(false);
        // With stravaAuto equal to 1 the flag starts false, so the screen waits for an upload to
        // report; otherwise Strava counts as already done.
        if (PlayerPrefs.GetInt("stravaAuto", 0) == 1)
        {
            stravaUpload = false;
        }
        else
        {
            stravaUpload = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // This is checked every frame, so the button and text steps repeat on each frame the
        // condition holds; animationStopped and finGameSelected keep the one-time steps from
        // repeating.
        if (((mailSend && stravaUpload && googleSaved)) || (tempsAffichage > 60))
        {
            if (!animationStopped)
            {
                animationStopped = true;
                try
                {
                    iTween.StopByName("working");
                } catch
                {
                    Debug.Log("Itween working animation not found");
                }
                
            }
            boutonMain.SetActive(true);
            // The non-short-circuit & still reads finGameSelected when mmc is null. The latch is
            // set even when the quit panel is showing and no default button gets selected.
            if (mmc != null & !finGameSelected)
            {
                finGameSelected = true;
                if (!mmc.isShowingQuitPanel) {
                    StartCoroutine(mmc.selectSelectable(mmc.finJeuDefaultButton));
                }
                
            }
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                boutonReplay.SetActive(true);
            }
            if (GameObject.Find("CommentaireResults").GetComponent<Text>() != null)
            {
                GameObject.Find("CommentaireResults").GetComponent<Text>().text = "";
            }

            
        }
    }

    public void topDepartAffichage()
    {
        augmenterTemps = true;
    }

    private void FixedUpdate()
    {
        if (augmenterTemps)
        {
            // Time grows only in fixed steps and stays 0 until topDepartAffichage is called.
            tempsAffichage += Time.fixedDeltaTime;
        }
    }

   
}
