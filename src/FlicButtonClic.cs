/*
 * Connects Unity to an Android Java receiver for a hardware button. Start loads the saved button
 * id and clears the click counters. Each action calls a static Java method on jcReceveur and does
 * nothing while that reference is null. grab and connectToBoutonAvecAdresse call it directly,
 * while flicGrabButton and manualConnect post the call to the Android UI thread through
 * playerActivityContext.
 */
using UnityEngine;

public class FlicButtonClic : MonoBehaviour
{
    public string idButton = "00:00:5e:00:53:01";

    public string nomBouton = "";

    AndroidJavaClass jcReceveur;
    AndroidJavaObject receveur;
    AndroidJavaClass jcActivite;

    public int nbSimpleClics = 0;
    public int nbDbleClics = 0;
    public int nbHoldClics = 0;
    
    AndroidJavaRunnable javaRunnable;
    
    AndroidJavaObject playerActivityContext;
    
    public bool flicButtonActive = false;
    
    private void Start()
    {
        // Replaces the field's default or inspector value with the saved id, or with an empty
        // string when none is saved.
        idButton = PlayerPrefs.GetString("flicButtonId", "");

        nbSimpleClics = 0;
        nbDbleClics = 0;
        nbHoldClics = 0;
    }

    void FixedUpdate()
    {
        //Nothing to do
    }
    
    public void grab()
    {
        if(jcReceveur != null)
            jcReceveur.CallStatic("grabButtonActivity");
    }
    
    public void connectToBoutonAvecAdresse()
    {
        string button_id;

        try
        {
            button_id = PlayerPrefs.GetString("flicButtonId");
        }
        catch
        {
            button_id = "";
        }

        // Nothing is sent when no id has been saved.
        if(jcReceveur != null && !button_id.Equals(""))
            jcReceveur.CallStatic("connectToBoutonAvecAdresse", button_id);
    }

    public void flicGrabButton()
    {
        if(jcReceveur != null)
            playerActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        jcReceveur.CallStatic("grabButton");
                    }));
    
    }
    
    public void manualConnect()
    {
        if(jcReceveur != null)
            playerActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        jcReceveur.CallStatic("manualConnect");
                    }));
    }
    
    public void OnDestroy()
    {
    }
    

}
