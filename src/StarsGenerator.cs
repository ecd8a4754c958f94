/*
 * Spawns a burst of bonus stars once the camera comes within SpawnDistance along z, then destroys
 * itself so the burst happens only once.
 */
using UnityEngine;

public class StarsGenerator : MonoBehaviour 
{
    public int StarsToSpawn;
    public float SpawnDistance = 5f;
    public float StarsSpread = 1f;

    private int fast_pos;

    void Start()
    {
        fast_pos = GameCamera.singleton.DistanceToFastPos(transform.position.z);
    }

    void Update()
    {
        int fast_distance = fast_pos - GameCamera.singleton.fast_pos;

        // A coarse check comes first: the z test is skipped while the generator is more than 15
        // fast-position units ahead of the camera.
        if (fast_distance > 15) return;

        if (transform.position.z - GameCamera.singleton.Position.z < SpawnDistance)
        {
            BonusManager.singleton.EmitStarsBold(transform.position, GetStarsNo(), StarsSpread);
            Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.5f);
        Gizmos.DrawLine(transform.position, transform.position - Vector3.forward * SpawnDistance);
        Gizmos.DrawSphere(transform.position - Vector3.forward * SpawnDistance, 0.1f);
    }

    public int GetStarsNo()
    {
        // Scaled by the current difficulty's star multiplier and floored: 10 stars at 1.5 gives
        // 15, and at 0.75 gives 7.
        return Mathf.FloorToInt(StarsToSpawn * TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).starsMultiplier);
    }

    public int DebugGetStarsNo(float fStarsMultiplier)
    {
        return Mathf.FloorToInt(StarsToSpawn * fStarsMultiplier);
    }
}
