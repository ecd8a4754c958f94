/*
 * Keeps all base behavior, so interstitials never report ready.
 */
using UnityEngine;


public class IDAdsAdapter_iAds : IDAdsAdapter
{
	#region Variables
	private bool m_bInitialized;
	private bool m_bInterstitialSupported;
	#endregion Variables
	
	public IDAdsAdapter_iAds() : base()
	{
	}
}
