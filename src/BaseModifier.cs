/*
 * Base for modifiers attached to a GameObject: it keeps the target passed to OnRegister, a
 * finished flag that subclasses set, and a list of listeners told when the modifier starts and
 * finishes. Subclasses supply OnUpdate and Reset and can call the protected OnModifierStarted.
 */
using UnityEngine;
using System.Collections.Generic;

[System.CLSCompliant(false)]
public abstract class BaseModifier : IModifier
{
    protected bool finished = false;
    private bool registered = false;
    protected GameObject gameObject;

    public BaseModifier() : this(null) { }
    /// <summary>
    /// The field initializer runs before either constructor body, so the list already exists when
    /// the constructor adds to it.
    /// </summary>
    protected List<ModifierListener> modifierListeners = new List<ModifierListener>();
    public BaseModifier(ModifierListener modifierListener)
    {
        AddModifierListener(modifierListener);
    }

    public abstract void OnUpdate();
    public abstract void Reset();

    protected void OnModifierStarted()
    {
        foreach (ModifierListener modifierListener in modifierListeners)
        {
            modifierListener.OnModifierStarted(this);
        }
    }

    public void OnModifierFinished()
    {
        foreach (ModifierListener modifierListener in modifierListeners)
        {
            modifierListener.OnModifierFinished(this);
        }
    }

    public virtual void OnRegister(GameObject gameObject)
    {
        this.gameObject = gameObject;
        registered = true;
    }

    public bool IsRegistered()
    {
        return registered;
    }

    public bool IsFinished()
    {
        return finished;
    }

    public void AddModifierListener(ModifierListener modifierListener)
    {
        // A null listener, as passed by the parameterless constructor, is skipped instead of being
        // stored.
        if (modifierListener != null)
        {
            modifierListeners.Add(modifierListener);
        }
    }

    public void RemoveModifierListener(ModifierListener modifierListener)
    {
        if (modifierListener != null)
        {
            modifierListeners.Remove(modifierListener);
        }
    }
}
