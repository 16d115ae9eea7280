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
            TextCommand testCommand5 = new TextCommand(texteAAfficher);
            testCommand5.HorPosition = AbsCmdPosition.HorPositions.Center;
            controller.AddCommand(testCommand5);
        }
    }

    void restartAfficheur()
    {

        // event Text
        TextCommand testCommand = new TextCommand(texteAAfficher);
        testCommand.HorPosition = AbsCmdPosition.HorPositions.Center;
        controller.AddCommand(testCommand);

        PauseCommand pauseCommand1 = new PauseCommand(tempsAffichageClignotement);
        controller.AddCommand(pauseCommand1);

        // event Text empty
        TextCommand testCommand2 = new TextCommand("");
        testCommand2.HorPosition = AbsCmdPosition.HorPositions.Center;
        controller.AddCommand(testCommand2);

        PauseCommand pauseCommand2 = new PauseCommand(tempsAffichageClignotement);
        controller.AddCommand(pauseCommand2);


        CallbackCommand testCommand3 = new CallbackCommand(restartAfficheur);
        controller.AddCommand(testCommand3);

    }
    
    void FixedUpdate()
    {
    }
}
