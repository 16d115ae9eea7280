using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// A component for iterating through sprites like a flip-book animation.
/// </summary>
public class animateGIF : MonoBehaviour
{
    // An array containing the sprites to be iterated through
    public Sprite[] frames;

    // A timer for assessing how long to show each sprite
    public float frameRate = 0.05f;

    // Index to hold which sprite is currently displayed in the array
    private int currentImage;

    /// <summary>
    /// The first tick comes after 0.05 s whatever frameRate is; later ticks follow frameRate.
    /// </summary>
    void Start()
    {
        // Begin at the first sprite in the sprite-sheet
        currentImage = 0;

        // Execute the ChangeImage method repeatedly according to the frame rate set in the Inspector
        InvokeRepeating("ChangeImage", 0.05f, frameRate);
    }

    /// <summary>
    /// Loops through frames endlessly; an empty array would index out of range.
    /// </summary>
    void ChangeImage()
    {
        // Advance to the next sprite in the sprites array OR start over at the first sprite
        if (currentImage == frames.Length - 1)
        {
            currentImage = 0;
        }
        else
        {
            currentImage++;
        }

        GetComponent<Image>().sprite = frames[currentImage];
    }
}
