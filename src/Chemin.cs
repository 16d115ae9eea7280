/*
 * Builds a path's waypoint list from the Transforms under this object in hierarchy order, filled
 * in Awake so it is ready before any Start runs.
 */
using UnityEngine;

public class Chemin : MonoBehaviour
{
    public Transform[] targets;

    private void Awake()
    {
        Transform[] wayPoints = GetComponentsInChildren<Transform>();
        targets = new Transform[wayPoints.Length-1];
        // Index 0 is this object's own Transform, so it is skipped.
        for (int i = 1; i < wayPoints.Length; i++)
        {
            targets[i-1] = wayPoints[i];
        }
    }
}
