using UnityEngine;

using System;
using System.Diagnostics;

/// <summary>
/// Базовый класс всех адаптеров. Описывает все необходимые функции для работы с интерстишиалом и баннером
/// </summary>
public class IDAdsAdapter : MonoBehaviour
{	
	public string _AdapterName;
	
	/// <summary>
	/// Subclasses set these in Awake to declare which ad kinds they handle. This class never reads
	/// them.
	/// </summary>
	protected bool m_bBannersSupported;
	protected bool m_bInterstitialsSupported;
	protected bool m_bInterstitialVisible;

	/// <summary>
	/// This tracks only ShowBanner and HideBanner calls, not whether a banner has actually loaded.
	/// </summary>
	private	bool	m_bIsVisible	= false;

	// Events
	public static event Action<IDAdsAdapter> EventInterstitialDidFinish;
	/// <summary>
	/// Both events are static and shared by all adapters. The raising adapter is passed as the
	/// argument.
	/// </summary>
	public static event Action<IDAdsAdapter> EventInterstitialDidInit;

	// Properties
	public bool IsVisible {
		get { return m_bIsVisible; }
	}
	
	#region Unity
	protected virtual void Awake() {}
	protected virtual void	Start() {}
	#endregion // Unity
	
	public virtual void	Init(string location, bool bBanner) {}
	
	protected virtual void	OnDestroy() {}
	
	/// <summary>
	/// The base adapter has no ads: it is never ready, and ShowInterstitial always returns false.
	/// </summary>
	public virtual bool IsInterstitialReady(string location = "") { 
		return false;
	}
	
	public virtual void RequestInterstitial(string location = "") {}

	public virtual bool ShowInterstitial(string location = "") {
		return false;
	}
	
	public virtual void RequestBanner(string location = "") {}
	public virtual void RefreshBanner(string location = "") {}
	
	/// <summary>
	/// Показ баннера и обновление состояния
	/// </summary>
	public virtual void ShowBanner(string location = "") {
		m_bIsVisible = true;
	}

	/// <summary>
	/// Скрытие баннера и обновление состояния
	/// </summary>
	public virtual void HideBanner(string location = "") {
		m_bIsVisible = false;
	}

	public virtual void DestroyBanner() {
		// DestroyBanner is not guaranteed to set IsVisible to false
	}
	
	protected void LaunchEventInterstitialDidFinish() {
		if (EventInterstitialDidFinish != null)
			EventInterstitialDidFinish(this);
	}
	
	protected void LaunchEventInterstitialDidInit() {
		if (EventInterstitialDidInit != null)
			EventInterstitialDidInit(this);
	}
	
	#region Logging
	/// <summary>
	/// Calls, including building their message argument, are removed entirely unless ENABLE_LOGS is
	/// defined.
	/// </summary>
	[Conditional("ENABLE_LOGS")]
	protected void Log( string msg ) {
		UnityEngine.Debug.Log( "ID ADS<" + GetType() + ">: " + msg );
	}
	#endregion Logging
}
