/*
 * Flies an object on a ballistic path: Start seeds a world velocity along its forward axis, then
 * Update adds constant acceleration, moves the object, and blends its rotation from the start pose
 * toward a stored target over _RotationTime through a curve. Two context-menu commands save or
 * reload that target in the editor.
 */
using UnityEngine;

public class MiniBossWreckAutoPath : MonoBehaviour {
	
	public float _StartVelocity;
	public Vector3 _Acceleration;
	
	public Quaternion _TargetRotation;
	public float _RotationTime;
	public AnimationCurve _RotationBlendCurve;
	
	Transform m_CoTransform;
	Vector3 m_vGlobalVelocity;
	
	Quaternion m_StartRotation;
	float m_fTimer;
	
	void Start ()
	{
		m_CoTransform = transform;
		
		m_vGlobalVelocity = m_CoTransform.forward * _StartVelocity;
		m_StartRotation = m_CoTransform.rotation;
	} // End of Start()
	
	
	// Update is called once per frame
	void Update () 
	{			
		// Normalised so the timer reaches 1.0 after _RotationTime seconds.
		m_fTimer += Time.deltaTime / _RotationTime;
		
		m_vGlobalVelocity += _Acceleration * Time.deltaTime;
		m_CoTransform.position += m_vGlobalVelocity * Time.deltaTime;
		
		m_CoTransform.rotation = Quaternion.Lerp( m_StartRotation, _TargetRotation, _RotationBlendCurve.Evaluate( m_fTimer ) );
	}
	
	[ContextMenu( "Save Target Rotation and Reset" )]
	void SetTargetRotation()
	{
		_TargetRotation = transform.rotation;
		transform.rotation = Quaternion.identity;
	}
	
	[ContextMenu( "Load Target Rotation" )]
	void GetTargetRotation()
	{
		transform.rotation = _TargetRotation;
	}
	
} // End of class MiniBossWreckAutoPath
