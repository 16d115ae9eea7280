/*
 * Fades animator layer 1 in and out according to the motor's contact flags, and sets the "Wall"
 * animator flag. The layer rises toward full weight when the character is grounded against a wall
 * and falls toward zero in every other case.
 */
using UnityEngine;

public class AdditionalAnimationSupport : AbstractBehaviour
{
    public float speed = 10f;

    float currentWeight;

    void Update()
    {
        bool wall = false;

        if (m_Motor.collision.wallCollision)
        {
            if (m_Motor.collision.grounded)
            {
                // Each frame closes the fraction speed * deltaTime of the gap. With speed 10 and
                // deltaTime 0.02, the weight goes from 0 to 0.2, then 0.36. If that fraction
                // reaches 1, Lerp clamps and the target is reached at once.
                if (currentWeight != 1f)
                {
                    currentWeight = Mathf.Lerp(currentWeight, 1f, speed * Time.deltaTime);
                    m_Animator.SetLayerWeight(1, currentWeight);
                }
            }
            else
            {
                currentWeight = Mathf.Lerp(currentWeight, 0f, speed * Time.deltaTime);
                m_Animator.SetLayerWeight(1, currentWeight);
                // "Wall" is true only while touching a wall in the air.
                wall = true;
            }
        }
        else if (m_Motor.collision.grounded)
        {
            if (currentWeight != 0f)
            {
                currentWeight = Mathf.Lerp(currentWeight, 0f, speed * Time.deltaTime);
                m_Animator.SetLayerWeight(1, currentWeight);
            }
        }
        else
        {
            currentWeight = Mathf.Lerp(currentWeight, 0f, speed * Time.deltaTime);
            m_Animator.SetLayerWeight(1, currentWeight);
            wall = false;
        }

        m_Animator.SetBool("Wall", wall);
    }
}
