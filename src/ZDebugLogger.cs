/*
 * Singleton holding an open flag; Switch ignores its Text argument and returns that flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZDebugLogger : Singleton<ZDebugLogger>
{
    public bool open;

    void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}

    public bool Switch(Text o)
    {
		return open;
    }
	
	void HandleLog(string logString, string stackTrace, LogType type)
	{
	}

}
