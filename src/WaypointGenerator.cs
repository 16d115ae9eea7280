using UnityEngine;

public class WaypointGenerator : MonoBehaviour
{
    public GameObject prefabToCreate;
    public float dstEntreJoueurs;
    public int number;
    /// <summary>
    /// The first copy is placed dstEntreJoueurs × number along this object's right.
    /// </summary>
    public void GeneratePrefabs()
    {
        Transform tempParent = this.transform;

        GameObject obj = Instantiate(prefabToCreate, tempParent);
        obj.transform.position = obj.transform.position + dstEntreJoueurs * number * this.transform.right;
        // The copy is detached before the loop so it is not iterated as one of this object's
        // children.
        obj.transform.SetParent(null);

        // Each child gets a copy shifted along its own right, parented under the first copy.
        foreach (Transform child in transform)
        {
            tempParent = child;
            GameObject subObj = Instantiate(prefabToCreate, tempParent);
            subObj.transform.position = subObj.transform.position + dstEntreJoueurs * number * child.transform.right;
            subObj.transform.SetParent(obj.transform);
        }

    }
}
