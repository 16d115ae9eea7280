using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Rigidbody))]
public class GeneralSettings
{
    public float    gravityForce = 10f;
    public Vector3  gravityDirection = Vector3.down;
    public bool     gravityOverrideOnSurface;
    public string   movingPlatformTag = "Moving Platform";
    public bool     onMovingPlatform;

    /// <summary>
    /// Still serialized, only hidden in the Inspector.
    /// </summary>
    [HideInInspector]
    public bool     forceInfluence;

    [HideInInspector]
    public Vector3  gravityCurrentDirection = Vector3.down;
}

[System.Serializable]
public class MovementSettings
{
    public bool sliding;
	public bool isBike;
	public float maxHigh;
	public Niveau _niveau;
	public PlayerExtras _playerExtras;
	public ANT_Mobile_Stride_HR _antStride;


	public float                movementSpeed = 12f;
    public Vector3              movementDirection = new Vector3(1, 0, 0);


	[Range(0, 1)]
    public float                groundedVelocityInfluence = 4f;

    [Range(0, 1)]
    public float                airVelocityInfluence = 0.5f;

    public float                slideLimit = 35f;
   public float                 slideForce = 5000f;
    public string               slideTag = "Slide";
    public bool                 velocityMovement = true;
}

[System.Serializable]
public class RotationSettings
{
	/// <summary>
	/// Unity does not serialize nullable fields, so this and overrideVector stay null until set in
	/// code.
	/// </summary>
	public Vector3?             rotationDirection;
    public float                rotationSpeed = 5f;

    [Range(0, 1)]
    public float                airRotation = 0.1f;

    public bool                 velocityRotation;
    public Vector3?             overrideVector;
}

[System.Serializable]
public class PathSettings
{
	public Transform[] 			targets;
	public int 					currentWaypoint;
	public Vector3 				splinePosition;
	public Vector3 				oldSplinePosition;
	public Quaternion 			splineRotation;
	public Vector3 				splineDirection;
	public bool 				jump;
	public float 				impulse = 10.0f;
	public float 				rotationMax = 45.0f;
	public bool 				demiTourEffectue = true; 
	/// <summary>
	/// One and two ahead of currentWaypoint's default of 0.
	/// </summary>
	public int 					nextWaypoint = 1;
	public int 					nextNextWaypoint = 2;
	public float 				ti;
	public Vector3 				P1;
	public Vector3 				P3;
	public bool 				freiner;
}


/// <summary>
/// The character motor of the earlier movers: what the character touches, for the behaviours built
/// on AbstractBehaviour. collision.grounded is true when something solid is under the character,
/// collision.wallCollision when something solid touches its side. Both are rebuilt every physics
/// step from that step's collisions. Its settings classes are in Motor.cs.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Motor : MonoBehaviour
{
	[System.Serializable]
	public class CollisionInfo
	{
		public bool grounded;
		public bool wallCollision;
	}

	public CollisionInfo collision = new CollisionInfo();

	private Collider _collider;

	void Awake()
	{
		_collider = GetComponent<Collider>();
	}

	void FixedUpdate()
	{
		// The collision messages of this step set them again.
		collision.grounded = false;
		collision.wallCollision = false;
	}

	void OnCollisionEnter(Collision other)
	{
		contact(other);
	}

	void OnCollisionStay(Collision other)
	{
		contact(other);
	}

	/// <summary>
	/// The contact faces the axis on which the two volumes overlap least: the vertical one for
	/// ground under the feet (or a ceiling, which counts as neither), a horizontal one for a wall.
	/// </summary>
	void contact(Collision other)
	{
		Bounds propre = _collider.bounds;
		Bounds autre = other.collider.bounds;

		float dx = Mathf.Min(propre.max.x, autre.max.x) - Mathf.Max(propre.min.x, autre.min.x);
		float dy = Mathf.Min(propre.max.y, autre.max.y) - Mathf.Max(propre.min.y, autre.min.y);
		float dz = Mathf.Min(propre.max.z, autre.max.z) - Mathf.Max(propre.min.z, autre.min.z);

		if (dy <= dx && dy <= dz)
		{
			if (autre.center.y < propre.center.y)
			{
				collision.grounded = true;
			}
		}
		else
		{
			collision.wallCollision = true;
		}
	}
}
