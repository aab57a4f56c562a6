/*
 * Both hooks are empty, so it only lets its duration pass, e.g. as a pause in a sequence.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class DelayModifier : BaseDurationModifier
{
	public DelayModifier (float duration)
		: base(duration)
	{
	}

	protected override void OnManagedUpdate (float secondsElapsed)
	{
	}
	
	protected override void OnManagedInitialize ()
	{

	}
}
