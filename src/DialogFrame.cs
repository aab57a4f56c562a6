/*
 * Extends a BaseDialogFrame with a confirm button. Create builds the base dialog with its close
 * button, attaches this component to the same GameObject, copies the close button reference, and
 * adds the confirm button centred horizontally at y = 50.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

[CLSCompliant(false)]
public class DialogFrame : MonoBehaviour {

    public Button closeButton;

    public Button confirmButton;

    public static DialogFrame Create(
        GameObject container,
        float x,
        float y,
        float width,
        float height
        
    )
    {
        BaseDialogFrame baseDialogFrame =  BaseDialogFrame.Create(container, x, y, width, height, true);
        DialogFrame dialogFrame = baseDialogFrame.gameObject.AddComponent<DialogFrame>();
        dialogFrame.closeButton = baseDialogFrame.closeButton;
        dialogFrame.init(x, y, width, height);
        return dialogFrame;
    }

    private void init(float x, float y, float width, float height)
    {
        confirmButton = UiUtils.createButton(this.gameObject, width * 0.5f, 50, "确定");
    }

}
