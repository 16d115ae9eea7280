/*
 * Shows a text on a dot-matrix display in the scene, either steadily or blinking. Start sets the
 * frame sprite and takes the display's controller. For a distance indicator it builds the text
 * from distanceToGo followed by "k to go". Blinking queues text, pause, blank, pause and then a
 * callback that queues the same cycle again, so the cycle repeats for as long as the controller
 * keeps running commands.
 */
using UnityEngine;
using Leguar.DotMatrix;

public class DotMatrixDisplayClignotant : MonoBehaviour
{
    public DotMatrix dotMatrixDisplayInScene;

    public bool clignoter;

    private float tempsEnCours;

    private Controller controller;

    public string texteAAfficher = "";
    public float tempsAffichageClignotement = 0.5f;
    private bool texteAffiche = true;

    public bool indicateurDistance;
    public float distanceToGo;
    
    private string toGoComplement = "k to go";

    public Sprite spriteText;
    public Sprite spriteVide;

    public SpriteRenderer cadreImage;
    
    // Start is called before the first frame update
    void Start()
    {
        cadreImage.sprite = spriteText;
        controller = dotMatrixDisplayInScene.GetController();

        if(indicateurDistance)
        {
            if(Preferences.Instance.ridingMode)
            {
                texteAAfficher = distanceToGo.ToString() + toGoComplement;
            }
            else
            {
                // Outside riding mode the distance is divided by 2.5 and rounded to one decimal,
                // so 8 gives 3.2 and 6.3 gives 2.52, shown as 2.5. ToString uses the current
                // culture, so the decimal separator may be a comma.
                var dtg = Mathf.Round(10f * (distanceToGo / 2.5f)) / 10f;
                texteAAfficher = dtg.ToString() + toGoComplement;
            }
        }

        if (clignoter)
        {
            restartAfficheur();
        }
        else
        {
            //toujours affiché
            TextCommand textCommand = new TextCommand(texteAAfficher);
            textCommand.HorPosition = AbsCmdPosition.HorPositions.Center;
            controller.AddCommand(textCommand);
        }
    }

    void restartAfficheur()
    {

        // event Text
        TextCommand textCommand = new TextCommand(texteAAfficher);
        textCommand.HorPosition = AbsCmdPosition.HorPositions.Center;
        controller.AddCommand(textCommand);

        // Each half of the cycle lasts tempsAffichageClignotement, so the default of 0.5 gives one
        // blink per second.
        PauseCommand textPause = new PauseCommand(tempsAffichageClignotement);
        controller.AddCommand(textPause);

        // event Text empty
        TextCommand blankCommand = new TextCommand("");
        blankCommand.HorPosition = AbsCmdPosition.HorPositions.Center;
        controller.AddCommand(blankCommand);

        PauseCommand blankPause = new PauseCommand(tempsAffichageClignotement);
        controller.AddCommand(blankPause);


        CallbackCommand restartCommand = new CallbackCommand(restartAfficheur);
        controller.AddCommand(restartCommand);

    }
    
    void FixedUpdate()
    {
    }
}
