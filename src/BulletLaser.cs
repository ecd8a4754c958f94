/*
 * A beam bullet that damages every visible, still-alive enemy inside its trigger on each physics
 * tick, and counts the kills since TurnOn. TurnOn activates the object, resets the count, starts
 * the beam sound and plays LaserShow. TurnOff only starts LaserGoHome, while Deactivate stops the
 * sound, hides the object and raises EventLaserDeactivated.
 */
using UnityEngine;

public class BulletLaser : Bullet {

	public static event System.Action<BulletLaser> EventLaserDeactivated;
	
	private float laserDamage;

    public float volume;
    public ParticleSystem[] emitters;
	
	private SfxStage m_sfxBeam;
	
	private int m_nNumKilledEnemies;
	
	public int NumKilledEnemies
	{
		get { return m_nNumKilledEnemies; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_sfxBeam = gameObject.GetComponent<SfxStage>();
	}
	
	protected override void Start()
	{
		base.Start();
        
        foreach (ParticleSystem emitter in this.emitters)
        {
            // All emitters start switched off, and EnableEmitter and DisableEmitter switch them on
            // and off by index.
            emitter.enableEmission = false;
        }
	}
	
	protected override void Update()
	{
		base.Update();  
        
        m_sfxBeam.SetVolume(this.volume);
        // Damage is per second; it is scaled by the physics step because OnTriggerStay applies it
        // on each physics tick.
        this.laserDamage = this.Damage * Time.fixedDeltaTime;
	}
	
	void OnTriggerStay(Collider other)
	{
		Enemy enemy = other.attachedRigidbody.GetComponent<Enemy>();
        if (enemy != null && enemy.isVisible && !enemy.IsDestroyed)
		{
			enemy.TakeDamage(this.laserDamage);
			
            // Already-destroyed enemies are skipped above, so each kill is counted once, by the
            // tick that caused it.
            if (enemy.IsDestroyed)
			{
				m_nNumKilledEnemies++;
			}
		}
	}
	
	public void TurnOn()
	{
        m_nNumKilledEnemies = 0;
		gameObject.SetActive(true);
        m_sfxBeam.Play(null, 1f, 1f);
		animation.Play("LaserShow");
	}
	
	public void TurnOff()
	{
		animation.Play("LaserGoHome");
	}

    private void EnableEmitter(int index)
    {
        this.emitters[index].enableEmission = true;
    }

    private void DisableEmitter(int index)
    {
        this.emitters[index].enableEmission = false;
    }
	
	private void Deactivate()
	{
        m_sfxBeam.Stop();
		gameObject.SetActive(false);
		if(EventLaserDeactivated != null)
		{
			EventLaserDeactivated(this);
		}
	}
}
