/*
 * Reshapes a Dreamteck SplineComputer so it follows a smooth curve through the children of
 * Waypoint. upDateSpline drives the process: Initialization collects the waypoints, then for each
 * spline point FindNearestWaypoint picks the closest one and ChangementWaypoint builds two cubic
 * Bézier segments from the waypoint before it, through it, to the next. GetTValue then finds the
 * curve parameter nearest the point, and GetPoint moves the point there. The control points P0 to
 * P6, lambda, i0 and the sample array are shared state that these calls must set in this order.
 */
using UnityEngine;
using Photon;
using ExitGames.Client.Photon;
using Dreamteck.Splines;

public class SplineComputerModifier : MonoBehaviour {

    public GameObject Waypoint;
    public SplineComputer splineComputer;
    public Transform[] targets;
    public int currentWaypoint = 1;
    public int nextWaypoint = 2;
    public int nextNextWaypoint = 3;
    private Vector3 splinePosition;

    /// <summary>
    /// Number of samples per Bézier segment.
    /// </summary>
    private int nbPointsEntreWaypoints = 10;
    public float distanceEntreWaypoints=20f;
    /// <summary>
    /// Handle length factor: lambda = 0.25 * distanceEntreWaypoints, so a distance of 20 gives
    /// handles 5 units long.
    /// </summary>
    private float klambda=0.25f;
    /// <summary>
    /// Holds 3 * nbPointsEntreWaypoints samples. Slots 10 to 19 hold the first segment and slots 20
    /// to 29 the second, so together they trace parameters 0 to 1.9 in steps of 0.1.
    /// </summary>
    public Vector3[] pointsEntreWaypoints;
    public GameObject prefabToCreate;
    public GameObject parentObject;
    public float ti;

    private SplinePoint[] points;

    public Vector3 P0;
    public Vector3 P1;
    public Vector3 P2;
    public Vector3 P3;
    public Vector3 P4;
    public Vector3 P5;
    public Vector3 P6;
    /// <summary>
    /// Index of the nearest sample, kept between GetTValue calls as the starting guess.
    /// </summary>
    public int i0;
    private float lambda;

    public void upDateSpline()
    {
        // Points are read and written back in world space, so spline points and waypoint positions
        // can be compared directly.
        points = splineComputer.GetPoints(Dreamteck.Splines.SplineComputer.Space.World);
        Initialization();
        for (int i = 0; i < points.Length; i++)
        {
            // The nearest waypoint becomes the middle point P3, so the segments start one waypoint
            // earlier; index 0 wraps around to the last waypoint.
            int indiceWpt = FindNearestWaypoint(i);
            if (indiceWpt > 0)
            {
                ChangementWaypoint(indiceWpt-1);
            } else if (indiceWpt == 0)
            {
                ChangementWaypoint(targets.Length-1);
            }
            float t = GetTValue(points[i].position);
            Vector3 pointBezier = GetPoint(t);
            Debug.Log("Point "+i.ToString()+": "+ points[i].position.x.ToString()+" "+ points[i].position.y.ToString()+" "+ points[i].position.z.ToString()+" "+ pointBezier.x.ToString()+" "+ pointBezier.y.ToString()+" "+ pointBezier.z.ToString()+" "+ indiceWpt.ToString());
            points[i].SetPosition(pointBezier);
        }
        splineComputer.SetPoints(points, Dreamteck.Splines.SplineComputer.Space.World);
    }

    public void Initialization()
    {
        // GetComponentsInChildren returns Waypoint's own transform first, so that entry is
        // skipped; deeper descendants are included too. Waypoint needs at least one child,
        // otherwise targets is empty and indexing it fails.
        Transform[] wayPoints = Waypoint.GetComponentsInChildren<Transform>();
        targets = new Transform[wayPoints.Length - 1];
        for (int i=1;i<wayPoints.Length;i++)
        {
            targets[i - 1] = wayPoints[i];
        }
        // With a distance of zero or less, lambda keeps its previous value, which is 0 on first
        // use.
        if (distanceEntreWaypoints>0f)
        {
            lambda = klambda * distanceEntreWaypoints;
        }
        pointsEntreWaypoints = new Vector3[3*nbPointsEntreWaypoints];
    }

    public int FindNearestWaypoint(int indice)
    {
        int indiceNearestWpt = 0;
        // Squared distances keep the same order without square roots; on a tie, the lowest index
        // wins.
        float minSqrDistance = (points[indice].position - targets[0].position).sqrMagnitude;
        float sqrDistance;
        for (int i = 1; i < targets.Length; i++)
        {
            sqrDistance = (points[indice].position - targets[i].position).sqrMagnitude;
            if (sqrDistance < minSqrDistance)
            {
                indiceNearestWpt = i;
                minSqrDistance = sqrDistance;
            }
        }
        return indiceNearestWpt;
    }

