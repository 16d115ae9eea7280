using UnityEngine;

public class rotationSimple : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // One full turn around z per loop, repeated without end.
        iTween.RotateBy(this.gameObject, iTween.Hash("z", 1, "easeType", "linear", "loopType", "loop", "name", "working"));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
