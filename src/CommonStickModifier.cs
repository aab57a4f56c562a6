/*
 * Drives a CommonStick's value from the span's current value.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class CommonStickModifier : BaseSingleValueSpanModifier
{
	private CommonStick commonStick;
	
	public CommonStickModifier (float from, float to, float duration)
		: base(from, to, duration)
	{
	}

	protected override void OnSetInitialValue (float value)
	{
		// Looked up and cached here, so OnSetValue relies on this running first; the cast
		// truncates, e.g. 2.9 becomes 2.
		commonStick = gameObject.GetComponent<CommonStick> ();
		commonStick.changeValue ((int)value);
	}

	protected override void OnSetValue (float percentageDone, float value)
	{
		commonStick.changeValue ((int)value);
	}
}
