/*
 * Copies the prefab at this object and at each child, shifting each copy by dstEntreJoueurs ×
 * number along its anchor's right axis. The first copy is detached before the child loop, so it is
 * not copied again, and it becomes parent of the others.
 */
using UnityEngine;

public class WaypointGenerator : MonoBehaviour
{
    public GameObject prefabToCreate;
    public float dstEntreJoueurs;
    public int number;
    public void GeneratePrefabs()
    {
        GameObject firstCopy = Instantiate(prefabToCreate, this.transform);
        firstCopy.transform.position = firstCopy.transform.position + dstEntreJoueurs * number * this.transform.right;
        firstCopy.transform.SetParent(null);

        foreach (Transform child in transform)
        {
            GameObject childCopy = Instantiate(prefabToCreate, child);
            childCopy.transform.position = childCopy.transform.position + dstEntreJoueurs * number * child.transform.right;
            childCopy.transform.SetParent(firstCopy.transform);
        }

    }
}
