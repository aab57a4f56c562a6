using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// text.SetAlpha(a) on any text or image (CardFrame, CommonStick), and the UiUtils members that
/// controllers call as this.UiUtils.X(...): an instance call skips the static members and lands
/// here, which hands on to the same static member.
/// </summary>
[System.CLSCompliant(false)]
public static class UiUtilsExtensions
{
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        UiUtils.SetAlpha(graphic, alpha);
    }

    public static Text createNormalText(this UiUtils uiUtils, GameObject container, float x, float y, string content)
    {
        return UiUtils.createNormalText(container, x, y, content);
    }

    public static Button createButton(this UiUtils uiUtils, GameObject container, float x, float y, string label)
    {
        return UiUtils.createButton(container, x, y, label);
    }

    public static Color ColorFromHex(this UiUtils uiUtils, uint argb)
    {
        return UiUtils.ColorFromHex(argb);
    }

    public static void SetScale(this UiUtils uiUtils, GameObject gameObject, float scale)
    {
        UiUtils.SetScale(gameObject, scale);
    }

    public static void SetAlpha(this UiUtils uiUtils, GameObject gameObject, float alpha)
    {
        UiUtils.SetAlpha(gameObject, alpha);
    }
}
