/*
 * Player weapon type that adds nothing, so WeaponPlayer's behaviour applies unchanged.
 */
using UnityEngine;

public class Weapon_Flamethrower : WeaponPlayer
{
}
