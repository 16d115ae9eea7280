/*
 * Ties animation speed to path speed. In the base layer's Ride state it is the absolute
 * MoveOnPath3 speed times 0.5 for new characters or 0.72 otherwise, e.g. a speed of 5 gives 2.5 or
 * 3.6; in any other state it is 1.
 */
using UnityEngine;

public class RideSpeed : MonoBehaviour
{
	public Animator anim;

	public MoveOnPath3 mop;

	public bool isNewCharacter;

	private void Start()
	{

		anim = GetComponent<Animator>();
		mop = GetComponent<MoveOnPath3>();
	}

	private void Update()
	{
		if (anim == null)
		{
			anim = GetComponent<Animator>();
		}
		if (mop == null)
		{
			mop = GetComponent<MoveOnPath3>();
		}
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("Ride") && mop != null)
		{
			if (isNewCharacter)
			{
				anim.speed = Mathf.Abs(mop.speed * 2.5f / 5f);
			}
			else
			{
				anim.speed = Mathf.Abs(mop.speed * 3.6f / 5f);
			}
		}
		else
		{
			anim.speed = 1f;
		}
	}
}
