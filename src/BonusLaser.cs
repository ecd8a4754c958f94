/*
 * On pickup it runs the base collection and then raises a static laser event. It does not report
 * itself as a primary weapon.
 */
using System;
using UnityEngine;

public class BonusLaser : Bonus
{
  public static event Action<BonusLaser> EventLaserCollected;

  protected override void EvCollected()
  {
    base.EvCollected();

    if (EventLaserCollected != null)
      EventLaserCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
