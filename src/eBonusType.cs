/// <summary>
/// Kinds of pickup. Points comes first, so a pickup whose prefab sets no type (a life, a coin)
/// counts as no weapon, shield or star.
/// </summary>
public enum eBonusType
{
    Points,
    Star,
    Star2x,
    Shield,
    ShieldForced,
    EnergyShield,
    Magnet,
    MegaBomb,
    WeaponSingleShoot,
    WeaponDoubleShoot,
    WeaponMissile,
    WeaponLaser,
    WeaponLaserForced
}
