/*
 * On pickup it runs the base collection, adds a mega bomb to the saved count and raises a static
 * event.
 */
using System;
using UnityEngine;

public class BonusMegaBomb : Bonus
{
  public static event Action<BonusMegaBomb> EventMegaBombCollected;

  protected override void EvCollected()
  {
    base.EvCollected();

    // The count only grows while it is under the global maximum.
    if (SaveGame.CollectedNumMegaBomb < GlobalGameData.singleton._MaxNumCollectedMegaBomb )
      SaveGame.CollectedNumMegaBomb++;

    if (EventMegaBombCollected != null)
      EventMegaBombCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
