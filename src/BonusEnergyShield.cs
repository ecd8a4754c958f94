/*
 * On pickup it runs the base collection, adds one energy shield to the saved count and then raises
 * a static event.
 */
using System;
using UnityEngine;

public class BonusEnergyShield : Bonus
{
  public static event Action<BonusEnergyShield> EventEnergyShieldCollected;

  public int Shields;

  protected override void EvCollected()
  {
    base.EvCollected();

    // With a cap of 3 and a saved count of 3, the result stays 3.
    SaveGame.CollectedNumEnergyShield = Mathf.Clamp(SaveGame.CollectedNumEnergyShield + 1, 0, GlobalGameData.singleton._MaxNumCollectedEnergyShield);

    if (EventEnergyShieldCollected != null)
      EventEnergyShieldCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
