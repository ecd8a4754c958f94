/*
 * Creates and removes enemies, bullets and other objects through static methods. Each Create
 * instantiates a new copy of the prefab and parents it under the manager's transform. Each Remove
 * destroys the object, and bullets can be removed after a delay. The shared transform is cached in
 * Awake. Quitting the game deactivates the manager's object, which also hides everything parented
 * under it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : TSingleton<PoolManager>
{
	public int maxBonuses = 20;
	public int maxBullets = 50;
	public int maxHostileObject = 20;
	public GameObject[] bonusPrefabs;
	public Bullet[] bulletPrefabs;
	public GameObject[] hostileObjectPrefabs;
	public GameObject WavesDir;

	static private Dictionary<Bullet, Bullet[]> bulletsDict;
	
	static private List<Bullet> activeBulletsList;
	
	static private Dictionary<GameObject, GameObject[]> bonusesDict;
	
	static private List<GameObject> activeBonusesList;

	protected override void Awake()
	{
		base.Awake();
		
		// Cached statically so the static Create methods can parent new objects here; until Awake
		// runs it is null and new objects stay at the scene root.
		m_CoTransform = transform;
		
		Stage.EventQuitGame += EvQuitGame;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();		
		
		Stage.EventQuitGame -= EvQuitGame;
	}
	
	static public GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation, ePoolObjectType type)
	{
		GameObject new_item = Instantiate(prefab, position, rotation) as GameObject;
		new_item.transform.parent = m_CoTransform;
		
		return new_item;
	}
	
	static public Enemy Create(Enemy prefab, Vector3 position, Quaternion rotation)
	{
		Enemy new_item = Instantiate(prefab, position, rotation) as Enemy;
		new_item.transform.parent = m_CoTransform;
		return new_item;
	}
	
	static public Bullet Create(Bullet prefab, Vector3 position, Quaternion rotation)
	{		
		Bullet new_item = Instantiate(prefab, position, rotation) as Bullet;
		new_item.transform.parent = m_CoTransform;
		return new_item;
	}
	
	/// <summary>
	/// delay is in seconds, as Destroy takes it.
	/// </summary>
	static public void Remove(Bullet bullet, float delay)
	{
		//ByPass the pool
		Destroy(bullet.gameObject, delay);
	}
	
	static public void Remove(Bullet bullet)
	{	
		//ByPass the pool
		Destroy(bullet.gameObject);
	}

	static public void Remove(Enemy enemy)
	{
		//ByPass the pool
		Destroy(enemy.gameObject);
	}

	static public void Remove(GameObject go, ePoolObjectType type)
	{
		//ByPass the pool
		Destroy(go);
	}
	
	static private List<DelayedRemove> delayedObjects;
	
	static private Transform m_CoTransform;
	
	public class DelayedRemove
	{
		public ePoolObjectType type;
		public GameObject gameObject;
		public float delay;
	}
	
	public enum ePoolObjectType
	{
		Enemy,
		Bullet,
		Bonus
	}
	
	void EvQuitGame()
	{
		// Deactivating the parent also deactivates every created object under it.
		gameObject.SetActive(false);
	}
}
