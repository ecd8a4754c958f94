/*
 * On pickup it runs the base collection and then raises a static event. The Lifes value is left
 * for listeners to read.
 */
using System;
using UnityEngine;

public class BonusLife : Bonus
{
  public static event Action<BonusLife> EventLifeCollected;

  public int Lifes;

  protected override void EvCollected()
  {
    base.EvCollected();

    if (EventLifeCollected != null)
      EventLifeCollected(this);
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
