/*
 * Moves a racer each frame along its lane, either by following waypoint Transforms that are joined
 * into two back-to-back cubic Bézier curves (rebuilt at each waypoint), or by driving a Dreamteck
 * SplineFollower once the object has one. In waypoint mode, FixedUpdate calls
 * UpdateSplinePositionAndRotation. Its GetTValue finds the nearest sample on the curves and
 * advances the waypoint window. HandcarRotation then aligns the yaw, and WheelTorque turns
 * measured or AI speed, slope, endurance and gravity into _velocity, which Update applies through
 * the CharacterController. In spline mode, Update advances the follower by a slope-scaled speed
 * after probing the step with the controller, and treats jumps as a vertical offset. Start, or
 * GetTValue lazily, must fill targets, lambda and the sample array before any curve query.
 */
using UnityEngine;
using UnityEngine.UI;
using Dreamteck.Splines;
using System;

public class MoveOnPath3 : MonoBehaviour
{
    private CharacterController _controller;
    public Niveau _niveau;
    public PlayerExtras _playerExtras;
    public ANT_Mobile_Stride_HR _antStride;
    public bool joueurLocal = false;

    public Animator m_Animator;

    public SplineFollower follower;
    public bool touched = false;
    /// <summary>
    /// Weight of Animator layer 1, eased toward 0 every FixedUpdate at a rate of speed times
    /// deltaTime, whether grounded or not.
    /// </summary>
    private float currentWeight;
	
	/// <summary>
	/// Downward acceleration: WheelTorque subtracts it from ySpeed, and Jump uses it in the impulse
	/// square roots.
	/// </summary>
	public float gravite = 36f;
    public float jumpAmount;
    public float jumpHeight = 3f;

    public bool jumping = false;

    private float AIspeed;
    public float ySpeed;
    private float ks = 0.001728f;
    private float xSpeed;
    private float forceAvant;

    public bool test = false;

    /// <summary>
    /// Slope influence from 0 to 1: it grows by kaIncrease per physics step while the slope keeps
    /// its sign, and drops to 0 when the sign flips.
    /// </summary>
    private float ka = 0;
    /// <summary>
    /// Slope value. In waypoint mode it is 100 times the vertical part of the normalized path
    /// tangent, so it is positive when the path climbs in the travel direction.
    /// </summary>
    public float pente = 0;
    private float oldPente = 0;
    public float kaIncrease = 0.012f;
    public bool isOtherNetworkPlayer = false;
    public bool isGrounded = false;
    public int numm = 0; 

    /// <summary>
    /// Remote spline percent to converge on; -1 means nothing is pending, and Update consumes each
    /// value once and resets it to -1.
    /// </summary>
    public double percentSpline = -1;

    /// <summary>
    /// Divisor in the remote-position correction in Update. It is this field and not
    /// Time.deltaTime, so it must be non-zero whenever percentSpline is set.
    /// </summary>
    public float deltaTime;

    public bool spaceDreamteck = false;

    public float angleForce = 0f;
    public bool angleForceActive = false;

    public float speed = 3f;

    /// <summary>
    /// Window of waypoint indices: current to next bounds the first Bézier curve, next to next-next
    /// bounds the second. In reverse travel the indices step downward and wrap at 0.
    /// </summary>
    public int currentWaypoint = 1;
    public int nextWaypoint = 2;
    public int nextNextWaypoint = 3;

    public Transform[] targets;

    /// <summary>
    /// Samples per curve. This sets the resolution of the nearest-point search; the sample array
    /// holds three times this count.
    /// </summary>
    private int nbPointsEntreWaypoints = 10;

    public bool sensDirect = true;

    /// <summary>
    /// Handle length as a fraction of the waypoint spacing: with a spacing of 20, lambda is 0.25 *
    /// 20 = 5.
    /// </summary>
    private float klambda = 0.25f;

    /// <summary>
    /// False means a 180 degree turn is pending; the next FixedUpdate applies it and sets this back
    /// to true.
    /// </summary>
    public bool demiTourEffectue = true;

    public bool isBike = false;

    public Vector3 _velocityMultiplayer;

    public float maxYSpeed = 50f;

    private Vector3 splinePosition;
    private Vector3 oldSplinePosition;
    private Quaternion splineRotation;
    private Vector3 splineDirection;

    /// <summary>
    /// A grounded jump leaves jumpCount - 1 air jumps, which is 1 with the value 2.
    /// </summary>
    private int jumpsRemaining = 2;
    private int jumpCount = 2;
    public bool jump = false;

    /// <summary>
    /// Squared horizontal distance from pos to the curve point at t. The height is dropped, and the
    /// square root is skipped because callers only compare values.
    /// </summary>
    public float GetDstToPath(float t, Vector3 pos)
    {
        Vector3 d = GetPoint(t) - pos;
        d.y = 0f;
        return d.sqrMagnitude;
    }

    public float GetDstToPath(float t)
    {
        return GetDstToPath(t, transform.position);
    }
    /// <summary>
    /// Sample cache: indices nb..2nb-1 hold the first curve and 2nb..3nb-1 the second, where nb is
    /// nbPointsEntreWaypoints. It must be allocated before ChangementWaypoint writes into it.
    /// </summary>
    Vector3[] pointsEntreWaypoints;
    public float ti = 0;

    public float theta;

