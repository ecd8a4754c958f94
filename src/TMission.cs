/*
 * Base class for missions. StartMission loads completion from the saved key; subclasses set
 * m_bCompleted and call EndMission, which saves the value 2 and raises EventMissionCompleted. Any
 * stored value above 0 counts as completed, and 2 marks a just-earned result.
 */
using UnityEngine;

public class TMission : MonoBehaviour {
	
	public string _TextDescriptionID;
	
	public Material _MaterialIconMissionCompleted;
	
	string m_strMissionID;
	
	protected bool m_bCompleted;
	public bool Completed
	{
		get { return m_bCompleted; }
	}
	
	protected bool m_bJustCompleted;
	public bool JustCompleted
	{
		get { return m_bJustCompleted; }
		set { m_bJustCompleted = value; }
	}
	
	public static event System.Action<TMission> EventMissionCompleted;
	
	public virtual string Description
	{
		get
		{
			return TSingleton<LocalizationManager>.singleton.GetText( _TextDescriptionID );
		}
	}
	
	public virtual void StartMission( string strMissionID )   
	{
		m_strMissionID = strMissionID;
		// Any positive value counts, so an already earned mission starts completed and the
		// subclasses skip subscribing to events.
		m_bCompleted = PlayerPrefsWrapper.GetIntCloud( m_strMissionID, 0 ) > 0;
		m_bJustCompleted = false;
	} // End Start()
	
	public virtual void EndMission()
	{
		if( m_bCompleted )
		{
			PlayerPrefsWrapper.SetIntCloud( m_strMissionID, 2 );
			m_bJustCompleted = true;
			
			if( EventMissionCompleted != null )
				EventMissionCompleted( this );
		}
	}// End of EndMission()
	
	
	public virtual void ForceCompleted()
	{
		PlayerPrefsWrapper.SetIntCloud( m_strMissionID, 2 );
		m_bJustCompleted = true;
		
		if( EventMissionCompleted != null )
			EventMissionCompleted( this );
		
	} // End of ForceCompleted()
} // End of class TMission
