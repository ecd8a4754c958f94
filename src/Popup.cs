/*
 * Floating score text: Start gives it a random horizontal velocity adjusted by GameCamera, and
 * Update moves it, shrinks the velocity by 4% each frame, fades the text during the last second of
 * LifeTime and destroys it when time runs out.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

	public float LifeTime = 1.5f;
	
	private Vector3 velocity;
	
	public CubeText Text;
	public TextMesh SimpleText;
	
	private float ttl;
	private Color org_color;
	
	private Transform m_COTransform;
	
	// Use this for initialization
	void Start()
	{
		m_COTransform = transform;
		
		velocity = Random.onUnitSphere * 1.6f;
		velocity.y = 0;
		ttl = LifeTime;
		
		velocity = GameCamera.singleton.FixPopupVelocity(m_COTransform.position, velocity, 0.1f);
		
		if(SimpleText != null)
			org_color = SimpleText.color;
	}
	
	void Update()
	{
		m_COTransform.position += velocity * Time.deltaTime;
		ttl -= Time.deltaTime;
		
		if(ttl < 1)
		{
			// Alpha equals the seconds left, so at ttl 0.25 the text is at 25% opacity.
			org_color.a = ttl;
			
			if(SimpleText != null)
				SimpleText.color = org_color;
		}		
			
		if(ttl <= 0)
			Destroy(gameObject);
		
		velocity *= 0.96f;
	}	
	
	public void setValue(int points)
	{
		if(SimpleText != null)
			SimpleText.text = "+" + points.ToString();
		
		if(Text.animation != null)
			Text.animation["StarBonus"].normalizedTime = Random.value;
	}
}
