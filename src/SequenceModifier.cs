/*
 * Runs modifiers one after another on the same object. A single switch listener is attached only
 * to the current child; when that child finishes, the listener advances the index, attaches itself
 * to the next child and registers it, so later children are registered only when their turn comes.
 * The sequence's own start fires with the first child's start, and its finish after the last
 * child.
 */
using System;
using UnityEngine;

[CLSCompliant (false)]
public class SequenceModifier : BaseModifier
{
	private ModifierListener sequenceSubModifierSwitchListener;
	private SequenceSubModifierListener sequenceSubModifierListener;
	private IModifier[] modifiers;
	private int currentIndex;
	
	public SequenceModifier (SequenceSubModifierListener sequenceSubModifierListener
		, ModifierListener modifierListener
		, params IModifier[] modifiers)
		: base(modifierListener)
	{
		this.sequenceSubModifierSwitchListener = CreateSequenceSubModifierSwitchListener ();
		this.sequenceSubModifierListener = sequenceSubModifierListener;
		this.modifiers = modifiers;
		
		// The array must not be empty; at first only the first child is listened to.
		this.modifiers [0].AddModifierListener (this.sequenceSubModifierSwitchListener);
	}
	
	public override void OnRegister (GameObject gameObject)
	{
		base.OnRegister (gameObject);
		
		modifiers [0].OnRegister (gameObject);
	}

	public ModifierListener CreateSequenceSubModifierSwitchListener ()
	{
		ModifierListener listener = new ModifierListener ();
		listener.OnModifierStarted = delegate(IModifier modifier) {
			if (currentIndex == 0) {
				OnModifierStarted ();
			}
			
			if (sequenceSubModifierListener != null) {
				sequenceSubModifierListener.OnStarted (currentIndex);
			}
		};
		
		listener.OnModifierFinished = delegate(IModifier modifier) {
			if (sequenceSubModifierListener != null) {
				sequenceSubModifierListener.OnFinished (currentIndex);
			}
			
			// E.g. with three children, finishing index 2 makes currentIndex 3 and ends the
			// sequence.
			currentIndex++;
			
			if (currentIndex < modifiers.Length) {
				IModifier nextModifier = modifiers [currentIndex];
				nextModifier.AddModifierListener (sequenceSubModifierSwitchListener);
				nextModifier.OnRegister (gameObject);
			} else {
				finished = true;
				OnModifierFinished ();
			}
		};
		
		return listener;
	}
	
	public override void OnUpdate ()
	{
		if (IsFinished () || !IsRegistered ()) {
			return;
		}
		
		modifiers [currentIndex].OnUpdate ();
	}
	
	public override void Reset ()
	{
		currentIndex = 0;
		foreach (IModifier modifier in modifiers) {
			// Detaches the switch listener from every child before reattaching it to the first, so
			// only child 0 reports to it.
			modifier.RemoveModifierListener (sequenceSubModifierSwitchListener);
			modifier.Reset ();
		}
		
		modifiers [0].AddModifierListener (sequenceSubModifierSwitchListener);
		finished = false;
	}
}

public class SequenceSubModifierListener {
	public Action<int> OnStarted;
	public Action<int> OnFinished;
}
