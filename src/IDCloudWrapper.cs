/*
 * Stores and reads game settings by key through Unity PlayerPrefs. Each getter, setter, key check
 * and delete calls the same PlayerPrefs method whether or not both cloud flags are set.
 * CloudEnabled is loaded once from the "iCloudEnabled" preference and is written back on every
 * assignment. CloudAvailable lives only in memory and starts false on each run. synchronize
 * returns true in every case.
 */
using UnityEngine;

public class IDCloudWrapper
	{
	private static bool m_bCloudEnabled = false;
    private static bool m_bCloudAvailable = false;	// App/Player has iCloud enabled

    /// <summary>
    /// Runs once before the class is first used; a missing key or any stored value other than 1
    /// leaves the flag false.
    /// </summary>
    static IDCloudWrapper() {
		m_bCloudEnabled = PlayerPrefs.GetInt( "iCloudEnabled", 0 ) == 1;
        }
	
	
    public static bool CloudEnabled {
		get { return m_bCloudEnabled; }
		// Writes 1 or 0 to the preference at once, so the static constructor reads the choice back
		// on the next launch.
		set	{
			m_bCloudEnabled = value;
			
			if(value)
				PlayerPrefs.SetInt( "iCloudEnabled", 1 );
			else
				PlayerPrefs.SetInt( "iCloudEnabled", 0 );			
			}
		}

    /// <summary>
    /// This flag is not persisted, so it must be set again after each launch.
    /// </summary>
    public static bool CloudAvailable {
		get { return m_bCloudAvailable; }
		set	{ m_bCloudAvailable = value;}
        }
    
    public static void Init() { }

    public static bool synchronize() {
        if( CloudEnabled && CloudAvailable ) {
			return true;            
            }
		
		return true;
        }


    public static bool hasKey( string strKey ) {
        if( CloudEnabled && CloudAvailable ) {
			return PlayerPrefs.HasKey( strKey );            
            }
		
		return PlayerPrefs.HasKey( strKey );
        }
    
    
    public static void SetInt( string strKey, int nVal ) {
        if( CloudEnabled && CloudAvailable ) {
			PlayerPrefs.SetInt( strKey, nVal );            
            }
		else {
			PlayerPrefs.SetInt( strKey, nVal );
			}
        }

    public static int GetInt( string strKey, int nDefaultVal  =0 ) {
        if( CloudEnabled && CloudAvailable ) {
			return PlayerPrefs.GetInt( strKey, nDefaultVal );
            }
		
		return PlayerPrefs.GetInt( strKey, nDefaultVal );
        }
    

    public static void SetFloat( string strKey, float fVal ) {
        if( CloudEnabled && CloudAvailable ) {
			PlayerPrefs.SetFloat( strKey, fVal );
            }
		else {
			PlayerPrefs.SetFloat( strKey, fVal );
			}
        }
    

    public static float GetFloat( string strKey, float fDefaultVal  =0.0f ) {
        if( CloudEnabled && CloudAvailable ) {
			return PlayerPrefs.GetFloat( strKey, fDefaultVal );
            }
		
		return PlayerPrefs.GetFloat( strKey, fDefaultVal );
        }
    
    
    public static void SetString( string strKey, string strVal ) {
        if( CloudEnabled && CloudAvailable ) {
			PlayerPrefs.SetString( strKey, strVal );
            }
		else {
			PlayerPrefs.SetString( strKey, strVal );
			}
        }
    

    /// <summary>
    /// Unlike GetInt and GetFloat, this getter has no default for its fallback, so the caller must
    /// always pass one.
    /// </summary>
    public static string GetString( string strKey, string strDefaultVal ) {
        if( CloudEnabled && CloudAvailable ) {
            return PlayerPrefs.GetString( strKey, strDefaultVal );
            }
        
		return PlayerPrefs.GetString( strKey, strDefaultVal );        
        }   
	

	public static void removeObjectForKey( string strKey ) {
        if( CloudEnabled && CloudAvailable ) {
			PlayerPrefs.DeleteKey( strKey );
            }
		else {
			PlayerPrefs.DeleteKey( strKey );
			}
        } 
    }

public class IDCloudWrapperiOS {}
