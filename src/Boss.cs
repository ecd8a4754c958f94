/*
 * A multi-stage boss. It starts with the towers of stage 0 active and its own body unhittable.
 * Each time all towers of a stage die, it activates the next stage, until a stage has none and the
 * body can be hit. A quarter of MaxHealth is kept as a pool of stars, paid out as health falls and
 * emptied on death. It also keeps every live BulletWave so its colliders can ignore them when the
 * stages switch. Its event subscriptions are made in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Boss : Enemy
{
  /// <summary>
  /// Ties a tower's transform, which carries an Enemy, to the boss stage in which it is active.
  /// </summary>
  [Serializable]
  public class TowerSlot
  {
    public Transform pivot;
    public int stageIdx;
  }

  /// <summary>
  /// When Skrecaj is set, Update yaws the boss toward its path, scaled by MocSkrecania.
  /// </summary>
  public float MocSkrecania = 1.0f;
  public bool Skrecaj = false;

  public TowerSlot[] towerSlots;

  // Local movement trajectory
  public TextAsset[] TrajektorieRuchu;

  private int currentStage;
  private List<Enemy> bossStageUnits;

  private Vector3 prev_position;
  float heading;
  private int m_StarBonusHealth;
  private Collider[] m_Colliders;

  public bool changesMusic = true;
  public bool detonateByDoubleshot;
  public float detonationChance;

  public float lifeTime = -1;

  /// <summary>
  /// Shared by all bosses. The star pool is this fraction of health, so MaxHealth 200 gives 50
  /// stars.
  /// </summary>
  static float bonus_stars_weight = 0.25f;
  private int total_health_stars;//total no of stars
  private List<BulletWave> m_Megabombs = new List<BulletWave>();

  public static event Action<Boss> EventBossEnteredStage;
  public static event Action<Boss> EventBossKilled;

  public override void Start()
  {
    // Tower weapons inherit the scroll speed before base.Start runs.
    SetInheritScrollSpeed(true);

    base.Start();


    m_StarBonusHealth = Mathf.FloorToInt(MaxHealth * bonus_stars_weight);
    total_health_stars = m_StarBonusHealth;

    bossStageUnits = new List<Enemy>();
    currentStage = 0;

    CreateTowers(currentStage);

    // The body is not hit while towers stand; EvEnemyKilled turns this back on.
    rigidbody.detectCollisions = false;
    // The true argument also gathers inactive colliders, so towers of later stages are included.
    m_Colliders = gameObject.GetComponentsInChildren<Collider>(true);

    Enemy.onKilledEvent += EvEnemyKilled;
    BulletWave.EventBulletWaveCreated += EvBulletWaveCreated;
    BulletWave.EventBulletWaveDestroyed += EvBulletWaveDestroyed;

    if (EventBossEnteredStage != null)
      EventBossEnteredStage(this);
  }

  void OnDestroy()
  {
    Enemy.onKilledEvent -= EvEnemyKilled;
    BulletWave.EventBulletWaveCreated -= EvBulletWaveCreated;
    BulletWave.EventBulletWaveDestroyed -= EvBulletWaveDestroyed;
  }

  public override void OnEnable()
  {
    base.OnEnable();

    if (parent_wave != null)
      parent_wave.UpdateSpawnPosition();
  }

  public override void Update()
  {
    base.Update();

    if (lifeTime > 0)
    {
      lifeTime -= Time.deltaTime;
      if (lifeTime <= float.Epsilon)
      {
      }
    }

    if (Skrecaj)
    {
      // The yaw eases toward the x offset from a trajectory point at 0.02, scaled by 30 and
      // MocSkrecania. For example, an offset of 0.1 at strength 1 gives a target of 3 degrees.
      heading = Mathf.Lerp(heading, (transform.position.x - getCurrentTrajectoryPoint(0.02f).x) * 30 * MocSkrecania, 2 * Time.deltaTime);
      transform.localRotation = Quaternion.AngleAxis(-heading, Vector3.up);
    }
  }

  /// <summary>
  /// At least one trajectory asset is needed. A random one replaces the path each time it ends.
  /// </summary>
  public override void onWaveTrajectoryComplete()
  {
    trajektoria.SwapTrajectoryData(TrajektorieRuchu[UnityEngine.Random.Range(0, TrajektorieRuchu.Length)].text);
  }

  private void SetInheritScrollSpeed(bool inherit)
  {
    foreach (TowerSlot slot in towerSlots)
    {
      if (slot.pivot)
      {
        Enemy enemy = slot.pivot.GetComponent<Enemy>();
        if (enemy && enemy.weaponSlots.Length > 0)
        {
          enemy.weaponSlots[0].inheritScrollSpeed = inherit;
        }
      }
    }
  }

  /// <summary>
  /// Towers of other stages are deactivated and disabled. Those of this stage are enabled, set to
  /// ignoreStats and tracked. A stage with no towers leaves the list empty.
  /// </summary>
  public void CreateTowers(int stage)
  {
    // Clear the old stage units
    bossStageUnits.Clear();

    if (towerSlots != null)
    {
      foreach (TowerSlot slot in towerSlots)
      {
        if (slot.pivot)
        {
          Enemy enemy = slot.pivot.GetComponent<Enemy>();
          if (enemy != null)
          {
            bool enable = false;
            if (slot.stageIdx == stage)
            {
              enable = true;
                enemy.ignoreStats = true;
              bossStageUnits.Add(enemy);
            }

            enemy.Activate(enable);
            enemy.enabled = enable;
          }
        }
      }
    }
  }

  /// <summary>
  /// For every tracked BulletWave that has a collider, collision is ignored with each collider that
  /// is active at this moment.
  /// </summary>
  private void IgnoreMegabombCollision()
  {
    foreach (BulletWave bullet in m_Megabombs)
    {
      foreach (Collider col in m_Colliders)
      {
        if (col && col.gameObject.activeInHierarchy && col.gameObject.activeSelf && bullet != null && bullet.collider != null)
          Physics.IgnoreCollision(col, bullet.collider, true);
      }
    }
  }

  /// <summary>
  /// Runs for every enemy killed, not only towers. Removing an enemy that is not in the list
  /// changes nothing.
  /// </summary>
  private void EvEnemyKilled(Enemy enemy)
  {
    bossStageUnits.Remove(enemy);
    if (bossStageUnits.Count <= 0)
    {
      ++currentStage;
        IgnoreMegabombCollision();
        CreateTowers(currentStage);

        // An empty next stage means all towers are gone, so the body becomes hittable.
        if (bossStageUnits.Count == 0)
            rigidbody.detectCollisions = true;
    }
  }

  /// <summary>
  /// Every BulletWave created while the boss exists is tracked, not only mega bombs.
  /// </summary>
  private void EvBulletWaveCreated(BulletWave bullet)
  {
    m_Megabombs.Add(bullet);
  }

  private void EvBulletWaveDestroyed(BulletWave bullet)
  {
    m_Megabombs.Remove(bullet);
  }

  /// <summary>
  /// Stars still in the pool are paid out, and the pool is zeroed so none are emitted twice.
  /// </summary>
  public override void onDestroyed(Vector3 fxPos, bool playerHit)
  {
    if (m_StarBonusHealth > 0)
    {
      Vector3 stars_pos = GameCamera.singleton.ClampScreenPosition(getRealPos());
      EmitStars(stars_pos, m_StarBonusHealth);
      m_StarBonusHealth = 0;
    }

    if (detonateByDoubleshot)
    {
      // With a detonation chance of 0.3 and the double shot equipped, a kill drops both the wreck
      // effect and the wreck object 30% of the time. Otherwise the wreck effect becomes the
      // destroy effect.
      if (Player.singleton.EquippedDoubleShot() && UnityEngine.Random.value < detonationChance)
      {
        //detonate by doubleshot
        onWreckedFx = null;
        wreckObject = null;
      }
      else
      {
        onDestroyFx = onWreckedFx;
        onWreckedFx = null;
      }
    }

    base.onDestroyed(fxPos, playerHit);

    if (EventBossKilled != null)
      EventBossKilled(this);
  }

  /// <summary>
  /// The pool follows the remaining health. With MaxHealth 200 and 50 stars, health 130 gives 0.65
  /// and floor(32.5) = 32, so dropping from 50 emits 18. If health rises, nothing is emitted, but
  /// the pool grows back.
  /// </summary>
  public override void TakeDamage(float dmg)
  {
    base.TakeDamage(dmg);

    Vector3 stars_pos = GameCamera.singleton.ClampScreenPosition(getRealPos());

    float health01 = Mathf.InverseLerp(0, MaxHealth, health);
    int newStarBonusHealth = Mathf.FloorToInt(Mathf.Lerp(0, total_health_stars, health01));

    //emit the stars lost since the previous damage
    if (m_StarBonusHealth != newStarBonusHealth)
    {
      int emit_stars = Mathf.Max(0, m_StarBonusHealth - newStarBonusHealth);
      m_StarBonusHealth = newStarBonusHealth;
      EmitStars(stars_pos, emit_stars);
    }
  }

  /// <summary>
  /// The same payout as above, but stars appear at the hit position, which is not clamped to the
  /// screen.
  /// </summary>
  public override void TakeDamage(float dmg, Vector3 pos)
  {
    base.TakeDamage(dmg, pos);

    float health01 = Mathf.InverseLerp(0, MaxHealth, health);
    int newStarBonusHealth = Mathf.FloorToInt(Mathf.Lerp(0, total_health_stars, health01));

    //emit the stars lost since the previous damage
    if (m_StarBonusHealth != newStarBonusHealth)
    {
      int emit_stars = Mathf.Max(0, m_StarBonusHealth - newStarBonusHealth);
      m_StarBonusHealth = newStarBonusHealth;
      EmitStars(pos, emit_stars);
    }
  }

  /// <summary>
  /// More than 4 stars use the bold mix, which is a lower threshold than the 10 used for ordinary
  /// enemy kills.
  /// </summary>
  private void EmitStars(Vector3 pos, int stars)
  {
    if (stars > 0)
    {
      if (stars > 4)
        BonusManager.singleton.EmitStarsBold(pos, stars, bonusStarsSpread);
      else
        BonusManager.singleton.EmitStars(pos, stars, bonusStarsSpread);
    }
  }

  /// <summary>
  /// Computed from current health and the stage durability multiplier, apart from the pool that is
  /// tracked.
  /// </summary>
  public int GetHealthStarsNo()
  {
    return Mathf.FloorToInt(health * Stage.singleton.DurabitiltyMultiplier * bonus_stars_weight);
  }

  public int DebugGetHealthStarsNo(float fDurabilityMultiplier)
  {
    return Mathf.FloorToInt(health * fDurabilityMultiplier * bonus_stars_weight);
  }

  /// <summary>
  /// Marks each tower pivot in the editor with a small red sphere and a line along its forward
  /// direction.
  /// </summary>
  void OnDrawGizmos()
  {
    if (towerSlots != null)
    {
      Gizmos.color = Color.red;
      foreach (TowerSlot slot in towerSlots)
      {
        if (slot.pivot)
        {
          Gizmos.DrawWireSphere(slot.pivot.position, 0.1f);

          Gizmos.DrawLine(slot.pivot.position, slot.pivot.position + slot.pivot.forward * 0.5f);
        }
      }
    }
  }
}
