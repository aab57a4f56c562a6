/// <summary>
/// Moves one float linearly from a start value to an end value over the duration, sending the start
/// value on initialization and the interpolated value on each update.
/// </summary>
[System.CLSCompliant(false)]
public abstract class BaseSingleValueSpanModifier : BaseDurationModifier
{
    private float fromValue;
    private float valueSpan;

    public BaseSingleValueSpanModifier(float fromValue, float toValue, float duration) : base(duration)
    {
        this.fromValue = fromValue;
        valueSpan = toValue - fromValue;
    }

    protected override void OnManagedUpdate(float secondsElapsed)
    {
        // Example: from 1 to 0 over 2 seconds, 0.5 seconds in gives 0.25 done and a value of 0.75.
        float percentageDone = this.secondsElapsed / duration;
        OnSetValue(percentageDone, fromValue + percentageDone * valueSpan);
    }

    protected override void OnManagedInitialize()
    {
        OnSetInitialValue(fromValue);
    }

    protected abstract void OnSetInitialValue(float value);

    protected abstract void OnSetValue(float percentageDone, float value);
}
