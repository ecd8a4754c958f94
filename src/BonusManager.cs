/*
 * A scene singleton that spawns pickups, star showers and point popups. On each enemy kill it
 * shows that enemy's points and scatters its stars. canPutBonus and putBonus decide whether a
 * weapon upgrade drops by rolling against the weapon's own upgrade probability, which is reset on
 * a drop and raised on a miss. Non-weapon bonuses are looked up in bonus2prefab and instantiated
 * directly. Awake must run before any other method, because it sets the singleton and fills both
 * lookup tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BonusManager : MonoBehaviour
{
  /// <summary>
  /// Set in Awake, and the last instance to wake wins.
  /// </summary>
  public static BonusManager singleton;

  public GameObject WeaponMissilePrefab;
  public GameObject WeaponLaserPrefab;
  public GameObject WeaponMegaBombPrefab;
  public GameObject ShieldPrefab;
  public GameObject LifePrefab;
  public GameObject MagnetPrefab;
  public GameObject EnergyShieldPrefab;
  public GameObject WeaponSingleShootPrefab;
  public GameObject WeaponDoubleShotPrefab;
  public GameObject StarPrefab;
  public GameObject Star2Prefab;
  public GameObject PointsPopupPrefab;
  public GameObject _SfxBonusAppears;

  public GameObject _BonusMarkerPrefab;

  [HideInInspector]
  public bool weapon_bonuses_on_screen = false;

  /// <summary>
  /// Only these three bonus types count as weapon upgrades. Every other type takes the plain prefab
  /// path in putBonus.
  /// </summary>
  public Dictionary<eBonusType, eWeaponType> bonus2weapon = new Dictionary<eBonusType, eWeaponType>();
  /// <summary>
  /// Both forced types share the prefab of their normal type. Star2Prefab and LifePrefab are not in
  /// this table, so putBonus never spawns them.
  /// </summary>
  public Dictionary<eBonusType, GameObject> bonus2prefab = new Dictionary<eBonusType, GameObject>();

  /// <summary>
  /// The tables copy the inspector prefab references as they are in Awake, so a prefab left empty
  /// is stored as null and reported later by putBonus.
  /// </summary>
  private void Awake()
  {
    singleton = this;

    bonus2weapon.Add(eBonusType.WeaponSingleShoot, eWeaponType.SingleShot);
    bonus2weapon.Add(eBonusType.WeaponDoubleShoot, eWeaponType.DoubleShot);
    bonus2weapon.Add(eBonusType.WeaponLaser, eWeaponType.Laser);

    bonus2prefab.Add(eBonusType.WeaponSingleShoot, WeaponSingleShootPrefab);
    bonus2prefab.Add(eBonusType.WeaponDoubleShoot, WeaponDoubleShotPrefab);
    bonus2prefab.Add(eBonusType.WeaponMissile, WeaponMissilePrefab);
    bonus2prefab.Add(eBonusType.WeaponLaser, WeaponLaserPrefab);
    bonus2prefab.Add(eBonusType.WeaponLaserForced, WeaponLaserPrefab);
    bonus2prefab.Add(eBonusType.MegaBomb, WeaponMegaBombPrefab);
    bonus2prefab.Add(eBonusType.Shield, ShieldPrefab);
    bonus2prefab.Add(eBonusType.ShieldForced, ShieldPrefab);
    bonus2prefab.Add(eBonusType.Magnet, MagnetPrefab);
    bonus2prefab.Add(eBonusType.EnergyShield, EnergyShieldPrefab);
    bonus2prefab.Add(eBonusType.Star, StarPrefab);
    bonus2prefab.Add(eBonusType.Points, PointsPopupPrefab);
  }

  /// <summary>
  /// The handler is removed in OnDisable, so a disabled manager shows no points or stars for kills.
  /// </summary>
  private void OnEnable()
  {
    Enemy.onKilledEvent += OnEnemyKilled;
  }

  private void OnDisable()
  {
    Enemy.onKilledEvent -= OnEnemyKilled;
  }

  /// <summary>
  /// Zero or negative points create nothing. The popup is instantiated rather than pooled, and the
  /// value is set only if the prefab carries a Popup.
  /// </summary>
  public void ShowPoints(Vector3 vPosition, int nPoints)
  {
    if (nPoints > 0)
    {
      GameObject buf_point = (GameObject)Instantiate(PointsPopupPrefab, vPosition, Quaternion.identity);
      Popup pop = buf_point.GetComponent<Popup>();
      if(pop != null)
        pop.setValue(nPoints);
    }
  }

  public void OnTournamentHumanRescued(Human human)
  {
    // The position is clamped to the screen so the popup stays visible.
    Vector3 emitPosition = GameCamera.singleton.ClampScreenPosition(human.transform.position);
    ShowPoints(emitPosition, human.Points);
  }

  private void OnEnemyKilled(Enemy enemy)
  {
    // Points and stars use the same clamped position. More than 10 stars switch to the bold mix of
    // small and big stars.
    Vector3 emitPosition = GameCamera.singleton.ClampScreenPosition(enemy.getRealPos());
    ShowPoints(emitPosition, enemy.points);

    //spawn stars
    if (enemy.GetStarsNo() > 10)
      EmitStarsBold(emitPosition, enemy.GetStarsNo(), enemy.bonusStarsSpread);
    else
      EmitStars(emitPosition, enemy.GetStarsNo(), enemy.bonusStarsSpread);
  }

  /// <summary>
  /// Pays out a star count with a mix of small stars worth 1 and big stars worth 5, placed on the y
  /// = 0 plane. While 5 or more remain, each step has a 50% chance to roll, and a roll picks big
  /// half the time, so a big star comes 25% of the time. For example, 12 can go big (7), small (6),
  /// big (1), small (0), which is four objects for 12 stars. A big star is only possible when at
  /// least 5 remain, so the count reaches exactly zero.
  /// </summary>
  public void EmitStarsBold(Vector3 position, int no, float spread)
  {
    position.y = 0.0f;
    while (no > 0)
    {
      int type_star = 0;
      if (no < 5)
        type_star = 0;//small star only
      else
      {
        if (UnityEngine.Random.value > 0.5f)
          type_star = UnityEngine.Random.Range(0, 2);//small or big star
      }

      GameObject star = null;
      if (type_star == 0)
      {
        star = PoolManager.Create(StarPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
        no -= 1;
      }
      else
      {
        star = PoolManager.Create(Star2Prefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
        no -= 5;
      }

      // A null pool result is skipped, but it still counts against the total.
      if (star)
      {
        Bonus bonus = star.GetComponent<Bonus>();
        if (bonus)
          bonus.Spread = spread;
      }
    }
  }

  /// <summary>
  /// Spawns one small pooled star per unit, on the y = 0 plane, each given the same spread.
  /// </summary>
  public void EmitStars(Vector3 position, int no, float spread)
  {
    position.y = 0.0f;
    for (int i = 0; i != no; i++)
    {
      GameObject star = PoolManager.Create(StarPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
      Bonus bonus = star.GetComponent<Bonus>();
      if (bonus)
        bonus.Spread = spread;
    }
  }

  private void OnCollectedEvent(GameObject bonus_object)
  {
  }
  private void DebugUpgrade(GameObject upgrade)
  {
  }

  /// <summary>
  /// Rolls for a weapon upgrade drop without spawning one. Types that are not in bonus2weapon, or
  /// whose weapon the player lacks, always give false and change nothing. A maxed weapon never
  /// drops, but its probability is still raised.
  /// </summary>
  public bool canPutBonus(eBonusType bonus)
  {
    bool put_bonus = false;
    float rand = UnityEngine.Random.value;

    WeaponPlayer weapon = null;
    if (bonus2weapon.ContainsKey(bonus))
      weapon = Player.singleton.GetWeaponOfType(bonus2weapon[bonus]);

    float mod = 1.0f;
    // Tournament stages scale every chance by a tenth, so a 0.5 upgrade probability becomes 0.05.
    if (GameSettings.IsSelectedTournamentStage)
      mod = 0.1f;

    if (weapon != null)
    {
      if (!weapon.isMaxUpgrade() && rand < weapon.getUpgradeProbability() * mod)
      {
        put_bonus = true;
        weapon.resetUpgradeProbability();
      }
      else
        weapon.incrementUpgradeProbability();
    }
    return put_bonus;
  }

  /// <summary>
  /// Spawns a bonus at a screen-clamped position. Shields pass their own probability roll first.
  /// Non-weapon types are spawned from bonus2prefab without a roll. Weapon types drop when the roll
  /// succeeds or when after_dead or bForced is set. after_dead also silences the appear sound. The
  /// last argument is copied to the spawned Bonus's WygaszaniePredkosci.
  /// </summary>
  public void putBonus(eBonusType bonus, Vector3 position, bool after_dead = false, float OverrideWygaszaniaPredkosci = 1.0f, bool bForced = false )
  {
    float rand = UnityEngine.Random.value;

    position = GameCamera.singleton.ClampScreenPosition(position);

    float mod = 1.0f;
    if (GameSettings.IsSelectedTournamentStage)
      mod = 0.1f;

    // Only the plain Shield type is rolled here. ShieldForced skips this check and is spawned
    // unconditionally on the non-weapon path.
    if (bonus == eBonusType.Shield)
    {
      if (rand >= GlobalGameData.singleton._ShieldPowerupProbability * mod)
        return;
    }

    WeaponPlayer weapon = null;
    // WeaponLaserForced is not a key in bonus2weapon, so it also lands here and always spawns the
    // laser prefab.
    if(!bonus2weapon.ContainsKey(bonus))
    {
      GameObject prefab;
      if (bonus2prefab.TryGetValue(bonus, out prefab))
      {
        if (prefab)
        {
          if (!after_dead)
            SfxManager.singleton.Play(_SfxBonusAppears);

          GameObject fresh_bonus = (GameObject)Instantiate(prefab, position, Quaternion.identity);
          Bonus bonus_script = fresh_bonus.GetComponent<Bonus>();
          if (bonus_script != null)
          {
            bonus_script.WygaszaniePredkosci = OverrideWygaszaniaPredkosci;
          }
        }
        else
          Debug.LogWarning("Powerup prefab not found: " + bonus);
      }
      // A type that is in neither table returns here silently.
      return;
    }
    else
      weapon = Player.singleton.GetWeaponOfType(bonus2weapon[bonus]);

    if (weapon == null)
    {
      Debug.LogWarning("Weapon upgrade not found: " + bonus);
      return;
    }

    // The same random value is reused for this roll. A forced or after-death drop also resets the
    // weapon's probability.
    if ((!weapon.isMaxUpgrade() && rand < weapon.getUpgradeProbability() * mod) || after_dead || bForced)
    {
      weapon.resetUpgradeProbability();

      GameObject prefab;
      if (bonus2prefab.TryGetValue(bonus, out prefab))
      {
        if (prefab)
        {
          if (!after_dead)
            SfxManager.singleton.Play(_SfxBonusAppears);

          GameObject fresh_bonus = (GameObject)Instantiate(prefab, position, Quaternion.identity);
          Bonus bonus_script = fresh_bonus.GetComponent<Bonus>();
          if (bonus_script != null)
          {
            bonus_script.WygaszaniePredkosci = OverrideWygaszaniaPredkosci;
          }
        }
        else
          Debug.LogWarning("Powerup prefab not found: " + bonus);
      } else
          Debug.LogWarning("Unknown weapon bonus: " + bonus);
    }
    else
    {
      // The weapon is non-null at this point, so a failed roll always raises its probability for
      // next time.
      if (weapon != null)
        weapon.incrementUpgradeProbability();
    }
  }
}
