/*
 * On pickup it runs the base collection and raises a static event. When the player's shield is
 * already full, it awards points instead.
 */
using System;
using UnityEngine;

public class BonusShield : Bonus
{
  public static event Action<BonusShield> EventShieldCollected;

  public int Shields;
  public int _Points;

  protected override void EvCollected()
  {
    // The collected-sound prefab is cleared before base.EvCollected runs, and the points are added
    // and shown at the pickup.
    if (Player.singleton.Shield01() >= 1.0f)
    {
      _PrefabSfxOnCollected = null;
      Stage.singleton.Points += _Points;
      BonusManager.singleton.ShowPoints(transform.position, _Points);
    }

    base.EvCollected();

    if (EventShieldCollected != null)
      EventShieldCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
