/*
 * Sets a RectTransform's local scale from two span values, A for x and B for y.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class ScaleModifier : BaseDoubleValueSpanModifier
{
	private RectTransform rectTransform;
	
	public ScaleModifier (Vector2 from, Vector2 to, float duration)
		: base(from.x, to.x, from.y, to.y, duration)
	{
	}
	
	/// <summary>
	/// Uniform scale: both values run from the same start to the same end.
	/// </summary>
	public ScaleModifier (float from, float to, float duration)
		: base(from, to, from, to, duration)
	{
	}
	
	protected override void OnSetInitialValues (float valueA, float valueB)
	{
		rectTransform = gameObject.GetComponent<RectTransform> ();
		// Assigning a Vector2 sets the z scale to 0.
		rectTransform.localScale = new Vector2 (valueA, valueB);
	}
	
	protected override void OnSetValues (float percentageDone, float valueA, float valueB)
	{
		rectTransform.localScale = new Vector2 (valueA, valueB);
	}
}
