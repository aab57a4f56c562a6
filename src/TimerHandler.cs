/*
 * Countdown that runs its callback once when the remaining time reaches 0 or less; Reset rearms
 * it.
 */
using System;
using UnityEngine;

public class TimerHandler
{
	public bool timerCallbackTriggered;

	private Action<TimerHandler, int> callback;
	private int time;
	private int remainTime;

	public TimerHandler (int time, Action<TimerHandler, int> callback)
	{
		this.callback = callback;
		this.time = time;
		this.remainTime = time;
	}

	public TimerHandler (Action<TimerHandler, int> callback)
		: this(1,callback)
	{
	
	}

	public void OnUpdate (int secondPassed)
	{
		if (!timerCallbackTriggered) {
			// E.g. time 90 with steps of 30 fires on the third call; later calls do nothing until
			// Reset.
			remainTime = remainTime - secondPassed;
			
			if (remainTime <= 0) {
				timerCallbackTriggered = true;
			
				callback.Invoke (this, secondPassed);
			
			}
		}
	}

	public void Reset ()
	{
		timerCallbackTriggered = false;
		remainTime = time;
	}


}
