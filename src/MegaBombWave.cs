/*
 * A wave that counts the enemies its hits destroy and, when the wave finishes, destroys itself and
 * reports that count through a static event.
 */
using UnityEngine;

public class MegaBombWave : BulletWave 
{
    public static event System.Action<int> EventWaveFinished;

    private int m_nNumEnemiesDestroyed;
	
	protected override void EvWaveFinished()
	{
		base.EvWaveFinished();

        if (EventWaveFinished != null)
        {
            EventWaveFinished(m_nNumEnemiesDestroyed);
        }
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		Rigidbody target = other.attachedRigidbody;
		if(target)
		{
			Enemy enemy = target.GetComponent<Enemy>();
            // Enemies that are already destroyed are skipped, so each kill is counted once, by the
            // hit that caused it.
            if (enemy != null && enemy.isVisible && !enemy.IsDestroyed)
			{
				enemy.TakeDamage(this.Damage);
				
                if (enemy.IsDestroyed)
				{
					m_nNumEnemiesDestroyed++;
				}
			}
		}
	}
}
