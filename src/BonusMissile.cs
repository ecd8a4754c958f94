/*
 * On pickup it runs the base collection and then raises a static missile event. It does not report
 * itself as a primary weapon.
 */
using System;
using UnityEngine;

public class BonusMissile : Bonus
{
  public static event Action<BonusMissile> EventMissileCollected;

  protected override void EvCollected()
  {
    base.EvCollected();

    if (EventMissileCollected != null)
      EventMissileCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
