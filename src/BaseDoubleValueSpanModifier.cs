/// <summary>
/// BaseSingleValueSpanModifier for two values moved together (x and y of a position or a scale).
/// </summary>
[System.CLSCompliant(false)]
public abstract class BaseDoubleValueSpanModifier : BaseDurationModifier
{
    /// <summary>
    /// Only the start values and spans are kept, so each tick computes from + fraction × span; e.g.
    /// 10 to 30 keeps span 20, and halfway through the duration A is 20.
    /// </summary>
    private float fromValueA;
    private float valueSpanA;
    private float fromValueB;
    private float valueSpanB;

    public BaseDoubleValueSpanModifier(float fromValueA, float toValueA, float fromValueB, float toValueB, float duration) : base(duration)
    {
        this.fromValueA = fromValueA;
        valueSpanA = toValueA - fromValueA;
        this.fromValueB = fromValueB;
        valueSpanB = toValueB - fromValueB;
    }

    protected override void OnManagedUpdate(float secondsElapsed)
    {
        // Reads the accumulated field, not the parameter, which is only this tick's seconds; the
        // base class clamps the total, so the last tick gives exactly 1.
        float percentageDone = this.secondsElapsed / duration;
        OnSetValues(percentageDone, fromValueA + percentageDone * valueSpanA, fromValueB + percentageDone * valueSpanB);
    }

    protected override void OnManagedInitialize()
    {
        // The base class runs this on the first tick, just before that tick's first
        // OnManagedUpdate.
        OnSetInitialValues(fromValueA, fromValueB);
    }

    protected abstract void OnSetInitialValues(float valueA, float valueB);

    protected abstract void OnSetValues(float percentageDone, float valueA, float valueB);
}
