/*
 * Singleton base that runs each HTTP request as a coroutine and reports a flag and a string
 * through the callback.
 */
using UnityEngine;
using System;

public class ZHttpManagerBase<C> : Singleton<C> where C : ZHttpManagerBase<C>
{
	public ZHttpManagerBase()
	{
	}

	public void MakeHTTPRequest(string url, string param,
	                            System.Action<bool,string> onRequestResult)
	{
		StartCoroutine(new ZNetworkHttpRequest(url, param, onRequestResult).DoRequest());
	}
}
