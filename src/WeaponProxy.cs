/*
 * Fires the first WeaponHostile on this object or its children, cached once found.
 */
using UnityEngine;

public class WeaponProxy : MonoBehaviour
{
    WeaponHostile   m_Weapon;

    void Fire()
    {
        if (!m_Weapon)
        {
            m_Weapon = gameObject.GetComponentInChildren<WeaponHostile>();
        }

        if (m_Weapon)
        {
            m_Weapon.Fire();
        }
    }
}
