/*
 * Animates UI transparency from one alpha value to another over a duration, either on the object's
 * single Image or, when handleChildren is set, through the GameObject overload of
 * UiUtils.SetAlpha.
 */
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class AlphaModifier : BaseSingleValueSpanModifier
{
    private Image image;
    private bool handleChildren = false;

    public AlphaModifier(float from, float to, float duration) : this(from, to, duration, false) { }

    public AlphaModifier(float from, float to, float duration, bool handleChildren) : base(from, to, duration)
    {
        this.handleChildren = handleChildren;
    }

    protected override void OnSetInitialValue(float value)
    {
        if (handleChildren)
        {
            UiUtils.SetAlpha(gameObject, value);
        }
        else
        {
            // The Image is looked up and cached only here, so this initial call must come before
            // OnSetValue when handleChildren is false.
            image = gameObject.GetComponent<Image>();
            UiUtils.SetAlpha(image, value);
        }
    }

    protected override void OnSetValue(float percentageDone, float value)
    {
        if (handleChildren)
        {
            UiUtils.SetAlpha(gameObject, value);
        }
        else
        {
            UiUtils.SetAlpha(image, value);
        }
    }
}
