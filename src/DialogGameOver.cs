/*
 * Shows this dialog when DialogGamePanel's Next button fires. Once it has finished showing, it
 * either raises EventEndShowing and hides itself and the game panel, or loads the MainMenu scene,
 * depending on whether the intro has been played.
 */
using UnityEngine;
using System;

public class DialogGameOver : TDialog
{
	public static event Action EventEndShowing;
	
	public GameObject _FadeOutBgr;
	private bool m_bIsIntroPlayed = true;
	
	#region Monobehaviour
	public override void Awake()
	{
		base.Awake();
		
		// Read once here, so a later change to SaveGame.IsIntroPlayed does not affect
		// EvEndShowing.
		m_bIsIntroPlayed = SaveGame.IsIntroPlayed;
		
		DialogGamePanel.EventBtnNextPressed += EvBtnNextPressed;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		DialogGamePanel.EventBtnNextPressed -= EvBtnNextPressed;
	}
	#endregion
	
	
	#region Properties
	#endregion
	
	
	#region Event Handler
	void EvGameOver()
	{
		_FadeOutBgr.SetActive(true);
		
		TSingleton<DialogManager>.singleton.ShowDialog(name);
	}
	
	void EvGameWon()
	{
		_FadeOutBgr.SetActive(true);

		TSingleton<DialogManager>.singleton.ShowDialog(name);
	}
	
	void EvBtnNextPressed()
	{
		_FadeOutBgr.SetActive(true);
		
		TSingleton<DialogManager>.singleton.ShowDialog(name);
	}
	
	public override void EvEndShowing()
	{
		base.EvEndShowing();
		
		if(m_bIsIntroPlayed == true)
		{
			if(EventEndShowing != null)
				EventEndShowing();
			
			_DialogInOut.SetVisible(false);
			TSingleton<DialogManager>.singleton.HideDialog("DialogGamePanel");
		}
		else
		{
			System.GC.Collect();
			Application.LoadLevel("MainMenu");
		}
	}
	
	public override void EvEndHiding()
	{
		base.EvEndHiding();
	}
	#endregion
}
