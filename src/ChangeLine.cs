/*
 * Moves a runner sideways from lane num to lane num + sens while a race runs, using whichever path
 * system the object has: a SplineFollower offset, a CharacterController on a straight track, or a
 * merge of waypoint lists with another lane. sens is the request (-1, 0 or 1), and each mode sets
 * num to the new lane and clears sens when the change completes. num stays -1 until the start is
 * given and is then read from MoveOnPath3 on the next frame.
 */
using UnityEngine;
using Dreamteck.Splines;

public class ChangeLine : MonoBehaviour
{
	private MoveOnPath3 mop;
	public int num;
	public int sens;
	private CharacterController controller;
	// Start is called before the first frame update
	private float pos_num0 = -98765;
	void Start()
	{
		this.mop = GetComponent<MoveOnPath3>();
		if (this.mop != null)
		{
			this.num = this.mop.numm;
		}
		// -1 means the lane has not been captured yet; Update reads it from MoveOnPath3 once the
		// start is given.
		this.num = -1;
		controller = GetComponent<CharacterController>();
	}

	// Update is called once per frame
	void Update()
	{
		if (mop == null)
		{
			this.mop = GetComponent<MoveOnPath3>();
		}
        if (mop && mop._niveau.depart_donne && num == -1)
		{
			num = mop.numm;
			// For example, z 12 with num 3 and a spacing of 2 puts lane 0 at z 6.
			pos_num0 = this.transform.position.z - ((num) * mop._niveau.distanceEntreJoueurs);

		}
        else if (mop && mop._niveau.depart_donne == false)
        {
			num = -1;
		}
        if (sens != 0 && mop._niveau.depart_donne && mop._playerExtras.arrive == false)
        {
			SplineFollower sf = GetComponent<SplineFollower>();
			if (sf != null)
            {
				sf.motion.rotationOffset = new Vector3(0, sens*-30*(mop.sensDirect?1:-1), 0);
				// Offset x falls by 0.1 per frame for sens 1 and rises for sens -1, with a 30
				// degree turn while the runner moves.
				sf.motion.offset = new Vector2(sf.motion.offset.x-0.1f*sens, sf.motion.offset.y);
				// For example, a spacing of 2 with num 1 and sens 1 gives 5 - 4 = 1, so the move
				// ends once offset x drops below 1.
				float posTarget = mop._niveau.distanceEntreJoueurs * (2.5f) - ((num + sens)) * mop._niveau.distanceEntreJoueurs;
				if((sens == 1 && sf.motion.offset.x < posTarget) || (sens == -1 && sf.motion.offset.x > posTarget))
                {
					sf.motion.rotationOffset = new Vector3(0, 0, 0);
					num += sens;
					sens = 0;
				}
			}else if(mop._niveau.ligneDroite)
            {

				float posTarget = pos_num0 + ((num + sens) ) * mop._niveau.distanceEntreJoueurs;
				float posActuelle = this.transform.position.z;
				if (posActuelle < posTarget)
				{
					// The step direction comes from comparing z with the target, not from sens,
					// and it flips with sensDirect so the runner moves the same way in world z
					// when running in reverse.
					controller.Move(this.transform.right*0.1f*(mop.sensDirect? -1 : 1));
				}else
                {
					controller.Move(this.transform.right * 0.1f * (mop.sensDirect? 1:-1));
				}

				// The move ends when this frame's step crosses the target, and z is snapped onto
				// it so small overshoots do not add up.
				if ((posActuelle < posTarget && posTarget <= this.transform.position.z) || (posActuelle > posTarget && posTarget >= this.transform.position.z))
				{
					this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, posTarget);
					num += sens;
					sens = 0;
				}
			}else//si UnitySpline
            {
				int nextNum = num + sens;
				int nextWayPointToConsiderWithoutSens = mop.currentWaypoint;
				// If the next waypoint is closer than the current one, the runner counts as past
				// the current one, so the merge switches one index later.
				if((this.transform.position - mop.targets[mop.currentWaypoint].position).magnitude > (this.transform.position - mop.targets[(mop.currentWaypoint+1)%mop.targets.Length].position).magnitude)
                {
					nextWayPointToConsiderWithoutSens ++;
				}
				Transform[] nextTransforms = mop._niveau.waypoints[nextNum].targets;
				Transform[] mergedTargets = new Transform[(nextTransforms.Length < mop.targets.Length ? mop.targets.Length : nextTransforms.Length)];
				// Forward runs keep this lane's waypoints up to that index and take the new lane's
				// after it, while reverse runs take the new lane's before it. The merged array is
				// as long as the longer of the two lists.
				for (int i = 0; i < nextTransforms.Length || i < mop.targets.Length; i++)
				{
					if(mop.sensDirect)
                    {
						if (i > nextWayPointToConsiderWithoutSens)
						{
							mergedTargets[i] = nextTransforms[((i) % nextTransforms.Length)];
						}
						else
						{
							mergedTargets[i] = mop.targets[i];
						}
                    }else
                    {
						if (i < nextWayPointToConsiderWithoutSens)
						{
							mergedTargets[i] = nextTransforms[((i) % nextTransforms.Length)];
						}
						else
						{
							mergedTargets[i] = mop.targets[i % mop.targets.Length];
						}
					}

				}
				mop.targets = mergedTargets;
				sens = 0;
				num = nextNum;
				// Unlike the other two modes, this change completes in a single frame.
				mop.ChangementWaypoint(mop.currentWaypoint);//Pour conserver la position relative du joueur, comme mis en place pour le changement de lane pour casse bloc
			}
        }
    }
}
