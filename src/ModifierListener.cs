/*
 * Start and finish callbacks that SequenceModifier and PathModifier build and attach to modifiers.
 */
using System;

[CLSCompliant (false)]
public class ModifierListener
{
	public Action<IModifier> OnModifierStarted;
	public Action<IModifier> OnModifierFinished;
}
