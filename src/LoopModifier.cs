/*
 * Repeats one modifier: it registers the inner modifier on its own object and forwards updates,
 * and once the inner one reports finished it resets it on that update instead of advancing it.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class LoopModifier : BaseModifier
{
	private IModifier modifier;

	public LoopModifier (IModifier modifier)
		: base(null)
	{
		this.modifier = modifier;
	}
	
	public override void OnRegister (GameObject gameObject)
	{
		base.OnRegister (gameObject);
		
		modifier.OnRegister (gameObject);
	}
	
	public override void OnUpdate ()
	{
		if (!IsRegistered ()) {
			return;
		}
		
		if (modifier.IsFinished ()) {
			Reset ();
		} else {
			modifier.OnUpdate ();
		}
	}
	
	public override void Reset ()
	{
		modifier.Reset ();
	}
}
