/*
 * Moves a Rigidbody along a looped chain of waypoints like MoveOnPath, but its curve parameter
 * covers two Bézier segments: t in [0,1) runs from the current to the next waypoint through P1,
 * and t in [1,2) runs on to nextNextWaypoint through P3. GetTValue steps forward from the last
 * parameter ti in 0.01 increments, measuring each point with GetPoint, and moves to the next
 * waypoint once the nearest point passes 1. FixedUpdate turns that parameter into a target point
 * and heading, pulls and moves the body, and pushes it along the tangent toward a speed scaled by
 * the ground slope found with a downward raycast. LateUpdate then clamps pitch and, unless isBike
 * is set, levels the body.
 */
using System;
using UnityEngine;

public class MoveOnPath2 : MonoBehaviour {
	public Transform[] targets;
	public int currentWaypoint = 0;
	public bool isBike;
	private Vector3 splinePosition;
	private Vector3 oldSplinePosition;
	private Quaternion splineRotation;
	private Vector3 splineDirection;
	private Rigidbody myRigidbody;
	private bool jump = false;
	private Vector3[] pointsEntreWaypoints;
	/// <summary>
	/// Last curve parameter; searches only move forward from it, so the body cannot be matched to
	/// an earlier part of the curve.
	/// </summary>
	private float ti;
	public float speed = 3;
	public int nextWaypoint = 1;
	/// <summary>
	/// End of the second segment, read by GetPoint and GetDirection when t &gt;= 1.
	/// </summary>
	public int nextNextWaypoint = 2;
	public float impulse = 10f;
	private float rotationMax = 45f;
	private int nbPointsEntreWaypoints = 10;
	private bool sensDirect = true;
	public bool demiTourEffectue = true;
	public Vector3 P1;
	public Vector3 P3;
	public bool freiner;
	public bool repositionner;
	
	/// <summary>
	/// Squared XZ distance from the body to the curve point at t.
	/// </summary>
	public float GetDstToPath(float t) {
		Vector3 vectorPT = GetPoint (t) - myRigidbody.position;
		vectorPT.y = 0;
		return vectorPT.sqrMagnitude;
	}

