/*
 * Unity component that runs registered modifiers from Update unless paused. Additions and clears
 * are only flagged when requested and applied at the start of the next pass, so the list is not
 * changed while it is being iterated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CLSCompliant (false)]
public class ModifyableBehaviou : MonoBehaviour {

    private List<IModifier> modifiers = new List<IModifier>();
    private List<IModifier> tobeAddedModifiers = new List<IModifier>();

    private bool isPaused = false;
    public bool IsPaused
    {
        get { return this.isPaused; }
        set { this.isPaused = value; }
    }

    private bool clearModifiersRequested = false;
    private bool addModifiersRequested = false;

    public virtual void Update()
    {
        if (!isPaused)
        {
            OnUpdateModifier();
        }
    }

    public void RegisterModifier(IModifier modifier)
    {
        // OnRegister runs now, but the modifier gets its first OnUpdate only on the next unpaused
        // pass.
        this.tobeAddedModifiers.Add(modifier);
        modifier.OnRegister(gameObject);

        this.addModifiersRequested = true;
    }

    public void ClearModifiers()
    {
        this.clearModifiersRequested = true;
    }

    public void OnUpdateModifier()
    {
        // The clear runs before pending additions, so a modifier registered after ClearModifiers
        // in the same frame survives.
        if (this.clearModifiersRequested)
        {
            this.modifiers.Clear();
            this.clearModifiersRequested = false;
        }

        if (this.addModifiersRequested)
        {
            this.modifiers.AddRange(this.tobeAddedModifiers);
            this.tobeAddedModifiers.Clear();
            this.addModifiersRequested = false;
        }


        foreach (IModifier modifier in this.modifiers)
        {
            // Finished modifiers stay in the list and are skipped, not removed.
            if (modifier.IsFinished() || !modifier.IsRegistered())
            {
                continue;
            }

            modifier.OnUpdate();
        }
    }
}
