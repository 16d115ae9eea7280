/*
 * Drives a Rigidbody along a looped chain of waypoint Transforms. Each stretch between two
 * consecutive waypoints is a quadratic Bézier curve, and its middle control point is where the two
 * waypoints' forward lines cross in the XZ plane. ChangementWaypoint sets the current and next
 * indices, rebuilds P1, P3 and the sampled point table, and GetTValue turns the nearest sample to
 * the body into a curve parameter, moving to the next waypoint when needed. Each FixedUpdate maps
 * that parameter through GetPoint and GetDirection to a target point and heading, pulls and moves
 * the body there, sets its yaw and applies a drive or braking force. Start must run first, because
 * it fills targets, allocates the table and builds the first curve.
 */
using System;
using UnityEngine;

public class MoveOnPath : MonoBehaviour {
	public Transform[] targets;
	public bool isBike;
	public int currentWaypoint = 0;
	private Vector3 splinePosition;
	private Vector3 oldSplinePosition;
	private Quaternion splineRotation;
	private Rigidbody myRigidbody;
	private bool jump = false;
	/// <summary>
	/// Holds 3 * nbPointsEntreWaypoints samples: slots nb..2nb-1 sample the current segment and
	/// slots 2nb..3nb-1 sample the following one.
	/// </summary>
	private Vector3[] pointsEntreWaypoints;
	private float ti;
	public float speed = 3;
	public int nextWaypoint = 1;
	public float epsilon = 0.2f;
	public float kangle = 3;
	public float impulse = 0.03f;
	private float rotationMax = 45f;
	private int nbPointsEntreWaypoints = 10;
	private Vector3 directionOnCurve;
	/// <summary>
	/// True walks waypoints by increasing index; false walks them by decreasing index with every
	/// forward vector negated.
	/// </summary>
	private bool sensDirect = true;
	public bool demiTourEffectue = true;
	public Vector3 P1;
	public Vector3 P3;
	public float distanceEntreWaypoint = 10f;
	/// <summary>
	/// Index of the nearest sample, counted from slot nb; it is kept between calls so the next
	/// search starts from it.
	/// </summary>
	public int i0;
	public Chemin chemin;
	public bool freiner;
	public bool repositionner;
	
	/// <summary>
	/// Squared distance in XZ only, so a jump does not change which sample counts as nearest; i may
	/// range from -nb to 2nb-1.
	/// </summary>
	public float GetDstToPath(int i) {
		Vector3 vectorPT = pointsEntreWaypoints[nbPointsEntreWaypoints + i] - myRigidbody.position;
		vectorPT.y = 0;
		return vectorPT.sqrMagnitude;
	}

