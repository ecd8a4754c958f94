/*
 * Provides logging and assert helpers marked Conditional, so each call, including its argument
 * evaluation, is removed from builds unless ENABLE_LOGS is defined, or for the asserts
 * UNITY_EDITOR or ENABLE_LOGS.
 */
using UnityEngine;
using System.Diagnostics;

public class IDebug
{
	[Conditional("ENABLE_LOGS")]
	public static void log(string strText)
	{
		UnityEngine.Debug.Log(strText);
	}

	[Conditional("ENABLE_LOGS")]
	public static void log(string strFormat, params object[] paramList)
	{
		UnityEngine.Debug.Log(string.Format(strFormat, paramList));
	}

	[Conditional("ENABLE_LOGS")]	
	public static void warn(string strFormat, params object[] paramList)
	{
		UnityEngine.Debug.LogWarning(string.Format(strFormat, paramList));
	}

	[Conditional("ENABLE_LOGS")]	
	public static void error(string strFormat, params object[] paramList)
	{
		UnityEngine.Debug.LogError(string.Format(strFormat, paramList));
	}
	
	[Conditional("UNITY_EDITOR")]
	[Conditional("ENABLE_LOGS")]	
	public static void assert(bool bCondition)
	{
	}
	
	[Conditional("UNITY_EDITOR")]
	[Conditional("ENABLE_LOGS")]
	public static void assert(bool bCondition, string strAssetString)
	{
	}
	
	/// <summary>
	/// On a false condition, logs an error prefixed with "assert failed!" and, if bPauseOnFail is
	/// set, pauses the editor with Debug.Break.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	[Conditional("ENABLE_LOGS")]
	public static void assert(bool bCondition, string strAssetString, bool bPauseOnFail)
	{
		if (!bCondition)
		{
			UnityEngine.Debug.LogError("assert failed! " + strAssetString);
			if (bPauseOnFail)
			{
				UnityEngine.Debug.Break();
			}
		}
	}
}
