using UnityEngine;

public class moveToStart : MonoBehaviour
{
    public float temps;
    public float xx = 100f;
    float x0;
    float vitesse;


    void Start()
    {
        x0 = transform.position.x;
        // For example, xx 100 and temps 5 give vitesse = 20 units/s.
        vitesse = xx/temps;
    }


    void FixedUpdate()
    {
        // This velocity change sets the x velocity to −vitesse every step and leaves y and z alone.
        GetComponent<Rigidbody>().AddForce(new Vector3(-GetComponent<Rigidbody>().velocity.x-vitesse,0f,0f),ForceMode.VelocityChange);
        // Once the object is xx − 1 units left of its start, the death animation runs. The object
        // is removed when the animator reaches the "Mort" state.
        if (transform.position.x < x0-xx+1)
        {
            GetComponent<Animator>().SetBool("mourir", true);
        }
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Mort"))
        {
            Destroy(this.gameObject);
        }
    }
}
