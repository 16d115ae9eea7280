using UnityEngine;

public class WheelContact : MonoBehaviour
{
    //This provides simple collision detection for wheels and is called in various scripts
    //where you need to check if wheel is touching.
    public bool inCollision;

    // Use this for initialization
    void Start ()
    {
        //default collision value is false
    }

    void OnCollisionEnter(Collision col)
    {

            inCollision = true;

    }

    void OnCollisionExit(Collision col)
    {
        inCollision = false;
    }
    /// <summary>
    /// Stay sets the flag again every physics step while touching, so it recovers when one of
    /// several contacts exits.
    /// </summary>
    void OnCollisionStay(Collision collisionInfo)
    {
        inCollision = true;
    }
}
