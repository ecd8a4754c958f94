/// <summary>
/// The player's weapons; Player keys its weapon slots by this type, one weapon each.
/// </summary>
public enum eWeaponType
{
    SingleShot,
    DoubleShot,
    Missile,
    Laser,
    MegaBomb
}