	/// <summary>
	/// Indices wrap around the loop: with 5 targets, 4 leads to 0 going forward, and 0 leads to 4
	/// going backward, because C# % would give -1.
	/// </summary>
	public void ChangementWaypoint(int newWaypoint){
		if (sensDirect) {
			currentWaypoint = newWaypoint;
			nextWaypoint = (newWaypoint+1)%targets.Length;
		}
		else {
			currentWaypoint = newWaypoint;
			if (newWaypoint > 0) {
				nextWaypoint = (newWaypoint - 1) % targets.Length;
			} else {
				nextWaypoint = targets.Length - 1;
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
		// XZ cross product of the two tangents; it is zero when they are parallel and their lines
		// never cross, so the segment becomes straight with P1 at the midpoint, where the Bézier
		// formula in GetPoint reduces exactly to the straight line.
		float det = tB.x * tA.z - tB.z * tA.x;
		if (det == 0) {
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				P1 = A + (B - A) / 2f;
				t = (float)k / nbPointsEntreWaypoints;
				pointsEntreWaypoints[nbPointsEntreWaypoints + k] = Vector3.Lerp (A, B, t);
			}
		}
		else {
			// Cramer's rule for A + s*tA = B + M1*tB in x and z, so P1 is where the tangent lines
			// meet. For example, A=(0,0,0), tA=(0,0,1), B=(10,0,10), tB=(1,0,0) gives det=1,
			// M1=-10, P1=(0,0,10).
			float M1 = ((tA.x*(B.z - A.z) + (A.x - B.x)*tA.z) / det);
			P1 = B + M1 * tB;
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				t = (float)k / nbPointsEntreWaypoints;

				float u = 1 - t;
				// k stops at nb-1, so t only reaches 0.9; B itself is the first sample of the
				// following block.
				pointsEntreWaypoints[nbPointsEntreWaypoints+k] = u*u*A + 2*t*u*P1 + t*t*B;


			}
		}

		// Same construction for the following segment from B to C, with the crossing point
		// measured from C.
		float det2 = tC.x * tB.z - tC.z * tB.x;
		if (det2 == 0) {
			P3 = B + (C - B) / 2f;
			for(int k=0;k<nbPointsEntreWaypoints;k++){
				t = (float)k / nbPointsEntreWaypoints;
				pointsEntreWaypoints[2*nbPointsEntreWaypoints+k] =  Vector3.Lerp (B, C, t);
			}
		}
		else {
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
		// First scans the rest of the current segment from i0; the second loop reads slots 2nb+i
		// and stops one short, so the sample after i0 used for dir always exists.
		float dstToClosestPoint = GetDstToPath (i0);
		for (int i = i0+1; i < nbPointsEntreWaypoints; i++) {
			float dstToPath = GetDstToPath (i);
			if (dstToPath < dstToClosestPoint) {
				dstToClosestPoint = dstToPath;
				i0 = i;
			}
		}
		for (int i = 0; i < nbPointsEntreWaypoints - 1; i++) {
			float dstToPath = GetDstToPath (nbPointsEntreWaypoints + i);
			if (dstToPath < dstToClosestPoint) {
				dstToClosestPoint = dstToPath;
				i0 = nbPointsEntreWaypoints + i;
			}
		}
		Vector3 orig = pointsEntreWaypoints [nbPointsEntreWaypoints + i0];
		Vector3 dir = pointsEntreWaypoints [nbPointsEntreWaypoints + i0 +1] - orig ;
		dir.y = 0;
		// Projects the body's offset from the nearest sample onto the step to the next sample,
		// giving a fraction of that step scaled by its squared length.
		float tfortPrecis = Vector3.Dot (dir, myRigidbody.position - orig);
		// A nearest sample on the following segment advances the waypoint; orig and dir stay valid
		// because they hold world positions.
		if (i0 >= nbPointsEntreWaypoints) {
			if (sensDirect) {
				ChangementWaypoint ((currentWaypoint + 1) % targets.Length);
			} else {
				if (currentWaypoint > 0) {
					ChangementWaypoint ((currentWaypoint - 1) % targets.Length);
				} else {
					ChangementWaypoint (targets.Length - 1);
				}	
			}
			i0 -= nbPointsEntreWaypoints;

		}
		// Sample index plus fractional step: with nb=10, i0=3 and the body halfway along dir, t =
		// 0.3 + 0.5/10 = 0.35.
		float t = (float)i0 / nbPointsEntreWaypoints + tfortPrecis/(nbPointsEntreWaypoints*dir.sqrMagnitude);
		Debug.Log ("i0 : " + i0 + "t : " + t + " waypoint : " + currentWaypoint);
		// Out of range, the whole part of t moves into the waypoint index. With 6 targets and
		// waypoint 4, t=2.3 gives waypoint 0 and t=0.3; with waypoint 1, t=-1.6 gives waypoint 5
		// and t=0.4.
		if (t > -1.5f && t < 1.5f)
			return t;
		else {
			if (t > 0) {
				ChangementWaypoint ((Mathf.FloorToInt (t) + currentWaypoint) % targets.Length);
				t %= 1f;
			} else {
				if (currentWaypoint + Mathf.FloorToInt (t) > 0) {
					ChangementWaypoint ((currentWaypoint + Mathf.FloorToInt (t)) % targets.Length);
				} else {
					ChangementWaypoint ((targets.Length + currentWaypoint + Mathf.FloorToInt (t)) % targets.Length);
				} t = t - Mathf.Floor (t);
			}

		}
		return t;
	}

	/// <summary>
	/// Evaluates the current segment's Bézier from the live waypoint positions: t=0 gives the
	/// current waypoint and t=1 the next one.
	/// </summary>
	public Vector3 GetPoint(float t){
		float u = 1 - t;
		return u * u * targets [currentWaypoint].position + 2 * t* u *  P1 + t * t * targets [nextWaypoint].position;

	}

	/// <summary>
	/// Half the Bézier derivative; only its direction matters to LookRotation.
	/// </summary>
	public Vector3 GetDirection(float t){
		return (1 - t) * (P1 - targets[currentWaypoint].position) + t * (targets [nextWaypoint].position - P1);

	}

	
	/// <summary>
	/// The tagged parent's own Transform comes first and is skipped, so targets holds its
	/// descendants; the table must exist before ChangementWaypoint writes into it.
	/// </summary>
	void Start () {
		pointsEntreWaypoints = new Vector3[3 * nbPointsEntreWaypoints];
		Transform[] wayPoints = GameObject.FindGameObjectWithTag ("Waypoints").GetComponentsInChildren<Transform>();
		targets = new Transform[wayPoints.Length-1];
		for (int i = 1; i < wayPoints.Length; i++) {
			targets [i-1] = wayPoints [i];
		}
		myRigidbody = GetComponent<Rigidbody>();
		myRigidbody.MovePosition(targets[currentWaypoint].position);
		if (!sensDirect) {
			myRigidbody.MoveRotation (myRigidbody.rotation * Quaternion.Euler (0f, 180f, 0f));
		}
		ChangementWaypoint(currentWaypoint);
	}

	/// <summary>
	/// The first press flips direction and rebuilds from the old next waypoint so the body stays on
	/// the same stretch. FixedUpdate clears isKinematic on its next step, so the else branch runs
	/// only if J is pressed again before then.
	/// </summary>
	private void demitour(){
		if (!myRigidbody.isKinematic) {
			sensDirect = !sensDirect;
			ChangementWaypoint(nextWaypoint);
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
	/// Keys are read per frame here; the jump flag adds a second, smaller impulse on the next
	/// physics step.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown (KeyCode.Space)) {
			jump = true;
			myRigidbody.AddForce (new Vector3 (0, 10, 0), ForceMode.Impulse);

		}
		if (Input.GetKeyDown (KeyCode.J)) {
			demitour ();
		}
	}

	private void FixedUpdate(){
		// The spline target must be refreshed before the pull, the move and the rotation read it.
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
		Vector3 derivative = GetDirection(t);
		splineRotation = Quaternion.LookRotation(derivative, Vector3.up);
		derivative.y = 0;
		ti = t;
		
	}

	/* On met le train à la position sur la courbe, on y met tout les forces external hors forces d'impulsion*/
	private void SetToSplinePosition(){
		Vector3 positionSouhaitee = new Vector3 (splinePosition.x, myRigidbody.position.y, splinePosition.z);
		if (!freiner)
			myRigidbody.MovePosition(positionSouhaitee);
	}

	/// <summary>
	/// Yaw comes from the curve tangent; pitch and roll stay as physics left them.
	/// </summary>
	private void HandcarRotation(){
		float x = myRigidbody.rotation.eulerAngles.x;
		float y = splineRotation.eulerAngles.y;
		float z = myRigidbody.rotation.eulerAngles.z;

		myRigidbody.rotation = Quaternion.Euler(x, y, z);
	}

	private void WheelTorque() {

		// Speed of the spline point between physics steps, in XZ.
		Vector3 v = 1/Time.fixedDeltaTime*(splinePosition - oldSplinePosition);
		v.y = 0;

		float kangleTrap = 10f;
		if (currentWaypoint != nextWaypoint && !freiner) {
			// Forward push of 10*(speed² - |v|²), clamped to 0..50: speed 3 and |v|=2 give 50, and
			// |v|=3 gives none.
			myRigidbody.AddRelativeForce (new Vector3 (0, 0, Mathf.Clamp (kangleTrap * speed*speed - kangleTrap * v.sqrMagnitude, 0, 50)));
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
			if (freiner && sqrCurveSpeed< 2f && repositionner) {
				myRigidbody.MovePosition(GetPoint (ti));
				repositionner = false;
				freiner = false;
			}
		}

		// Stored for the next step's velocity.
		oldSplinePosition = splinePosition;
		
	}
}
