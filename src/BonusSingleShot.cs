/*
 * On pickup it runs the base collection and then raises a static event. Among these pickups, it is
 * the one that reports itself as a primary weapon.
 */
using System;
using UnityEngine;

public class BonusSingleShot : Bonus
{
  public static event Action<BonusSingleShot> EventSingleShotCollected;

  protected override void EvCollected()
  {
    base.EvCollected();

    if (EventSingleShotCollected != null)
      EventSingleShotCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return true;
  }
}
