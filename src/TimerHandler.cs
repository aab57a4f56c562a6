using System;
using UnityEngine;

public class TimerHandler
{
	public bool timerCallbackTriggered;

	private Action<TimerHandler, int> callball;
	private int time;
	private int remainTime;

	public TimerHandler (int time, Action<TimerHandler, int> callball)
	{
		this.callball = callball;
		this.time = time;
		this.remainTime = time;
	}

	public TimerHandler (Action<TimerHandler, int> callball)
		: this(1,callball)
	{
	
	}

	public void OnUpdate (int secondPassed)
	{
		if (!timerCallbackTriggered) {
			remainTime = remainTime - secondPassed;
			
			if (remainTime <= 0) {
				timerCallbackTriggered = true;
			
				callball.Invoke (this, secondPassed);
			
			}
		}
	}

	public void Reset ()
	{
		timerCallbackTriggered = false;
		remainTime = time;
	}


}