    public void ChangementWaypoint(int newWaypoint)
    {
        currentWaypoint = newWaypoint;
        // The modulo wraps the indices, so the waypoints are treated as a closed loop.
        nextWaypoint = (newWaypoint+1) % targets.Length;
        nextNextWaypoint = (newWaypoint + 2) % targets.Length;

        Vector3 f1;
        Vector3 f2;
        Vector3 f3;

        float t = 0f;
        P0 = targets[currentWaypoint].position;
        P3 = targets[nextWaypoint].position;
        P6 = targets[(nextWaypoint + 1) % targets.Length].position;
        f1 = targets[currentWaypoint].forward;
        f2 = targets[nextWaypoint].forward;
        f3 = targets[(nextWaypoint + 1) % targets.Length].forward;
        // Handles follow each waypoint's forward axis. P1 leaves P0 along it, and P2 and P4 sit on
        // either side of P3 along P3's axis, so both segments meet at P3 with the same tangent
        // direction.
        P1 = P0 + lambda * f1;
        P2 = P3 - lambda * f2;
        P4 = P3 + lambda * f2;
        P5 = P6 - lambda * f3;
        float u = 0f; 
        for (int i = 0; i < nbPointsEntreWaypoints; i++)
        {
            // t runs from 0 to 0.9; each segment's end point is the start of the next.
            t = (float)i / nbPointsEntreWaypoints;
            u = 1f - t;
            float t2 = t * t;
            float t3 = t * t * t;
            pointsEntreWaypoints[nbPointsEntreWaypoints+i] = u * u * u * P0 + 3 * u * u * t * P1 + 3 * u * t2 * P2 + t3 * P3;
            pointsEntreWaypoints[2 * nbPointsEntreWaypoints + i] = u * u * u * P3 + 3 * u * u * t * P4 + 3 * u * t2 * P5 + t3 * P6;
        }
    }

    public float GetDstToPath(float t, Vector3 pos)
    {
        return (GetPoint(t) - pos).sqrMagnitude;
    }

    public float GetTValue(Vector3 pos)
    {
        float dstToBezier;
        float minDstToBezier = GetDstToPath(ti, pos);
        // Overwrites the first value, so the search starts from the sample at the previous i0.
        minDstToBezier = GetDstToPath(i0/ (float)nbPointsEntreWaypoints, pos);
        for (int i = 0; i < nbPointsEntreWaypoints; i++)
        {
            dstToBezier = GetDstToPath(i / ((float)nbPointsEntreWaypoints), pos);
            if (dstToBezier < minDstToBezier)
            {
                minDstToBezier = dstToBezier;
                i0 = i;
            }
        }
        // The second segment's samples here cover parameters 1.0 to 1.8 and give i0 values 10 to
        // 18; its last sample is used only as a chord end.
        for (int i = 0; i < nbPointsEntreWaypoints-1; i++)
        {
            dstToBezier = GetDstToPath(1+i / ((float)nbPointsEntreWaypoints), pos);
            if (dstToBezier < minDstToBezier)
            {
                minDstToBezier = dstToBezier;
                i0 = nbPointsEntreWaypoints+i;
            }
        } 
        // Refines the result by projecting pos onto the chord from sample i0 to sample i0+1. For
        // i0 = 3 and a projection halfway along, d/|b|² is 0.5 and the result is 0.3 + 0.05 =
        // 0.35. The value is not clamped, so a projection outside the chord gives a parameter
        // beyond it.
        Vector3 a = pointsEntreWaypoints[nbPointsEntreWaypoints + i0];
        Vector3 b = pointsEntreWaypoints[nbPointsEntreWaypoints + i0 + 1] - a;
        float d = Vector3.Dot(b, pos - a);
        return i0 / (float)nbPointsEntreWaypoints + d / (nbPointsEntreWaypoints * b.sqrMagnitude);
    }

    public Vector3 GetPoint(float t)
    {
        float u, t2, t3;
        // Below 1 the first segment is used; from 1 upward the second, with local parameter t - 1,
        // so 1.35 evaluates P3 to P6 at 0.35.
        if (t < 1) {
            u = 1 - t;
            t2 = t * t;
            t3 = t2 * t;
            return u * u * u * P0 + 3 * u * u * t * P1 + 3 * u * t2 * P2 + t3 * P3;
        }
        u = 2 - t;
        float t_1 = t - 1;
        float t_1_2 = t_1 * t_1 ;
        float t_1_3 = t_1_2 * t_1;
        return u * u * u * P3 + 3 * u * u * t_1 * P4 + 3 * u * t_1_2 * P5 + t_1_3 * P6;
    }
}
