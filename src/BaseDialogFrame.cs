using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog background: a frame of width x height centred on (x, y) in the container, with a
/// close button in its top-right corner unless hasCloseButton is false (the user-guide dialogs).
/// Callers put their content in it from its bottom-left corner and wire closeButton themselves.
/// </summary>
[CLSCompliant(false)]
public class BaseDialogFrame : MonoBehaviour
{
    public Button closeButton;

    public static BaseDialogFrame Create(GameObject container, float x, float y, float width, float height)
    {
        return Create(container, x, y, width, height, true);
    }

    public static BaseDialogFrame Create(GameObject container, float x, float y, float width, float height, bool hasCloseButton)
    {
        GameObject frameObject = ImageUtils.UIImageFromSprite("common/common_dialog_frame", container, x, y);
        frameObject.name = "BaseDialogFrame";
        UiUtils.SetSizeDelta(frameObject, new Vector2(width, height));
        BaseDialogFrame frame = frameObject.AddComponent<BaseDialogFrame>();
        if (hasCloseButton)
        {
            GameObject closeObject = ImageUtils.UIImageFromSprite("common/common_close_button", frameObject, width - 20f, height - 20f);
            closeObject.name = "closeButton";
            frame.closeButton = closeObject.AddComponent<Button>();
        }
        return frame;
    }
}
