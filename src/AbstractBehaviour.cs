using UnityEngine;

/// <summary>
/// Base of the behaviours that work with the Motor (Movement, AdditionalAnimationSupport): the
/// character's motor, animator and rigidbody, taken in Awake. The animator may be missing.
/// </summary>
[RequireComponent(typeof(Motor))]
public abstract class AbstractBehaviour : MonoBehaviour
{
	protected Motor m_Motor;
	protected Animator m_Animator;
	protected Rigidbody m_Rigidbody;

	protected virtual void Awake()
	{
		m_Motor = GetComponent<Motor>();
		m_Animator = GetComponent<Animator>();
		m_Rigidbody = GetComponent<Rigidbody>();
	}
}
