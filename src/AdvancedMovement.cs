/*
 * Adds to the base movement update by feeding the grounded state and horizontal speed to the
 * animator.
 */
using UnityEngine;

public class AdvancedMovement : Movement 
{
    public override void Update()
    {
        base.Update();

        if (m_Animator)
        {
            Vector3 velocity = m_Rigidbody.velocity;
            // Dropping the vertical part keeps falling or jumping from reading as running speed.
            velocity.y = 0;

            m_Animator.SetBool("Grounded", m_Motor.collision.grounded);
            m_Animator.SetFloat("Speed", velocity.magnitude);
        }
    }
}