    /// <summary>
    /// Rebuilds the seven control points for the curves starting at newWaypoint in the current
    /// direction, then refills the sample cache from them.
    /// </summary>
    public void ChangementWaypoint(int newWaypoint){
        float t = 0;
        if(sensDirect){
            currentWaypoint = newWaypoint;
            nextWaypoint = (newWaypoint + 1) % targets.Length;
            nextNextWaypoint = (newWaypoint + 2) % targets.Length;

            t = 0;
            P0 = targets[currentWaypoint].position;
            P3 = targets[nextWaypoint].position;
            P6 = targets[(nextWaypoint + 1) % targets.Length].position;

            Vector3 fp1 = targets[currentWaypoint].forward;
            Vector3 fp2 = targets[nextWaypoint].forward;
            Vector3 fp3 = targets[(nextWaypoint + 1) % targets.Length].forward;

            // Each handle sits lambda along a waypoint's forward vector. P2, P3 and P4 lie on one
            // line through P3, so the two curves meet with a shared tangent.
            P1 = P0 + lambda * fp1;
            P2 = P3 - lambda * fp2;
            P4 = P3 + lambda * fp2;
            P5 = P6 - lambda * fp3;
        }
        else{
            currentWaypoint = newWaypoint;
            // Reverse wrap: from waypoint 0, the next waypoint is the last index.
            if(newWaypoint > 0){
                nextWaypoint = (newWaypoint - 1) % targets.Length;
            }
            else{
                nextWaypoint = targets.Length - 1;
            }

            if(newWaypoint > 1){
                nextNextWaypoint = (newWaypoint - 2) % targets.Length;
            }
            else{
                // With 10 targets, newWaypoint 1 gives 10 - 2 + 1 = 9 and newWaypoint 0 gives 8,
                // which is the index two steps back with wrap-around.
                nextNextWaypoint = targets.Length - 2 + (newWaypoint);
            }

            int indicePrev;
            if(nextWaypoint > 0){
                indicePrev = (nextWaypoint - 1) % targets.Length;
            }
            else{indicePrev = targets.Length - 1;}

            t = 0;
            P0 = targets[currentWaypoint].position;
            P3 = targets[nextWaypoint].position;
            P6 = targets[indicePrev%targets.Length].position;

            // The forward vectors are negated, so the handles point the way the racer travels when
            // it goes backward along the lane.
            Vector3 fp1 = - targets[currentWaypoint].forward;
            Vector3 fp2 = - targets[nextWaypoint].forward;
            Vector3 fp3 = - targets[indicePrev%targets.Length].forward;

            P1 = P0 + lambda * fp1;
            P2 = P3 - lambda * fp2;
            P4 = P3 + lambda * fp2;
            P5 = P6 - lambda * fp3;
        }

        float t_;
        // Samples each curve at t = i/nb, for i from 0 to nb-1; with nb = 10 that is 0, 0.1, …,
        // 0.9. The end point of a curve is never stored.
        for(int i=0; i<nbPointsEntreWaypoints; i++){
            t = (float)i / nbPointsEntreWaypoints;
            t_ = 1 - t;
            float tt = t*t;
            float ttt = t*t*t;
            pointsEntreWaypoints[nbPointsEntreWaypoints + i] = t_*t_*t_*P0 + 3*t_*t_*t*P1 + 3*t_*tt*P2 + ttt*P3;            
            pointsEntreWaypoints[2*nbPointsEntreWaypoints + i] = t_*t_*t_*P3 + 3*t_*t_*t*P4 + 3*t_*tt*P5 + ttt*P6;            
        }      
    }

    /// <summary>
    /// Control points: P0 to P3 define the first curve and P3 to P6 the second; P3 is the shared
    /// waypoint.
    /// </summary>
    public Vector3 P0, P1, P2, P3, P4, P5, P6;
    /// <summary>
    /// Index of the nearest sample: 0..nb-1 on the first curve, nb..2nb-2 on the second before the
    /// window shifts.
    /// </summary>
    public int i0;
    /// <summary>
    /// Handle length in world units, set once from the level's waypoint spacing, or from the first
    /// measured gap.
    /// </summary>
    private float lambda;

    public Vector3 _velocity;

    public float waitingTime;

    public Vector3 respawnPoint;
    public bool respawn;

    private bool isAI = false;

    public float sp;

    public bool jumpInMultiplayer = false;

    public float velocityMagnitude = 0f;

    /// <summary>
    /// While forcedDirection is set, WheelTorque moves along directionToGo instead of the curve.
    /// FixedUpdate clears it once forcedDirTimer drops below 0.
    /// </summary>
    public bool forcedDirection = false;
    public Quaternion forcedRotation;
    public Vector3 directionToGo;
    public float forcedDirTimer = 0;

