using System;
using UnityEngine;

/// <summary>
/// A modifier that runs for a fixed number of seconds. Each tick adds Time.deltaTime, clamped so
/// that secondsElapsed ends exactly at duration, and hands the used seconds to OnManagedUpdate.
/// The first tick initializes and reports the start; the tick that reaches duration reports the
/// finish.
/// </summary>
[CLSCompliant(false)]
public abstract class BaseDurationModifier : BaseModifier
{
    protected float duration;
    protected float secondsElapsed;
    private bool started = false;

    public BaseDurationModifier(float duration)
    {
        this.duration = duration;
    }

    public override void OnUpdate()
    {
        if (IsFinished() || !IsRegistered())
        {
            return;
        }

        if (!started)
        {
            started = true;
            OnManagedInitialize();
            OnModifierStarted();
        }

        float secondsElapsedUsed = Math.Min(Time.deltaTime, duration - secondsElapsed);
        secondsElapsed += secondsElapsedUsed;
        OnManagedUpdate(secondsElapsedUsed);

        if (secondsElapsed >= duration)
        {
            finished = true;
            OnModifierFinished();
        }
    }

    /// <summary>
    /// Rewinds to the start, so the next tick initializes again (LoopModifier, SequenceModifier).
    /// </summary>
    public override void Reset()
    {
        secondsElapsed = 0;
        started = false;
        finished = false;
    }

    protected abstract void OnManagedUpdate(float secondsElapsed);

    protected abstract void OnManagedInitialize();
}
