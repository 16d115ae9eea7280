using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Alternates two sequences: all of frames, then every third sprite of frames2, with a pause of
/// tempsAttente seconds before each sequence.
/// </summary>
public class animateGIFMultiplayer : MonoBehaviour
{
    // An array containing the sprites to be iterated through
    public Sprite[] frames;
    public Sprite[] frames2;

    // A timer for assessing how long to show each sprite
    public float frameRate = 0.05f;
    private bool partie1 = true;
    public float tempsAttente;
    private float attenteEnCours;

    // Index to hold which sprite is currently displayed in the array
    private int currentImage;

    void Start()
    {
        // Begin at the first sprite in the sprite-sheet
        currentImage = 0;

        // Execute the ChangeImage method repeatedly according to the frame rate set in the Inspector
        InvokeRepeating("ChangeImage", 0.05f, frameRate);
    }

    void ChangeImage()
    {
        // Advance to the next sprite in the sprites array OR start over at the first sprite
        if (partie1 == true && attenteEnCours > tempsAttente)
        {
            if (currentImage == frames.Length - 1)
            {
                currentImage = 0;
                partie1 = false;
                attenteEnCours = 0;

            }
            else
            {
                currentImage++;
            }

            GetComponent<Image>().sprite = frames[currentImage];

        }

        // The check is not an else, so after frames finishes this block can run on the same tick
        // once the pause has elapsed; because of that reset it waits for the next pause first.
        if (partie1 == false && attenteEnCours > tempsAttente)
        {
            // Steps by 3; it stops once the index is within 3 of the end, so the last few sprites
            // may be skipped.
            if (currentImage >= frames2.Length - 3)
            {
                currentImage = 0;
                partie1 = true;
                attenteEnCours = 0;

            }
            else
            {
                currentImage += 3;
            }

            GetComponent<Image>().sprite = frames2[currentImage];

        }

        // Elapsed time is approximated as one frameRate per tick.
        attenteEnCours += frameRate;


    }
}
