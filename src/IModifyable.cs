/*
 * Contract for objects that hold modifiers: register one, clear all, and drive their updates.
 */
using System;

[CLSCompliant(false)]
public interface IModifyable
{
	void RegisterModifier(IModifier modifier);

	void ClearModifiers();

	void OnUpdateModifier();
}
