/*
 * Gives the upgrade time for a level by blending the entries of _LvlUpgradeTime the same way
 * interpolated prices are blended, and reports the maximum upgrade level from UpgradeManager.
 */
using UnityEngine;
 
public class ShipEqipmentTime : MonoBehaviour
{
	 public int _ActivationTime;
	public int[] _LvlUpgradeTime;
	 public int _ActivationGetNow = 1;
 
	public int LvlUpgradeTime( int nIndex)
	{
		int maxUpgrade = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int lastIndex = _LvlUpgradeTime.Length - 1;
		
		// The index is shifted by one, so index -1 lands exactly on the first entry.
		nIndex = Mathf.Clamp(nIndex + 1, 0, lastIndex * maxUpgrade);
		
		int index0 = nIndex / maxUpgrade;
		int index1 = Mathf.Clamp(index0 + 1, 0, lastIndex);
		int level = nIndex % maxUpgrade;
		float t = Mathf.Clamp01((float)level / (float)maxUpgrade);
		
		return Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradeTime[index0], _LvlUpgradeTime[index1], t));
	}
	
	public int MaxLevel()
	{
		return TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
	}
}
