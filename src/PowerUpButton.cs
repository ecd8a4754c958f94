/*
 * Reports active from the GameObject's own flag, ignoring parent activation.
 */
using UnityEngine;

public class PowerUpButton : TButton {
	#region Properties
	public override bool IsActive{
		get {
			return gameObject.activeSelf;
		}
	}
	#endregion
}