    /// <summary>
    /// Returns the curve parameter of the racer's projection onto the path, in the range about 0 to
    /// 1 on the first curve, and shifts the waypoint window when the racer reaches the second
    /// curve.
    /// </summary>
    public float GetTValue()
    {
        // Late initialisation, for when Start had no valid player number; numm is then re-derived
        // and passed on to ChangeLine for the local player.
        if(pointsEntreWaypoints == null && _playerExtras.number > 0 && _niveau.waypoints.Length>0){
            if(_playerExtras.number-1 != numm){
                numm = _playerExtras.number-1;
                if(tag.Equals("Player")){
                    GetComponent<ChangeLine>().num = numm;
                }
            }
            Transform[] laneTargets = _niveau.waypoints[numm].targets;
            targets = new Transform[laneTargets.Length];
            for(int i=0;i<laneTargets.Length;i++){
                targets[i] = laneTargets[i];
            }
            // A level-wide spacing takes priority; otherwise the gap between waypoints 1 and 2
            // (the indices at start) sets the handle length.
            if(_niveau.distanceEntreWaypoints>0f){
                lambda = klambda*_niveau.distanceEntreWaypoints;
            }
            else{
                lambda = klambda*(targets[nextNextWaypoint].position-targets[nextWaypoint].position).magnitude;
            }
            
            pointsEntreWaypoints = new Vector3[3*nbPointsEntreWaypoints];
            transform.position = targets[currentWaypoint].position;
            transform.rotation = targets[currentWaypoint].rotation;
			if(!sensDirect){
				transform.rotation *= Quaternion.Euler(0, 180, 0);
			}
            ChangementWaypoint(currentWaypoint);

            splinePosition = targets[currentWaypoint].position;
            oldSplinePosition = targets[currentWaypoint].position;
        }
        // No lane to follow (a spline level without waypoints): there is no curve to search.
        if(pointsEntreWaypoints == null){
            return ti;
        }
        float dstNouv;
        float dist_min;

        dist_min = GetDstToPath(ti);
        // The search starts from the distance at the previous i0, so i0 only changes when a sample
        // is strictly closer.
        dist_min = GetDstToPath(((float)i0)/nbPointsEntreWaypoints);            
        
        // Scans the first curve through GetPoint, not the cache, at the same t values that were
        // cached.
        for(int i=0; i<nbPointsEntreWaypoints; i++){
            dstNouv = GetDstToPath(((float)i)/nbPointsEntreWaypoints);

            if(dstNouv<dist_min){
                dist_min = dstNouv;
                i0 = i;
            } 
        }
        //nbPointsEntreWaypoints est le premier point de la partie avant actuelle
        for(int i=0; i<nbPointsEntreWaypoints-1; i++){
            // Stops one sample short because the projection below reads sample nb+i0+1. The
            // largest i0 here, 2nb-2, reads index 3nb-1, the last slot of the array.
            dstNouv = GetDstToPath(1f + ((float)i)/nbPointsEntreWaypoints);

            if(dstNouv<dist_min){
                dist_min = dstNouv;
                i0 = nbPointsEntreWaypoints + i;
            } 
        }

        // Projects the horizontal offset from the nearest sample onto the horizontal segment
        // towards the next sample; step is that dot product.
        Vector3 P  = pointsEntreWaypoints[nbPointsEntreWaypoints + i0];
        Vector3 d = pointsEntreWaypoints[nbPointsEntreWaypoints + i0 + 1] - P;
        d.y = 0f;
        float step = Vector3.Dot(d, transform.position - P);
        //si m'approche de la fin de la partie avant, passer à la partie avant suivante
        if(i0 >= nbPointsEntreWaypoints){
            
            // P and d were read before this call overwrites the cache. The old second curve
            // becomes the new first curve, so they stay valid after i0 is shifted down by nb.
            if(sensDirect){
                ChangementWaypoint((currentWaypoint + 1) % targets.Length);
            }
            else{
                if(currentWaypoint > 0){
                    ChangementWaypoint((currentWaypoint - 1) % targets.Length);
                }
                else{
                    ChangementWaypoint(targets.Length-1);
                }
            }
             
            i0 = i0 - nbPointsEntreWaypoints;

        } 
        // Sample index plus the fraction of one sample gap. With nb = 10, i0 = 3, |d|² = 4 and
        // step = 2, the result is 0.3 + 2/(10*4) = 0.35.
        return ((float)i0/nbPointsEntreWaypoints + step/(nbPointsEntreWaypoints*d.sqrMagnitude));
    }


