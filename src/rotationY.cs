using UnityEngine;

public class rotationY : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // One full turn around y every 3 s, repeated without end.
        iTween.RotateBy(this.gameObject, iTween.Hash("y", 1, "time", 3f, "easeType", "linear", "loopType", "loop"));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
