/*
 * On pickup it runs the base collection and then raises a static magnet event. It does not report
 * itself as a primary weapon.
 */
using System;
using UnityEngine;

public class BonusMagnet : Bonus
{
  public static event Action<BonusMagnet> EventMagnetCollected;

  protected override void EvCollected()
  {
    base.EvCollected();

    if (EventMagnetCollected != null)
      EventMagnetCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
