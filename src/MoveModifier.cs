/*
 * Moves a RectTransform's anchored position, with value A as x and value B as y.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class MoveModifier : BaseDoubleValueSpanModifier
{
	private RectTransform rectTransform;

	public MoveModifier (Vector2 from, Vector2 to, float duration)
		: base(from.x, to.x, from.y, to.y, duration)
	{
	}

	protected override void OnSetInitialValues (float valueA, float valueB)
	{
		// Cached here, so OnSetValues depends on the initial values being set first.
		rectTransform = gameObject.GetComponent<RectTransform> ();
		rectTransform.anchoredPosition = new Vector2 (valueA, valueB);
	}

	protected override void OnSetValues (float percentageDone, float valueA, float valueB)
	{
		rectTransform.anchoredPosition = new Vector2 (valueA, valueB);
	}
}
