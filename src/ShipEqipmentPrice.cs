/*
 * Looks up an equipment upgrade price by index. A value written through the indexer takes
 * precedence; otherwise the price is blended from the tier array or read from it directly. The
 * result is halved when Promocje reports a discount for this object's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShipEqipmentPrice : MonoBehaviour
{
	[Serializable] public class ShipEquipmentCost
	{ 
		 public int _Price;
		 public int _Time; 
		 public int _GetNow;
	}
	
	 public int _ActivationPrice;

	 public int ActivationPrice { get { return _ActivationPrice; } }
	 
	public int[] _LvlUpgradePrice;
	
	public bool _InterpolateValues = true;

	private Dictionary<int, int> m_CustomPricesDictionary = new Dictionary<int, int>();

	public int this[int nIndex]
	{
		get
		{
			int result = 0;

			if ( m_CustomPricesDictionary.ContainsKey(nIndex) == true )
			{
				result = m_CustomPricesDictionary[nIndex];
			}
			else if ( _InterpolateValues )
			{
				int maxUpgrade = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
				int lastIndex = _LvlUpgradePrice.Length - 1;
				
				// With _MaxUpgradeVal 5 and prices {100,200,400}, index 6 becomes 7, which gives
				// tiers 1 and 2 at t 0.4 and a price of 280; index 9 and above give 400.
				nIndex = Mathf.Clamp(nIndex + 1, 0, lastIndex * maxUpgrade);
				
				int index0 = nIndex / maxUpgrade;
				int index1 = Mathf.Clamp(index0 + 1, 0, lastIndex);
				int level = nIndex % maxUpgrade;
				float t = Mathf.Clamp01((float)level / (float)maxUpgrade);
				
				result = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradePrice[index0], _LvlUpgradePrice[index1], t));
			}
			else
			{
				// Here the index is neither shifted nor clamped, so it must lie inside the array.
				result = _LvlUpgradePrice[nIndex];
			}

			if ( Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name) )
			{
				// Integer halving rounds down, so 281 becomes 140; prices written through the
				// indexer are halved too.
				return result / 2;
			}
			
			return result;
		}

		set
		{
			if ( m_CustomPricesDictionary.ContainsKey(nIndex) == true )
			{
				m_CustomPricesDictionary[nIndex] = value;
			}
			else
			{
				m_CustomPricesDictionary.Add(nIndex, value);
			}
		}
	}

		public bool IsDiscountAvailable
		{
			get
			{
				return Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name);
			}
		}
}
