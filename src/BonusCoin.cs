/*
 * Coins announce their creation, destruction and collection through three static events, so
 * listeners can count the coins on screen without holding references. On pickup it fires the
 * shared collected event and then the coin event, skipping base.EvCollected.
 */
using System;
using UnityEngine;

public class BonusCoin : Bonus
{
  public static event Action<BonusCoin> EventCoinCollected;
  public static event Action<BonusCoin> EventCoinCreated;
  public static event Action<BonusCoin> EventCoinDestroyed;

  protected override void Start()
  {
    base.Start();

    if (EventCoinCreated != null)
      EventCoinCreated(this);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    if (EventCoinDestroyed != null)
      EventCoinDestroyed(this);
  }

  protected override void EvCollected()
  {
    FireEventonCollectedEvent();

    if (EventCoinCollected != null)
      EventCoinCollected(this);

    // DestroyBonus comes last, so both events still receive a live coin.
    DestroyBonus();
  }

  public override bool isPrimaryWeapon()
  {
    return false;
  }
}