    /// <summary>
    /// Evaluates the path for t in 0..2: below 1 it uses the first cubic Bézier, otherwise the
    /// second with t - 1; t = 1 gives P3 on both.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        if(t < 1f){
            float tp = 1 - t;
            float tt = t*t;
            float ttt = t*t*t;
            return tp*tp*tp*P0 + 3*tp*tp*t*P1 + 3*tp*tt*P2 + ttt*P3;
        }

        float tp2 = 2 - t;
        float t2 = t-1;
        float tt2 = t2*t2;
        float ttt2 = t2*t2*t2;

        return tp2*tp2*tp2*P3 + 3*tp2*tp2*t2*P4 + 3*tp2*tt2*P5 + ttt2*P6;
    }

    /// <summary>
    /// Derivative of GetPoint, not normalized; a negative t is clamped to 0 so a projection behind
    /// the first sample still yields the start tangent.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        float t_;
        if(t<0){t_=0;}else{t_=t;}
        if(t_ < 1f){
            float tp = 1 - t_;
            return 3*tp*tp*(P1-P0) + 6*tp*t_*(P2-P1) + 3*t_*t_*(P3-P2);
        }

        float tp2 = 2 - t_;
        float t2 = t_-1;

        return 3*tp2*tp2*(P4-P3) + 6*tp2*t2*(P5-P4) + 3*t2*t2*(P6-P5);
    }

    /// <summary>
    /// Resets the waypoint window to 0, 1, 2, caches components, places the racer on its lane's
    /// first waypoint and builds the first curves.
    /// </summary>
    void Start()
    {
        _velocityMultiplayer = new Vector3(0f,0f,0f);
        AIspeed = 3.2f;
        pente = 0f;
		currentWaypoint = 0;
        nextWaypoint = 1;
        nextNextWaypoint = 2;
    
        joueurLocal = tag.Equals("Player");
        _controller = GetComponent<CharacterController>();
        // The scene must contain an object named "Parametres" with a Niveau component; this and
        // the other lookups expect it.
        _niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
        _playerExtras = GetComponent<PlayerExtras>();
        _antStride = GetComponent<ANT_Mobile_Stride_HR>();
        m_Animator = this.GetComponent<Animator>();

        touched = false;
        i0 = 0;
        isAI = (tag == "OtherPlayers");

        // On raised roads the controller's capsule is shifted 0.1 down.
        if(_niveau.routeElevee)
        {
            _controller.center = new Vector3(_controller.center.x, _controller.center.y - 0.1f, _controller.center.z);
        }

        numm = _playerExtras.number-1;
        // Player number n selects lane n-1 of the level's waypoints; a number of 0 or less leads
        // to the error log instead.
        if((GameObject.Find("Parametres")!=null) && _playerExtras.number > 0){
            if(_niveau.waypoints.Length>0){
                Transform[] laneTargets = _niveau.waypoints[numm].targets;
                targets = new Transform[laneTargets.Length];
                for(int i=0;i<laneTargets.Length;i++){
                    targets[i] = laneTargets[i];
                }
                if(_niveau.distanceEntreWaypoints>0f){
                    lambda = klambda*_niveau.distanceEntreWaypoints;
                }
                else{
                    lambda = klambda*(targets[nextNextWaypoint].position-targets[nextWaypoint].position).magnitude;
                }
                
                pointsEntreWaypoints = new Vector3[3*nbPointsEntreWaypoints];
                transform.position = targets[currentWaypoint].position;
                transform.rotation = targets[currentWaypoint].rotation;
                if(!sensDirect){
                    transform.rotation *= Quaternion.Euler(0, 180, 0);
                }
                ChangementWaypoint(currentWaypoint);
                
                splinePosition = targets[currentWaypoint].position;
                oldSplinePosition = targets[currentWaypoint].position;
            }
        }
        else{
            Debug.LogError("Erreur initialisation MOP, player number : " + _playerExtras.number);
		}

        // Initial velocity of 3 along the facing direction before any WheelTorque runs.
        _velocity = transform.forward*3f;
    }

    /// <summary>
    /// Reverses the travel direction, except on level 9, and defers the visible 180 degree turn to
    /// FixedUpdate.
    /// </summary>
    public void demitour(){
        
        if(_niveau.numero != 9){
            sensDirect = !sensDirect;
            if(!_niveau.ligneDroite){
                // Going forward from c to c+1, calling this with c+1 in reverse gives current c+1
                // and next c, which is the same stretch walked backward.
                ChangementWaypoint(nextWaypoint);
            }
            i0 = 0;
            demiTourEffectue = false;

            // The interface controller is looked up once and reused; the u-turn indicator is lit
            // for the local player while travelling in reverse.
            if(mmc == null){
                mmc = GameObject.Find("Interface").GetComponent<MainMenuControl>();
            }
            if(tag.Equals("Player") && mmc!= null){
                mmc.uturnIndicator.SetActive(!sensDirect);
            }
        }
        

    }

    /// <summary>
    /// Physics step: sets the ground state and speed, then in waypoint mode runs the projection,
    /// rotation and velocity pipeline and updates the distance covered, then drives the Animator
    /// and handles respawn.
    /// </summary>
    void FixedUpdate()
    {
        // Without a follower, the controller reports the ground state; with one, the racer counts
        // as grounded while its vertical offset is at or below 0.
        if (follower == null)
            isGrounded = _controller.isGrounded;
        else 
            isGrounded = follower.motion.offset.y <= 0;

		if(waitingTime>0f){
			waitingTime -= Time.deltaTime;
		}

        // The local player's speed comes from the stride sensor, the AI's is the fixed 3.2, and a
        // remote network player keeps whatever speed it already has.
        if(joueurLocal){
            speed = _antStride.valeurSpeed;
        }
        else if(!isOtherNetworkPlayer){
            speed = AIspeed;
        }

		// Speed drops to 0 when the race timer is at 0 or below, when the racer has arrived, or
		// while it is waiting.
		if(_niveau.ftemps_course <= 0f || _playerExtras.arrive || waitingTime>0f){
			speed = 0f;
		}

        

        if(!demiTourEffectue)
        {
            transform.rotation *= Quaternion.Euler(0, 180, 0);
            demiTourEffectue = true;
        }

        if(!_playerExtras.arrive){
            if(forcedDirection){
                forcedDirTimer -= Time.deltaTime;
            }

            // The order matters: the projection must set splinePosition, splineDirection and pente
            // before the rotation and velocity steps read them.
            UpdateSplinePositionAndRotation();
            if(!forcedDirection && follower == null)
            {
                SetToSplinePosition();
            }
			HandcarRotation();
            WheelTorque();
            if(forcedDirTimer<0){
                forcedDirection = false;
            }

            if(!follower)
            {
                if(!_niveau.ligneDroite){
                    if(sensDirect){
                        // Lap progress: with 23 targets, waypoint 5 and ti 0.5, the distance is
                        // 5.5 / 20 of distanceTour; in reverse, ti is subtracted.
                        _playerExtras.distanceParcourue = (currentWaypoint + ti) / (targets.Length - 3) * _niveau.distanceTour;
                    }
                    else{
                        _playerExtras.distanceParcourue = (currentWaypoint - ti) / (targets.Length - 3) * _niveau.distanceTour;
                    }
                }
                else{
                // On a straight-line level, the distance is the x offset from the first waypoint
                // of lane 0.
                _playerExtras.distanceParcourue = transform.position.x - _niveau.waypoints[0].targets[0].position.x;
            }
        }
        }

        if(m_Animator)
        {
            Vector3 pDraw = _controller.velocity;
            pDraw.y = 0;
            
            if(_playerExtras.arrive)
            {
                pDraw = new Vector3(0,0,0);
            }
        
            m_Animator.SetBool("Grounded", isGrounded);
            if(_playerExtras.arrive)
            {
                velocityMagnitude = 0;
            }

            // The Animator only receives the speed after the start has been given.
            if(_niveau.depart_donne)
            {
                m_Animator.SetFloat("Speed", velocityMagnitude);
            }

            if(isGrounded)
            {
                currentWeight = Mathf.Lerp(currentWeight, 0, speed * Time.deltaTime);
                if(m_Animator.layerCount > 1)
                    m_Animator.SetLayerWeight(1, currentWeight);
            }
            else
            {
                currentWeight = Mathf.Lerp(currentWeight, 0, speed * Time.deltaTime);
                if(m_Animator.layerCount > 1)
                    m_Animator.SetLayerWeight(1, currentWeight);
            }

                m_Animator.SetBool("Wall", false);
        }

        // Respawn waits for the start. With a follower, it flips the direction, moves 5 units, and
        // flips back, so the follower steps 5 back against its direction before the transform is
        // placed at respawnPoint.
        if(respawn && _niveau.depart_donne)
        {
            respawn = false;
            if(follower)
            {
                follower.direction = follower.direction == Spline.Direction.Backward ? Spline.Direction.Forward : Spline.Direction.Backward;
                follower.Move(5f);
                follower.direction = follower.direction == Spline.Direction.Backward ? Spline.Direction.Forward : Spline.Direction.Backward;
            }

            this.transform.position = respawnPoint;
        }

    }

    /// <summary>
    /// Set by WheelTorque when a jump is requested and cleared at the start of every Update. Until
    /// then, each physics step calls Jump again.
    /// </summary>
    public bool jumpUpdateOk = false;

    public MainMenuControl mmc;

    /// <summary>
    /// Per-frame motion: in spline mode it moves the follower, syncs remote players and applies the
    /// jump offset; otherwise it fetches the follower and moves the controller by _velocity.
    /// </summary>
    void Update(){
        jumpUpdateOk = false;
        if (follower != null)
        {
            if(!_niveau.depart_donne) {
                // Before the start, racers are spread sideways: with a spacing of 2 (also used
                // when the level gives -1), numm 0 sits at +5, numm 1 at +3 and numm 5 at -5.
                follower.motion.offset = new Vector2((_niveau.distanceEntreJoueurs != -1f ? _niveau.distanceEntreJoueurs : 2f) * 2.5f - ((_niveau.distanceEntreJoueurs != -1f ? _niveau.distanceEntreJoueurs : 2f) * numm), 0);
            }


            float s;
            // Same slope factor as WheelTorque, scaled by sp: with ka 1 on a climb of 10, the
            // factor is about 0.80.
            if (pente > 0f)
                s = Mathf.Clamp(1 + 1.4f * ka / 0.707f * Mathf.Sin(theta), 0.25f, 1.75f) * sp;
            else
                s = Mathf.Clamp(1 + 2f * ka / 0.707f * Mathf.Sin(theta), 0.25f, 3f) * sp;

            // No movement before the start, or while the speed is 0.6 or below.
            if(!_niveau.depart_donne || speed <= 0.6f){
                s = 0;
            }


            bool enMouvement;
            // While airborne, the racer keeps moving. On the ground, the local player also needs a
            // stride speed above 0.6; others only need the start.
            if (tag == "Player")
                enMouvement = !_playerExtras.arrive && (!isGrounded || (_niveau.depart_donne && _antStride.valeurSpeed > 0.6));
            else
                enMouvement = !_playerExtras.arrive && (!isGrounded || _niveau.depart_donne);

            Debug.Log($"Should move : {enMouvement}");
            if (enMouvement)
                follower.Move(s * Time.deltaTime); 
            

         
            // The position after a forward step is saved, then an equal backward step returns the
            // follower to where it was.
            Vector3 backupPosition = transform.position;

            follower.direction = (follower.direction == Spline.Direction.Backward ? Spline.Direction.Forward : Spline.Direction.Backward);
            if (enMouvement)
                follower.Move(s * Time.deltaTime);
            follower.direction = follower.direction == Spline.Direction.Backward ? Spline.Direction.Forward : Spline.Direction.Backward;

            // The controller is then moved by that step; only if it reports no hit above does the
            // follower advance for real and the distance grow.
            if (enMouvement && ((_controller.Move(backupPosition - transform.position) & CollisionFlags.Above) == 0))
            {
                
                follower.Move(s * Time.deltaTime);

                // The distance grows going forward and shrinks going backward, and is floored at
                // 0.
                _playerExtras.distanceParcourue += s * Time.deltaTime * (follower.direction == Spline.Direction.Forward ? 1 : -1);
                if (_playerExtras.distanceParcourue < 0)
                {
                    _playerExtras.distanceParcourue = 0;
                }
            }

         

            // For remote players, a received percent either nudges sp or, if too far off, snaps
            // the follower there.
            if(RetainedUserPicksScript.Instance.multiplayerGame && !joueurLocal && (percentSpline!=-1))
            {

                // Converts the lap-wide percent into the follower's clipped range.
                double percentOfClip = (percentSpline - follower.clipFrom) / (follower.clipTo - follower.clipFrom);
                
                
                
                // The gap in world units is the percent difference times the lap length; below 5
                // units, the speed is corrected instead of snapping.
                if(Mathf.Abs((float)(follower.result.percent - percentSpline) * _niveau.distanceTour) < 5f)
                {
                    // Positive when behind: a gap of 1 unit with deltaTime 0.1 adds 1 / 0.1 / 6 ≈
                    // 1.67 to sp.
                    sp = sp + ((float)(percentSpline - follower.result.percent) * _niveau.distanceTour) / deltaTime/ 6f;
                }
                else if(follower.result.percent != percentSpline)
                {
                    follower.SetPercent(percentOfClip, false);
                    follower.Move(s * Time.deltaTime);
                }

                Debug.Log("écart distance" + ((float)(follower.result.percent - percentSpline) * _niveau.distanceTour)/3f*2.5f + ", correction speed : " + ((float)(follower.result.percent - percentSpline) * _niveau.distanceTour) / deltaTime /3f*2.5f * 3.6f);

                percentSpline=-1;
            }

            // Keeps the follower's direction matching sensDirect after any u-turn.
            if(!sensDirect && follower.direction == Spline.Direction.Forward){
                follower.direction = Spline.Direction.Backward;
            }
            else if(sensDirect && follower.direction != Spline.Direction.Forward){
                follower.direction = Spline.Direction.Forward;
            }

            if(jumping)
            {
                
                // During a jump, ySpeed from WheelTorque's Jump raises the vertical offset;
                // reaching 0 below ends the jump.
                follower.motion.offset = new Vector2(follower.motion.offset.x, follower.motion.offset.y + ySpeed * Time.deltaTime);
            }

            

            if(follower.motion.offset.y < 0)
            {
                follower.motion.offset = new Vector2(follower.motion.offset.x, 0);
                jumping = false;
            }

            // In spline mode, the slope is the product of the up and forward vertical parts, times
            // 100.
            pente = transform.up.normalized.y * transform.forward.normalized.y * 100;

            // On levels 33 to 40, climbs count for a third and set spaceDreamteck.
            if(_niveau.numero >= 33 && _niveau.numero <= 40){
                if(pente>0f){
                    pente = pente/3f;
                    spaceDreamteck = true;
                }
                
            }

        }
        else
        {
            // Looks for the follower every frame until one exists; the branch above runs from then
            // on.
            follower = GetComponent<SplineFollower>();

            // Moves only when not arrived and either fast enough or airborne, but always before
            // the start.
            if ((!_playerExtras.arrive && (speed > 0.6f || !isGrounded)) || !_niveau.depart_donne)
                _controller.Move(_velocity * Time.deltaTime);
        }

    }





    /// <summary>
    /// Projects onto the curves, then stores the point, the tangent and the heading there, and
    /// except on straight-line levels derives pente from the tangent.
    /// </summary>
    void UpdateSplinePositionAndRotation()
	{
        float tempTI = GetTValue();

        splinePosition = GetPoint(tempTI);
        splineDirection = GetDirection(tempTI);
        splineRotation = Quaternion.LookRotation(splineDirection, Vector3.up);
        ti = tempTI;

        if (!_niveau.ligneDroite)
            pente = 100f*splineDirection.normalized.y;

    }


	void SetToSplinePosition()
	{
        Vector3 nextPosition = new Vector3(splinePosition.x, transform.position.y, splinePosition.z);
	}


    /// <summary>
    /// Turns the racer to the path's heading, keeping its pitch and roll; a bike with
    /// angleForceActive gets pitch -angleForce instead. Nothing happens on straight-line levels or
    /// under forced direction.
    /// </summary>
    void HandcarRotation()
    {

        if (!forcedDirection)
        {
            // rotation du ca selon la trajectoire
            float newXRot =  transform.rotation.eulerAngles.x;
            float newYRot =  splineRotation.eulerAngles.y;
            float newZRot =  transform.rotation.eulerAngles.z;

            if(angleForceActive && isBike)
            {
                newXRot = -angleForce;
            }

            if(!_niveau.ligneDroite){
                transform.rotation = Quaternion.Euler(newXRot, newYRot, newZRot); 
            }
        }

    }

	/// <summary>
	/// Applies a requested jump while race time remains: a full jump from the ground, or one of the
	/// remaining air jumps. It always clears jump afterwards.
	/// </summary>
	void Jump()
	{
		bool isJumpSignToPlaySound = false;

		//tester si le temps course = 0 et empecher le jump
		if(_niveau.ftemps_course > 0f){
			if (jump || jumpUpdateOk)
			{
				// Until the "firstJumpDone" preference is set, the first jump also calls the
				// interface button handler.
				if(PlayerPrefs.GetInt("firstJumpDone", 0) == 0){
					GameObject.Find("Interface").GetComponentInChildren<AfficheBouton>().onTouchButton();
				}

				bool shouldRescale = Preferences.shouldRescaleLevel();

				// WheelTorque has just set ySpeed to the small ground pull, so the impulse is
				// added on top of it. With a height of 3, kJump 1, gravity 36 and jumpFactor 1,
				// the impulse is √(216 / 0.435) ≈ 22.3.
				if( isGrounded)
				{
					
					jumpsRemaining = jumpCount - 1;
					// When rescaled, the height is divided by 1.8.
					if (shouldRescale) { // Right now this only affects the tutorial
						jumpAmount = jumpAmount + Mathf.Sqrt(jumpHeight / 1.8f * _playerExtras.kJump * 2f * gravite);
					} else {
						jumpAmount = jumpAmount + Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2f * gravite);
					}
					
					jumping = true;
					isJumpSignToPlaySound = true;

					if (shouldRescale) { // Right now this only affects the tutorial
						ySpeed = ySpeed + Mathf.Sqrt(jumpHeight / 1.8f *_playerExtras.kJump * 2f * gravite / 0.435f *_playerExtras.jumpFactor);
					} else {
						ySpeed = ySpeed + Mathf.Sqrt(jumpHeight *_playerExtras.kJump * 2f * gravite / 0.435f *_playerExtras.jumpFactor);
					}

					// jumpFactor applies to one jump only, then resets to 1.
					_playerExtras.jumpFactor = 1f;

                    //Send to multiplayer

                    jumpInMultiplayer = true;
				}
				else if(jumpsRemaining > 0)
				{
					// An air jump first cancels any downward speed, then adds a smaller impulse:
					// with the same values, √(216 / 0.9) ≈ 15.5.
					jumpsRemaining--;
					if (shouldRescale) { // Right now this only affects the tutorial
						jumpAmount = jumpAmount + Mathf.Sqrt(jumpHeight / 1.8f * _playerExtras.kJump * 2f * gravite);
					} else {
						jumpAmount = jumpAmount + Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2f * gravite);
					}
					
					jumping = true;
					isJumpSignToPlaySound = true;

					if (ySpeed < 0f) {
						ySpeed = 0f;
					}

					if (shouldRescale) { // Right now this only affects the tutorial
						ySpeed = ySpeed + Mathf.Sqrt(jumpHeight / 1.8f * _playerExtras.kJump * 2f * gravite / 0.9f *_playerExtras.jumpFactor);
					} else {
						ySpeed = ySpeed + Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2f * gravite / 0.9f *_playerExtras.jumpFactor);
					}
					_playerExtras.jumpFactor = 1f;

                    //Send to multiplayer
                    jumpInMultiplayer = true;
				}
			}

			if(isJumpSignToPlaySound && m_Animator)
			{
				m_Animator.SetTrigger("Jump");
			}
		}

		jump = false;
	}


    /// <summary>
    /// Builds this step's velocity: it derives the base speed sp, picks the travel direction,
    /// applies slope and gravity, may trigger Jump, and finally adds the vertical part. It also
    /// sets the bike pitch and the speed shown by the Animator.
    /// </summary>
    void WheelTorque()
    {
        Vector3 forward = transform.forward;
        forward.y = 0f;
        forward.Normalize();

        Vector3 forwardCalc = 1 / Time.deltaTime * (splinePosition - oldSplinePosition);
        forwardCalc.y = 0;
        Vector3 forwardd = forward * speed - forwardCalc;
        forwardd.y = 0f;

        // forwardd * masse * frotte = force = m*g*sin*sin*cos*cos
        // frotte est lié au vent
        float kw = 1f;

        // In the air, speed is scaled by 0.9.
        float kUp = 1f;
        if (!isGrounded){
            kUp = 0.9f;
        }

        float kComptageEndurance = _playerExtras.kEndurance;

        Vector3 velocity;

        // The local player's speed comes from the stride sensor; with kAero below 1 it is mapped
        // to power, divided by kAero, and mapped back to speed.
        if(joueurLocal){
            float speedWP = _antStride.valeurSpeed;
            if(_playerExtras.kAero<1f){
                speedWP = Preferences.powerToSpeed(Preferences.speedToPower(_antStride.valeurSpeed)/_playerExtras.kAero)/3.6f;
            }
            // Endurance factor: with kEndurance 1 and ftemps_course 600, 1 + (-0.2 / 118) * (10 -
            // 2) ≈ 0.986. Below 120 it would exceed 1, and the clamp caps it at 1.
            sp = (kw*kUp*speedWP*3f*_playerExtras.kSpeed*Mathf.Clamp(1f + (0.8f*kComptageEndurance - 1f)/118f * (_niveau.ftemps_course/60f - 2f),0.8f*kComptageEndurance,1f));
        }
        else{
            sp = (kw*kUp*3f*speed*_playerExtras.kSpeed*Mathf.Clamp(1f + (0.8f*kComptageEndurance - 1f)/118f * (_niveau.ftemps_course/60f - 2f),0.8f*kComptageEndurance,1f));
        }
        
        // While virtualSpeed is below 1 and the racer moves, a fixed speed of 3.5 replaces the
        // measured one.
        if(sp > 0.5f && _playerExtras.virtualSpeed < 1f){
            sp = (kw*kUp*3.5f*3f*_playerExtras.kSpeed*Mathf.Clamp(1f + (0.8f*kComptageEndurance - 1f)/118f * (_niveau.ftemps_course/60f - 2f),0.8f*kComptageEndurance,1f));
        }

        

        if(_playerExtras.arrive){
            sp = 0f;
        }

        if(forcedDirection){
            velocity = directionToGo;
        }
        else{
            Vector3 direction = splineDirection.normalized;
            // Aims at the point 1 unit ahead along the tangent, measured horizontally from the
            // racer, so a racer 0.5 to the side gets a 0.5 correction steering it back to the
            // curve.
            Vector3 versCourbe = new Vector3(splinePosition.x +direction.x - transform.position.x, direction.y,splinePosition.z + direction.z - transform.position.z );

            velocity = versCourbe.normalized;
        }

		// A climb (positive pente) gives a negative theta, whose sine lowers the slope factor
		// below 1; a descent raises it.
		theta = -Mathf.Atan(pente/100f);



        // On the ground, ySpeed is a fixed pull that is stronger above sp 2: with gravity 36 and
        // dt 0.02, that is -2.16 versus -0.36. In the air it falls by 0.72 per step down to
        // -maxYSpeed.
        if(isGrounded)
        {
            if(sp > 2f){
                ySpeed = (-3f)*(gravite) * Time.deltaTime;
            }
            else{
                ySpeed = (-gravite/2f) * Time.deltaTime;
            }
            
        }
        else if(ySpeed > -maxYSpeed)
        {
            ySpeed -= gravite * Time.deltaTime;
        }

		// Motion only when race time remains, the racer is ready, and no wait is running;
		// otherwise the velocity is zeroed.
		if(_niveau.ftemps_course>0f && _playerExtras.pretACourir && waitingTime <= 0f){		
			if(oldPente * pente < 0)                                                      
				ka = 0;                                                                   
			else                                                                          
				ka = Mathf.Clamp(ka + kaIncrease, 0f, 1f);
            // On descents, the slope influence starts at 0.8 or higher.
            if(pente < 0){
                if(ka < 0.8f){
                    ka = 0.8f;
                }
            }

            // Climbs are capped at 1.75 times sp and descents at 3 times. With pente -10 and ka
            // 0.8, the factor is 1 + 2.26 * 0.0995 ≈ 1.23.
            if(_niveau.ligneDroite)
            {
                if (pente > 0f)
                    _velocity = Mathf.Clamp(1 + 1.4f * ka / 0.707f * Mathf.Sin(theta), 0.25f, 1.75f) * sp * transform.forward;
                else
                    _velocity = Mathf.Clamp(1 + 2f * ka / 0.707f * Mathf.Sin(theta), 0.25f, 3f) * sp * transform.forward;

            }
            else
            {
                if (pente > 0f)
                    _velocity = Mathf.Clamp(1 + 1.4f * ka / 0.707f * Mathf.Sin(theta), 0.25f, 1.75f) * sp * velocity;
                else
                    _velocity = Mathf.Clamp(1 + 2f * ka / 0.707f * Mathf.Sin(theta), 0.25f, 3f) * sp * velocity;

            }
		}
		else{
			_velocity = new Vector3(0f,0f,0f);
		}

        // The copy for multiplayer holds the velocity before the vertical part is added.
        _velocityMultiplayer = _velocity;

        // Jump runs after ySpeed is set, so its impulse enters this step's vertical velocity.
        if (jump || jumpUpdateOk)
        {
            jumpUpdateOk = true;
            Jump();
        }

        if (isGrounded) 
        {
            if(Preferences.Instance.ridingMode){
                _velocity += transform.up * ySpeed;
            }
            else{
                if(sensDirect || !_niveau.ligneDroite){
                    // With right (1,0,0) and travel (0,0,1), Cross gives (0,-1,0), so this term is
                    // vertical, and a negative ySpeed pushes down along the surface normal.
                    _velocity += -Vector3.Cross(transform.right, velocity) * ySpeed;
                }
                else
                {
                    _velocity += Vector3.Cross(transform.right, velocity) * ySpeed;
                }
                
            }
        }
        else
        {
            // In the air, ySpeed acts straight up or down, and a slow racer still gets 3 units
            // forward.
            _velocity += Vector3.up * ySpeed;
            if(sp < 3f)
            {
                _velocity += transform.forward * 3f;
            }
        }

        if(jumpAmount < 0)
        {
            jumpAmount = 0;
            jumping = false;
        }

        oldSplinePosition = new Vector3(splinePosition.x, splinePosition.y, splinePosition.z);
        oldPente = pente;

        // Orientation is set only for single-player, local or AI racers in waypoint mode.
        if(!RetainedUserPicksScript.Instance.multiplayerGame || joueurLocal || isAI)
        {
            
            if(!_playerExtras.arrive && !forcedDirection && follower == null)
            {
                
                if(isBike){
                    // Bike pitch in degrees from the slope: pente 10 gives -asin(0.1) ≈ -5.74°.
                    // pente stays within ±100 here, so asin stays defined.
                    float angle = -Mathf.Asin(pente/100f) / Mathf.PI * 180f;
                    transform.localEulerAngles = new Vector3(angle,transform.localEulerAngles.y, 0f);
                    if(angleForceActive)
                    {
                        transform.localEulerAngles = new Vector3(-angleForce,transform.localEulerAngles.y, 0f);
                    }
                }
                else{
                    transform.localEulerAngles = new Vector3(0,transform.localEulerAngles.y, 0);
                }
                
                
            }
        }

        // Evaluated as arrive OR (slow AND grounded); FixedUpdate sends this value to the
        // Animator's Speed parameter.
        if(_playerExtras.arrive || (speed <= 0.6f) && isGrounded)
        {
            velocityMagnitude = 0;
        }
        else
        {
            velocityMagnitude = _controller.velocity.magnitude;
        }
    }

}
