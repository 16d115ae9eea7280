using UnityEngine;

/// <summary>
/// Runs the character along movement.movementDirection at movement.movementSpeed. The horizontal
/// velocity comes round to it at groundedVelocityInfluence a second on the ground and at
/// airVelocityInfluence a second in the air; the vertical velocity is left to gravity. With
/// velocityMovement off, the same change is pushed as a force instead of set.
/// </summary>
public class Movement : AbstractBehaviour
{
	public MovementSettings movement = new MovementSettings();

	public virtual void Update()
	{
		Vector3 cible = movement.movementDirection.normalized * movement.movementSpeed;
		cible.y = 0;

		Vector3 velocity = m_Rigidbody.velocity;
		Vector3 horizontale = new Vector3(velocity.x, 0, velocity.z);

		float influence = m_Motor.collision.grounded ? movement.groundedVelocityInfluence : movement.airVelocityInfluence;
		Vector3 nouvelle = Vector3.Lerp(horizontale, cible, influence * Time.deltaTime);

		if (movement.velocityMovement)
		{
			m_Rigidbody.velocity = new Vector3(nouvelle.x, velocity.y, nouvelle.z);
		}
		else
		{
			m_Rigidbody.AddForce((nouvelle - horizontale) / Time.deltaTime, ForceMode.Acceleration);
		}
	}
}
