/*
 * Derives the ship shield's energy from its upgrade level by blending the two surrounding entries
 * of _ShieldLevels, the same way the other equipment does.
 */
using System;
using UnityEngine;

public class ShipEquipment_Shield : MonoBehaviour
{
	[Serializable] public class ShieldLevel
	{
		public float _Energy = 1.0f;
	}
	
	public ShieldLevel[] _ShieldLevels;
	
	private float m_fEnergy = 1.0f;

	public float Energy { get { return m_fEnergy; } }
	

	public void SetUpgradeLvl( int nUpgradeLvl )
	{
		int maxUpgrade = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int lastIndex = _ShieldLevels.Length - 1;
		
		nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl);
		
		int index0 = nUpgradeLvl / maxUpgrade;
		int index1 = Mathf.Clamp(index0 + 1, 0, lastIndex);
		// Level 7 with _MaxUpgradeVal 5 gives t 0.4 between entries 1 and 2.
		float t = (float)(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)maxUpgrade;

		m_fEnergy = Mathf.Lerp(_ShieldLevels[index0]._Energy, _ShieldLevels[index1]._Energy, t);
	}
}
