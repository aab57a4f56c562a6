/*
 * Runs several modifiers at once on the same object and finishes when all have finished.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class ParallelModifier : BaseModifier
{
	private IModifier[] modifiers;
	
	public ParallelModifier (ModifierListener modifierListener, params IModifier[] modifiers)
		: base(modifierListener)
	{
		this.modifiers = modifiers;
	}
	
	public override void OnRegister (GameObject gameObject)
	{
		base.OnRegister (gameObject);
		
		foreach (IModifier modifier in modifiers) {
			modifier.OnRegister (gameObject);
		}
	}
	
	public override void OnUpdate ()
	{
		if (IsFinished () || !IsRegistered ()) {
			return;
		}
		
		
		// A child counts as unfinished if it was unfinished before this update, so completion is
		// seen one update after the last child ends; with no children it finishes on the first
		// update.
		bool finished = true;
		foreach (IModifier modifier in modifiers) {
			if (!modifier.IsFinished ()) {
				finished = false;
				modifier.OnUpdate ();
			}
		}
		
		this.finished = finished;
		if (finished) {
			OnModifierFinished ();
		}
	}
	
	public override void Reset ()
	{
		foreach (IModifier modifier in modifiers) {
			modifier.Reset ();
		}
		
		finished = false;
	}
}
