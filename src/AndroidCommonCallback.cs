/*
 * When Java calls invoke on this proxy of its callback interface, the string is passed to the
 * stored delegate.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class AndroidCommonCallback : AndroidJavaProxy
{
	private System.Action<string> callback;
	
	public AndroidCommonCallback (System.Action<string> callback)
		: base("com.velrivio.sdk.CommonCallback")
	{
		this.callback = callback;
	}
	
	public void invoke (string data)
	{
		callback.Invoke (data);
	}
}
