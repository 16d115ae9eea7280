using UnityEngine;

public class WaypointMaterialChange : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Hides the mesh when the scene starts. Needs a MeshRenderer on the same object.
        MeshRenderer r = this.GetComponent<MeshRenderer>();
        r.enabled = false;
    }
}