	/// <summary>
	/// Going backward, nextNext wraps too: with 5 targets, waypoint 1 gives next 0 and nextNext 4,
	/// and waypoint 0 gives 4 and 3.
	/// </summary>
	public void ChangementWaypoint(int newWaypoint){
		if (sensDirect) {
			currentWaypoint = newWaypoint;
			nextWaypoint = (newWaypoint+1)%targets.Length;
			nextNextWaypoint = (newWaypoint+2)%targets.Length;
		}
		else {
			currentWaypoint = newWaypoint;
			if (newWaypoint > 0) {
				nextWaypoint = (newWaypoint - 1) % targets.Length;
			} else {
				nextWaypoint = targets.Length - 1;
			}
			if (newWaypoint > 1) {
				nextNextWaypoint = (newWaypoint - 2) % targets.Length;
			} else {
				nextNextWaypoint = targets.Length -2 + newWaypoint;
			}

		}
			
		Vector3 A;
		Vector3 B;
		Vector3 C;
		Vector3 tA;
		Vector3 tB;
		Vector3 tC;
		if (sensDirect) {
			A = targets [currentWaypoint].position;
			B = targets [nextWaypoint].position;
			C = targets [(nextWaypoint + 1) % targets.Length].position;
			tA = targets [currentWaypoint].forward;
			tB = targets [nextWaypoint].forward;
			tC = targets [(nextWaypoint + 1) % targets.Length].forward;
		} else {
			int i;
			if (nextWaypoint > 0) {
				i = (nextWaypoint - 1) % targets.Length;
			} else {
				i = targets.Length -1;
			}
			A = targets [currentWaypoint].position;

			B = targets [nextWaypoint].position;
			C = targets [((i)%targets.Length)].position;

			tA = -targets [currentWaypoint].forward;
			tB = -targets [nextWaypoint].forward;
			tC =  -targets [((i)%targets.Length)].forward;
		}
		
		float t = 0f;
		// Parallel tangents give a straight segment whose midpoint control point keeps GetPoint on
		// the line.
		float det = tB.x * tA.z - tB.z * tA.x;
		if (det == 0) {
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				P1 = A + (B - A) / 2f;
				t = (float)k / nbPointsEntreWaypoints;
				pointsEntreWaypoints[nbPointsEntreWaypoints + k] = Vector3.Lerp (A, B, t);
			}
		}
		else {
			// Tangent-line intersection by Cramer's rule, as in the forward case.
			float M1 = ((tA.x*(B.z - A.z) + (A.x - B.x)*tA.z) / det);
			P1 = B + M1 * tB;
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				t = (float)k / nbPointsEntreWaypoints;

				float u = 1 - t;
				pointsEntreWaypoints[nbPointsEntreWaypoints+k] = u*u*A + 2*t*u*P1 + t*t*B;

				
			}
		}

		float det2 = tC.x * tB.z - tC.z * tB.x;
		if (det2 == 0) {
			P3 = B + (C - B) / 2f;
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				t = (float)k / nbPointsEntreWaypoints;
				pointsEntreWaypoints[2*nbPointsEntreWaypoints+k] =  Vector3.Lerp (B, C, t);
			}
		}
		else {
			// Crossing point of the tangents at B and C, measured from C; it shapes the t >= 1
			// half of GetPoint.
			float M2 = ((tB.x*(C.z - B.z) + (B.x - C.x)*tB.z) / det2);
			P3 = C + M2 * tC;
			
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				t = (float)k / nbPointsEntreWaypoints;

				float u = 1 - t;
				pointsEntreWaypoints[2 * nbPointsEntreWaypoints + k] = u * u * B + 2 * t * u * P3 + t * t * C;

				
			}
		}

		
	}

	/* T cherche de telle facon à ce que la courbe passe par tout les waypoints
	 */
	public float GetTValue () {
		// Tests at most about 200 points per call, from ti up to just below 2; on equal distances
		// the earlier t wins.
		float closestPointOnPath = ti;
		float dstToClosestPoint = GetDstToPath (ti);
		for (float t = ti; t < 2f; t+=0.01f) {
			float dstToPath = GetDstToPath (t);
			if (dstToPath < dstToClosestPoint) {
				dstToClosestPoint = dstToPath;
				closestPointOnPath = t;
			}
		}
		// Crossing 1 means the body has reached the next stretch. For example, 1.07 becomes 0.07
		// on the new segment that starts at the old next waypoint.
		if (closestPointOnPath >= 1) {
			if (sensDirect) {
				ChangementWaypoint ((currentWaypoint + 1) % targets.Length);
			} else {
				if (currentWaypoint > 0) {
					ChangementWaypoint ((currentWaypoint - 1) % targets.Length);
				} else {
					ChangementWaypoint (targets.Length - 1);
				}	
			}
			closestPointOnPath -= 1;			
		}
		ti = closestPointOnPath;
		return closestPointOnPath;
	}

	/// <summary>
	/// The second branch uses a = t - 1 as its local parameter; both branches give
	/// targets[nextWaypoint] at t=1, so the curve is continuous there.
	/// </summary>
	public Vector3 GetPoint(float t){
		if (t < 1) {
			float u = 1 - t;
			return u * u * targets [currentWaypoint].position + 2 * t * u * P1 + t * t * targets [nextWaypoint].position;
		} 
		else {
			float u = 2 - t;
			float a = t - 1;
			return u * u * targets [nextWaypoint].position + 2*a*u*P3 + a*a*targets[nextNextWaypoint].position;
		}
	}

	/// <summary>
	/// Half the derivative of whichever segment t falls on.
	/// </summary>
	public Vector3 GetDirection(float t){
		if (t < 1) {			
			return (1 - t) * (P1 - targets [currentWaypoint].position) + t * (targets [nextWaypoint].position - P1);

		} else {
			float u = 2 - t;
			float a = t - 1;
			return u * (P3 - targets [nextWaypoint].position) + a * (targets [nextNextWaypoint].position - P3);
		}
	}
	
	/// <summary>
	/// Seeding both spline positions at the first waypoint makes the first velocity in WheelTorque
	/// zero rather than the distance from the origin.
	/// </summary>
	void Start () {
		Transform[] wayPoints = GameObject.FindGameObjectWithTag ("Waypoints").GetComponentsInChildren<Transform>();
		targets = new Transform[wayPoints.Length-1];
		for (int i = 1; i < wayPoints.Length; i++) {
			targets [i-1] = wayPoints [i];
		}
		pointsEntreWaypoints = new Vector3[3 * nbPointsEntreWaypoints];
		myRigidbody = GetComponent<Rigidbody>();
		myRigidbody.MovePosition(targets[currentWaypoint].position);
		if (!sensDirect) {
			myRigidbody.MoveRotation (myRigidbody.rotation * Quaternion.Euler (0f, 180f, 0f));
		}
		ChangementWaypoint(currentWaypoint);
		splinePosition = targets [currentWaypoint].position;
		oldSplinePosition = targets [currentWaypoint].position;
	}

	private void demitour(){
		if (!myRigidbody.isKinematic) {
			sensDirect = !sensDirect;
			ChangementWaypoint(nextWaypoint);
			// The segment now runs the other way: the body's place on it is 1 - ti.
			ti = 1 - ti;
			myRigidbody.isKinematic = true;
			freiner = true;
			demiTourEffectue = false;
		}
		else {
			myRigidbody.isKinematic = false;
			freiner = false;
		}
	}

	/// <summary>
	/// Space only raises the flag; the impulse is applied on the next physics step.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown (KeyCode.Space)) {
			jump = true;
			
		}
		if (Input.GetKeyDown (KeyCode.J)) {
			demitour ();
		}
	}

	private void FixedUpdate(){
		// The target must be refreshed before the pull, the move, the yaw and the drive force read
		// it.
		UpdateSplinePositionAndRotation();
		Vector3 toSplinePosition = splinePosition - myRigidbody.position;
		toSplinePosition.y = 0;
		myRigidbody.AddForce(toSplinePosition * impulse, ForceMode.Impulse);
		SetToSplinePosition();
		HandcarRotation();

		WheelTorque ();
		if (jump) {
			myRigidbody.AddForce(new Vector3(0, 1, 0), ForceMode.Impulse);
			jump = false;
		}
		if (myRigidbody.isKinematic) {
			myRigidbody.isKinematic = false;
		}

	}
	private void UpdateSplinePositionAndRotation () {
		float t = GetTValue();
		splinePosition = GetPoint (t);
		splineDirection = GetDirection (t);
		splineRotation = Quaternion.LookRotation(splineDirection, Vector3.up);
		ti = t;
		
	}

	/* On met le train à la position sur la courbe, on y met tout les forces external hors forces d'impulsion*/
	private void SetToSplinePosition(){
		// Keeps the body's own height, so only XZ is snapped to the curve, and nothing moves while
		// braking.
		Vector3 positionSouhaitee = new Vector3 (splinePosition.x, myRigidbody.position.y, splinePosition.z);
		if (!freiner  ) 
			myRigidbody.MovePosition(positionSouhaitee);
	}

	private void HandcarRotation(){
		// Yaw from the curve tangent; pitch and roll are kept from the body.
		float x = myRigidbody.rotation.eulerAngles.x;
		float y = splineRotation.eulerAngles.y;
		float z = myRigidbody.rotation.eulerAngles.z;

		myRigidbody.rotation = Quaternion.Euler(x, y, z);
	}

	protected void LateUpdate () {
		// DeltaAngle maps 0..360 to -180..180, so 350 becomes -10 before the ±45 clamp.
		float x = Mathf.DeltaAngle (0f, transform.localEulerAngles.x);
		if (isBike) {
			RaycastHit hit;
			// For bikes, pitch becomes the signed angle between world up and the ground normal
			// around the body's right axis, from a hit within 100 units below.
			if (Physics.Raycast (transform.position, -Vector3.up, out hit, 100)) {
				Vector3 normal = hit.normal;
				x = Vector3.SignedAngle(Vector3.up, normal, transform.right);
			}
		}

		if (x < -rotationMax)
			x = -rotationMax;
		if (x > rotationMax)
			x = rotationMax;

		if (isBike) {
			transform.localEulerAngles = new Vector3(x, transform.localEulerAngles.y,0f);
		}
		else {
			// Non-bikes keep only yaw.
			transform.localEulerAngles  = new Vector3(0f, transform.localEulerAngles.y, 0f);
		}
	}

	private void WheelTorque() {

		// Speed of the spline point between steps, in XZ.
		Vector3 v = 1/Time.fixedDeltaTime*(splinePosition - oldSplinePosition);
		v.y = 0;
		Debug.Log ("v : " + v.magnitude);

		RaycastHit hit;
		float k = 1;
		if (Physics.Raycast (transform.position, -Vector3.up, out hit, 100)) {
			Vector3 normal = hit.normal;
			// The slope angle in degrees is converted to radians with 3.14; if the ray misses, k
			// stays 1.
			k = 1 + Mathf.Sin(Vector3.SignedAngle(Vector3.up, normal, transform.right)/180*3.14f);
		}
		float kangleTrap = 10f;
		if (currentWaypoint != nextWaypoint && !freiner) {
			Vector3 forceCelerite = GetDirection (ti);
			forceCelerite.y = 0;
			// Push along the flat tangent toward k*speed: a 30° slope gives k=1.5, target 4.5, and
			// with |v|=2 a force of 25, clamped to ±100 so it can also slow the body.
			myRigidbody.AddForce (forceCelerite.normalized*Mathf.Clamp (kangleTrap * (k * speed- v.magnitude), -100, 100), ForceMode.Force);
		} else{
			// Damping acceleration against v, used with a single target or while braking.
			myRigidbody.AddForce (new Vector3 (-11*v.x, -11*v.y, -11*v.z), ForceMode.Acceleration);
			freiner = false;
			float sqrCurveSpeed = v.sqrMagnitude;
			if (freiner && sqrCurveSpeed <2f && !demiTourEffectue) {
				sensDirect = !sensDirect;
				ChangementWaypoint(nextWaypoint);
				myRigidbody.MoveRotation (myRigidbody.rotation * Quaternion.Euler (0f, 180f, 0f));
				demiTourEffectue = true;
				freiner = false;
			}
		}

		// Stored for the next step's velocity.
		oldSplinePosition = new Vector3(splinePosition.x, splinePosition.y, splinePosition.z);
	}
}
