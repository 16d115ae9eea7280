/*
 * Keeps a camera at a fixed offset and angle from the player, switching between a direct set and a
 * mirrored set as the player's PlayerExtras.sensDirect changes. Start takes the first offsets from
 * the PositionCamera preference. Once a Player-tagged object exists, FixedUpdate replaces them:
 * the main camera gets a set chosen by the player's number, and a second camera gets its current
 * offset. LateUpdate applies the offsets after movement, and Update keeps the background object
 * fond behind the camera.
 */
using UnityEngine;

public class SmoothFollow2D_old : MonoBehaviour
{
    /// <summary>
    /// The single velocity store passed to every SmoothDamp call in LateUpdate.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private bool isDeltaSet;
    public Transform target;
    /// <summary>
    /// This background is kept at the camera's x and y, at z 20.
    /// </summary>
    public Transform fond;
    public float offsetX;
    public float offsetY;
    public float offsetZ;
    public bool isSecondCamera;
    public float offsetCoteX;
    public float offsetCoteY;
    public float offsetCoteZ;
    public float offsetArriereX;
    public float offsetArriereY;
    public float offsetArriereZ;
    /// <summary>
    /// Offset added to the target position while the player moves in the direct sense; deltaInv and
    /// eulAngleInv are used for the opposite sense.
    /// </summary>
    public Vector3 delta;
    public Vector3 deltaInv;
    public Vector3 eulAngle;
    public Vector3 eulAngleInv;
    public bool sensCameraDirect;

    // Use this for initialization
    void Start ()
    {

        // Preference 0 uses the camera's own starting position as the offset. Preference 1 uses
        // the offsetArriere fields and rotates the camera -90 degrees around y. Any other value
        // keeps the Inspector values.
        if (PlayerPrefs.GetInt("PositionCamera", 0) == 0)
        {
            delta = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            deltaInv = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        }
        if (PlayerPrefs.GetInt("PositionCamera", 0) == 1)
        {
            delta = new Vector3(offsetArriereX, offsetArriereY, offsetArriereZ);
            deltaInv = new Vector3(offsetArriereX, offsetArriereY, offsetArriereZ);
            transform.Rotate(new Vector3(0, -90, 0));
        }
        // Makes FixedUpdate recompute the offsets once the player appears; for player numbers 1 to
        // 6, or for a second camera, those replace the values chosen here.
        isDeltaSet = false;
        sensCameraDirect = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (target && fond!=null)
        {
            // The Vector4's fourth component is dropped when it converts to the Vector3 position.
            fond.position = new Vector4(transform.position.x, transform.position.y, 20f);
        }

    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Early out if we don't have a target
        if (!target)
            return;
        // The player is looked up by tag on every frame. The main camera needs it for sensDirect,
        // so it must have a PlayerExtras component.
        if (GameObject.FindGameObjectWithTag("Player") != null && !isSecondCamera)
        {
            if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().sensDirect)
            {
                // With a smooth time of 0, position and angles reach their goals almost at once.
                Vector3 targetPos = target.position + delta;
                transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, 0f);
                transform.eulerAngles = Vector3.SmoothDamp(transform.eulerAngles, eulAngle, ref velocity, 0);
            }
            else
            {
                Vector3 targetPos = target.position + deltaInv;
                transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, 0);
                transform.eulerAngles = Vector3.SmoothDamp(transform.eulerAngles, eulAngleInv, ref velocity, 0);
            }
        }

        // A second camera ignores the travel direction and always uses delta.
        if (isSecondCamera)
        {
            Vector3 targetPos = target.position + delta;
            transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, 0f);
        }
    }

    void FixedUpdate()
    {
        // Retries on every fixed step until the offsets are set. For the main camera, a player
        // number outside 1 to 6 leaves isDeltaSet false, so the search keeps repeating and the
        // Start offsets stay in use.
        if (!isDeltaSet && GameObject.FindGameObjectWithTag("Player") != null)
        {
            GameObject joueur = GameObject.FindGameObjectWithTag("Player");
            // setting deltas for main camera
            if (!isSecondCamera)
            {
                Debug.Log("Delta Camera set...");
                // Each case mirrors its set for the opposite direction by negating the x offset
                // and the y angle. For number 1, delta (-5.86, 3, -0.55) becomes deltaInv (5.86,
                // 3, -0.55) and the yaw 75.29 becomes -75.29. The camera also snaps to the direct
                // angles right away.
                switch (joueur.GetComponent<PlayerExtras>().number)
                {
                    case 1:
                        delta = new Vector3(-5.86f, 3f, -0.55f);
                        deltaInv = new Vector3(5.86f, 3f, -0.55f);
                        eulAngle = new Vector3(14.0600004f, 75.2900009f, -0.0410000011f);
                        eulAngleInv = new Vector3(14.0600004f, -75.2900009f, -0.0410000011f);
                        transform.eulerAngles = new Vector3(14.0600004f, 75.2900009f, -0.0410000011f);
                        isDeltaSet = true;
                        break;
                    case 2:
                        delta = new Vector3(-5.86f, 3f, 0);
                        deltaInv = new Vector3(5.86f, 3f, 0);
                        eulAngle = new Vector3(13.136f, 84, -1);
                        eulAngleInv = new Vector3(13.136f, -84, -1);
                        transform.eulerAngles = new Vector3(13.136f, 84, -1);
                        isDeltaSet = true;
                        break;
                    case 3:
                        delta = new Vector3(-5.86f, 3f, 0);
                        deltaInv = new Vector3(5.86f, 3f, 0);
                        eulAngle = new Vector3(13.136f, 96, 1);
                        eulAngleInv = new Vector3(13.136f, -96, 1);
                        transform.eulerAngles = new Vector3(13.136f, 96, 1);
                        isDeltaSet = true;
                        break;
                    case 4:
                        delta = new Vector3(-5.86f, 3f, -0.55f);
                        deltaInv = new Vector3(5.86f, 3f, -0.55f);
                        eulAngle = new Vector3(14.0600004f, 105, 0.0410000011f);
                        eulAngleInv = new Vector3(14.0600004f, -105, 0.0410000011f);
                        transform.eulerAngles = new Vector3(14.0600004f, 105, 0.0410000011f);
                        isDeltaSet = true;
                        break;
                    case 5:
                        delta = new Vector3(-5.86f, 3f, -0.55f);
                        deltaInv = new Vector3(5.86f, 3f, -0.55f);
                        eulAngle = new Vector3(14.0600004f, 111f, 0.737999976f);
                        eulAngleInv = new Vector3(14.0600004f, -111f, 0.737999976f);
                        transform.eulerAngles = new Vector3(14.0600004f, 111f, 0.737999976f);
                        isDeltaSet = true;
                        break;
                    case 6:
                        delta = new Vector3(-5.86f, 3f, -0.55f);
                        deltaInv = new Vector3(5.86f, 3f, -0.55f);
                        eulAngle = new Vector3(14.0600004f, 69.0630035f, -0.737999976f);
                        eulAngleInv = new Vector3(14.0600004f, -69.0630035f, -0.737999976f);
                        transform.eulerAngles = new Vector3(14.0600004f, 69.0630035f, -0.737999976f);
                        isDeltaSet = true;
                        break;
                }
            }
            else
            {
                // A second camera keeps whatever offset it has from the player at the moment the
                // player is first found.
                target = joueur.transform;
                delta = new Vector3(transform.position.x - joueur.transform.position.x, transform.position.y - joueur.transform.position.y, transform.position.z - joueur.transform.position.z);
                isDeltaSet = true;
            }
        }
            
    }
}
