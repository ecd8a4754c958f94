/*
 * Plays a one-shot scale curve. Awake applies the curve's value at 0. Update advances a timer by
 * _Speed per second and scales uniformly by the curve value times the current scale factor, then
 * disables itself once the timer reaches 1.
 */
using UnityEngine;

public class BulletScaleAnimation : MonoBehaviour 
{
	public AnimationCurve _Animation;
	public float _Speed = 1.0f;
	public float _BaseScale = 1.0f;
	private float m_fScale = 1.0f;
	
	private float m_fTimer;
	
	private Transform m_CoTransform;
	
	
	public float Scale
	{
		// The value is relative to _BaseScale: 2 with a base of 0.5 gives 1. It takes effect on
		// the next Update.
		set { m_fScale = value * _BaseScale; }
	}
	
	void Awake()
	{
		m_CoTransform = transform;
		m_fScale = _BaseScale;
		SetScale(_Animation.Evaluate(0f) * m_fScale);
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_fTimer += _Speed * Time.deltaTime;
		float fScale = _Animation.Evaluate(Mathf.Clamp01(m_fTimer));
		
		SetScale(fScale * m_fScale);
		
		if(m_fTimer >= 1.0f)
		{
			enabled = false;
		}
	}
	
	void SetScale( float fScale )
	{
		m_CoTransform.localScale = Vector3.one * fScale;
	}
}
