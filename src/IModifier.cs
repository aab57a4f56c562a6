/*
 * Updatable modifier contract: it attaches through OnRegister with a GameObject, advances on
 * OnUpdate, reports registration and completion, resets, and keeps a set of ModifierListener
 * objects.
 */
using System;
using UnityEngine;

[CLSCompliant(false)]
public interface IModifier
{
	void OnUpdate();

	bool IsRegistered();

	bool IsFinished();

	void Reset();

	void AddModifierListener(ModifierListener modifierListener);

	void RemoveModifierListener(ModifierListener modifierListener);

	void OnRegister(GameObject gameObject);
}
