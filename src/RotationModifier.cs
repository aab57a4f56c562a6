/*
 * Sets the object's rotation through UiUtils.SetRotation for the initial value and each update; it
 * caches no component.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class RotationModifier : BaseSingleValueSpanModifier
{

	public RotationModifier (float from, float to, float duration)
		: base(from, to, duration)
	{
	}

	protected override void OnSetInitialValue (float value)
	{
		UiUtils.SetRotation(gameObject, value);
	}

	protected override void OnSetValue (float percentageDone, float value)
	{
		UiUtils.SetRotation(gameObject, value);
	}
}
