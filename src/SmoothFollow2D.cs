/*
 * Drives a level camera. A fixed step first finds the Player-tagged object; after that, each
 * LateUpdate either keeps a side view of it (second camera) or, for the main camera, places itself
 * according to posCamera: behind the player, above it, or above the runner holding a chosen rank.
 * Most moves go through PlaceCamera, which eases position and rotation toward their goals instead
 * of jumping.
 */
using UnityEngine;

public class SmoothFollow2D : MonoBehaviour
{
    public Transform target;
    public float distance = 5f;
    public float height = 3.5f;
    public float heightDamping = 2f;
    public float rotationDamping = 3f;
    private Vector3 velocity = Vector3.zero;
    private bool isDeltaSet;
    /// <summary>
    /// A second camera skips the starting position in Start and uses the fixed side view in
    /// LateUpdate.
    /// </summary>
    public bool isSecondCamera = false;
    /// <summary>
    /// Selects the main camera's view: 0 is behind, 1 is above, and 2, 3 and 4 are above the
    /// runners ranked 1, 3 and 6. Any other value leaves the camera where it is.
    /// </summary>
    public int posCamera = 0;
    public Vector3 delta;
    GameObject joueur;
    MoveOnPath3 mop;

    // Place the script in the Camera-Control group in the component menu
    [AddComponentMenu("Camera-Control/Smooth Follow")]
    void Start() {

        // Rescaled levels pull the camera in to 2.5 units back and 1.53 up, against 5 and 3.5
        // normally.
        if (Preferences.shouldRescaleLevelCamera())
        {
            distance = 2.5f;
            height = 1.53f;
        } else
        {
            distance = 5f;
            height = 3.5f;
        }

        if (!isSecondCamera)
        {
            // The main camera starts 25 units above the first target of the first waypoint in the
            // Niveau on the object named Parametres, so that object must exist at Start.
            transform.position = GameObject.Find("Parametres").GetComponent<Niveau>().waypoints[0].targets[0].position + new Vector3(0, 25f, 0);
        }
    }

    /// <summary>
    /// Each frame the position closes heightDamping*deltaTime*2 of the remaining gap; with
    /// heightDamping 2 and a 0.02 s frame, that is 8%. LookAt only computes the goal rotation,
    /// which is then blended in from the previous rotation by rotationDamping*deltaTime, so the
    /// camera turns gradually.
    /// </summary>
    void PlaceCamera(Vector3 pos, Vector3 lookAt)
    {
        transform.position = Vector3.Lerp(transform.position, pos, heightDamping * Time.deltaTime * 2);
        Quaternion previousRotation = transform.rotation;
        transform.LookAt(lookAt);
        transform.rotation = Quaternion.Lerp(previousRotation, transform.rotation, rotationDamping * Time.deltaTime);
    }

    void LateUpdate()
    {
        // Early out if we don't have a target
        if (!target)
            return;
        if (isSecondCamera)
        {
            // The side view sits 7 units to the target's right and 5 up, looking at a point 3
            // ahead and 2 up. A smooth time of 0 gives almost no lag.
            Vector3 targetPos = target.position + target.right * 7f + target.up * 5;
            transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, 0f);

            Vector3 lookPos = target.position + target.forward * 3f + target.up * 2;
            transform.LookAt(lookPos);
        }
        else
        {

            if (posCamera == 0) // cam normale superieure
            {
                // With distance 5 and height 3.5, the camera aims for 5 units behind and 3.5 above
                // the target, looking at a point 1.75 above it.
                PlaceCamera(target.position + target.forward * -distance + target.up * height, target.position + target.up * height / 2);
            }
            else if (posCamera == 1) // cam aerienne magie supérieure
            {
                // Placed directly with no easing, using the same rotation as the target.
                transform.position = target.position + target.forward * 1f + target.up * height;
                transform.rotation = target.rotation;
            }
            else if (posCamera == 2) // cam centrée sur 1er
            {
                // mop is set only once FixedUpdate has found the player. The search starts with
                // entry 2, so the array needs at least three entries. Entry 2 is replaced only
                // when its rank differs; the scan keeps the last match, and if no runner has rank
                // 1, entry 2 stays followed. The camera then eases to 30 units above and 15 back
                // along world z.
                Transform followed = mop._niveau.TableauJoueur[2].transform;
                if (mop._niveau.TableauJoueur[2].rang != 1)
                {
                    for (int j = 0; j != mop._niveau.TableauJoueur.Length; j++)
                    {
                        if (mop._niveau.TableauJoueur[j].rang == 1)
                        {
                            followed = mop._niveau.TableauJoueur[j].transform;
                        }
                    }
                }
                PlaceCamera(followed.position + Vector3.up * 30f + Vector3.forward * -15f, followed.position);
            }
            else if (posCamera == 3) // cam centrée sur 3eme
            {
                // Same search as above, for the runner ranked 3.
                Transform followed = mop._niveau.TableauJoueur[2].transform;
                if (mop._niveau.TableauJoueur[2].rang != 3)
                {
                    for (int j = 0; j != mop._niveau.TableauJoueur.Length; j++)
                    {
                        if (mop._niveau.TableauJoueur[j].rang == 3)
                        {
                            followed = mop._niveau.TableauJoueur[j].transform;
                        }
                    }
                }
                PlaceCamera(followed.position + Vector3.up * 30f + Vector3.forward * -15f, followed.position);
            }
            else if (posCamera == 4) // cam centrée sur dernier
            {
                // Same search as above, for the runner ranked 6.
                Transform followed = mop._niveau.TableauJoueur[2].transform;
                if (mop._niveau.TableauJoueur[2].rang != 6)
                {
                    for (int j = 0; j != mop._niveau.TableauJoueur.Length; j++)
                    {
                        if (mop._niveau.TableauJoueur[j].rang == 6)
                        {
                            followed = mop._niveau.TableauJoueur[j].transform;
                        }
                    }
                }
                PlaceCamera(followed.position + Vector3.up * 30f + Vector3.forward * -15f, followed.position);
            }
        }
    }

    void FixedUpdate()
    {
        // Runs until the player is found; isDeltaSet then stops the tag search on later steps.
        // target is replaced by the player's transform even if one was set in the Inspector.
        if (!isDeltaSet && joueur == null && GameObject.FindGameObjectWithTag("Player") != null)
        {
            joueur = GameObject.FindGameObjectWithTag("Player");
            mop = joueur.GetComponent<MoveOnPath3>();
            target = joueur.transform;
            isDeltaSet = true;
            if (isSecondCamera)
            {
                // Records the second camera's offset from the player at the moment the player is
                // found.
                delta = new Vector3(transform.position.x - joueur.transform.position.x, transform.position.y - joueur.transform.position.y, transform.position.z - joueur.transform.position.z);
            }
        }
    }
}
