/*
 * Holds parameterless callbacks in the order they are added and invokes one by zero-based index,
 * ignoring indexes past the end and null entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZAnimationEvent : ZComponentBase{
	public List<System.Action> callbackList = new List<System.Action>();
	
	public void LinkEvent(int index)
	{
		if (callbackList.Count >= index + 1)
		{
			if(callbackList[index] != null)callbackList[index]();
		}
	}
	
	public void ClearEvent()
	{
		callbackList.Clear();
	}
	
	public void AddEvent(System.Action callback)
	{
		callbackList.Add(callback);
	}
}
