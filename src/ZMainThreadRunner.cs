/*
 * Runs callbacks on Unity's main thread. CallInMainThread runs an action at once when it is called
 * on the thread that Init recorded; otherwise it queues the action under a lock. Update then
 * drains that queue once per frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;


public class ZMainThreadRunner : Singleton<ZMainThreadRunner>
{
	private static List<Action> _pendingActionList = new List<Action>();
	private static List<Action> _copyActionList = new List<Action>();
	private static Thread _mainThread;
	private volatile bool _isNoActionsPending = true;


	public void Init()
	{
		_mainThread = Thread.CurrentThread;
	}


	public void Awake()
	{
		Object.DontDestroyOnLoad(gameObject);
	}


	public void CallInMainThread(Action action)
	{
		if(action == null)
		{
			return;
		}

		// Init must run on the main thread first. Until it does, _mainThread is null and every
		// action is queued.
		if(Thread.CurrentThread.Equals(_mainThread))
		{
			action();
		}
		else
		{
			lock(_pendingActionList)
			{
				_pendingActionList.Add(action);
				_isNoActionsPending = false;
			}
		}
	}


	private void Update()
	{
		if(_isNoActionsPending)
		{
			return;
		}

		_copyActionList.Clear();

		lock(_pendingActionList)
		{
			_copyActionList.AddRange(_pendingActionList);
			_pendingActionList.Clear();
			_isNoActionsPending = true;
		}

		// The actions run from the copy outside the lock, so other threads can keep queuing while
		// they run.
		for(int i = 0; i < _copyActionList.Count; i++)
		{
			_copyActionList[i]();
		}

		_copyActionList.Clear();
	}
}
