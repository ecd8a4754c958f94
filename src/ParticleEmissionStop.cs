/*
 * Turns off particle emission, and then this script, once the object's position stops changing
 * between frames; it can optionally keep the forward direction level.
 */
using UnityEngine;

public class ParticleEmissionStop : MonoBehaviour
{

	Vector3 m_vLastPos;
	
	public bool _FixUpOrientation;
	
	Transform m_CoTransform;
	
	void Start()
	{
		m_CoTransform = transform;
	}

	void LateUpdate()
	{
		if( m_CoTransform.position == m_vLastPos)
		{
			particleSystem.enableEmission = false;
			
			enabled = false;
		}
		
		m_vLastPos = m_CoTransform.position;
		
		if( _FixUpOrientation )
		{
			Vector3 vForward = m_CoTransform.forward;
			vForward.y = 0;
			
			m_CoTransform.rotation = Quaternion.LookRotation( vForward.normalized );
		}
	}
}
