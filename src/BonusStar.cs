/*
 * A star pickup that announces its creation, destruction and collection through static events, and
 * gives a collected event before it is removed. A star that spawns on top of the player has its
 * collider turned off for 0.3 seconds.
 */
using System;
using UnityEngine;

public class BonusStar : Bonus
{
  public static event Action<BonusStar> EventStarCollected;
  public static event Action<BonusStar> EventStarCreated;
  public static event Action<BonusStar> EventStarDestroyed;

  public int Points;

  protected override void Start()
  {
    base.Start();

    //if collected initially, disable collection for a while
    if( (Player.singleton.Position - transform.position).sqrMagnitude < 0.5f)
    {
      // sqrMagnitude < 0.5 means a distance under about 0.71 units. The Invoke string must match
      // the name DelayedActivate.
      collider.enabled = false;
      Invoke("DelayedActivate", 0.3f);
    }

    if (EventStarCreated != null)
      EventStarCreated(this);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    if (EventStarDestroyed != null)
      EventStarDestroyed(this);
  }

  /// <summary>
  /// This skips base.EvCollected. DestroyBonus runs last, so listeners still get a live star.
  /// </summary>
  protected override void EvCollected()
  {
    FireEventonCollectedEvent();

    if (EventStarCollected != null)
      EventStarCollected(this);

    DestroyBonus();
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }

  private void DelayedActivate()
  {
    collider.enabled = true;
  }
}
