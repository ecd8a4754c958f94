/*
 * On touching a collider tagged EnvObj, deals 1000 damage to the Enemy on its rigidbody if that
 * enemy is not already destroyed, then raises a static event with that enemy.
 */
using UnityEngine;

public class BulletFallingWreck : MonoBehaviour 
{
    public static event System.Action<Enemy> EventDestroyedEnvObj;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("EnvObj"))
		{
			Enemy enemy = other.attachedRigidbody.GetComponent<Enemy>();
            if (enemy != null && !enemy.IsDestroyed)
            {
                enemy.TakeDamage(1000f, enemy.Position);

                if (EventDestroyedEnvObj != null)
                {
                    EventDestroyedEnvObj(enemy);
                }
            }
		}
	}
}
