using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of enemies placed along the stage. When the camera comes within _SpawnDistance of it,
/// it spawns EnemiesNo copies of EnemyPrefab, one each _SpawnInterval seconds, each flying the path
/// in _TrajectoryData from the wave's spawn position; from then on that position scrolls with the
/// camera, so the group keeps its place on the screen. The wave is destroyed once every enemy is
/// spawned and gone.
/// </summary>
public class Wave : MonoBehaviour
{
    public GameObject EnemyPrefab;
    public int EnemiesNo = 1;
    public float _SpawnInterval = 0.5f;
    public float _SpawnDistance = 5.0f;
    public TextAsset _TrajectoryData;

    private bool m_bTriggered;
    private int m_nSpawned;
    private int m_nKilled;
    private float m_fSpawnTimer;
    private float m_fTriggerCameraZ;
    private Vector3 m_vSpawnPosition;
    private List<Enemy> m_vEnemies = new List<Enemy>();
    private Transform m_COTransform;

    /// <summary>
    /// Origin of the spawned enemies' path.
    /// </summary>
    public Vector3 SpawnPosition
    {
        get { return m_vSpawnPosition; }
    }

    void Awake()
    {
        m_COTransform = transform;
        m_vSpawnPosition = m_COTransform.position;
        Enemy.onKilledEvent += EvEnemyKilled;
    }

    void OnDestroy()
    {
        Enemy.onKilledEvent -= EvEnemyKilled;
    }

    void Update()
    {
        if (!m_bTriggered)
        {
            // Like StarsGenerator, the wave wakes when the camera comes within its distance.
            if (m_COTransform.position.z - GameCamera.singleton.Position.z >= _SpawnDistance)
            {
                return;
            }
            m_bTriggered = true;
            m_fTriggerCameraZ = GameCamera.singleton.Position.z;
            m_fSpawnTimer = 0.0f;
        }

        UpdateSpawnPosition();

        if (m_nSpawned < EnemiesNo)
        {
            m_fSpawnTimer -= Time.deltaTime;
            if (m_fSpawnTimer <= 0.0f)
            {
                m_fSpawnTimer += _SpawnInterval;
                SpawnEnemy();
            }
        }
    }

    /// <summary>
    /// Moves the spawn position on by the camera's scroll since the wave woke (along z only, so the
    /// camera's sideways follow does not drag the enemies).
    /// </summary>
    public void UpdateSpawnPosition()
    {
        m_vSpawnPosition = m_COTransform.position;
        if (m_bTriggered)
        {
            m_vSpawnPosition.z += GameCamera.singleton.Position.z - m_fTriggerCameraZ;
        }
    }

    public bool isWaveDestroyed()
    {
        if (m_nSpawned < EnemiesNo)
        {
            return false;
        }
        foreach (Enemy enemy in m_vEnemies)
        {
            if (enemy && !enemy.IsDestroyed)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Arms the wave again, to wake and spawn anew when the camera next comes near (endless stage).
    /// </summary>
    public void Reset()
    {
        m_bTriggered = false;
        m_nSpawned = 0;
        m_nKilled = 0;
        m_vEnemies.Clear();
        UpdateSpawnPosition();
    }

    private void SpawnEnemy()
    {
        Enemy enemy = PoolManager.Create(EnemyPrefab.GetComponent<Enemy>(), m_vSpawnPosition, EnemyPrefab.transform.rotation);
        enemy.Spawn(this, _TrajectoryData ? _TrajectoryData.text : null);
        m_vEnemies.Add(enemy);
        m_nSpawned++;
    }

    private void EvEnemyKilled(Enemy enemy)
    {
        // A wave shot down to the last enemy counts in the stage's statistics.
        if (enemy.parent_wave == this && ++m_nKilled == EnemiesNo)
        {
            Stage.singleton._Stats_WavesDestroyed++;
        }
    }
}
