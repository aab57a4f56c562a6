/*
 * Shows a counting number in a Text component; the int range is passed to the base as floats.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant (false)]
public class NumberTextModifier : BaseSingleValueSpanModifier
{
	private Text text;

	public NumberTextModifier (int from, int to, float duration)
		: base(from, to, duration)
	{
	}

	protected override void OnSetInitialValue (float value)
	{	
		text = gameObject.GetComponent<Text> ();

		// The cast truncates, so 4.7 shows as 4.
		int iValue = (int)value;
		text.text = iValue.ToString ();
	}

	protected override void OnSetValue (float percentageDone, float value)
	{
		int iValue = (int)value;
		text.text = iValue.ToString ();
	}
}
