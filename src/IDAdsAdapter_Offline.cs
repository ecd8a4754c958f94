/*
 * Keeps every base default, so interstitials never report ready.
 */
using UnityEngine;

public class IDAdsAdapter_Offline : IDAdsAdapter
{
	#region Unity
	protected override void	Start() {
		base.Start();
	}
	#endregion Unity
}
