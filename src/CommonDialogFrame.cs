/*
 * Builds a simple text dialog on top of DialogFrame. Create makes the base dialog, attaches this
 * component to the same GameObject and copies its confirm and close buttons so callers can hook
 * them. init then adds a centred title and a wrapped, left-aligned content text sized from the
 * dialog's width and height.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class CommonDialogFrame : MonoBehaviour
{
    public Button closeButton;

    public Button confirmButton;

    public static CommonDialogFrame Create(
        GameObject container,
        float x,
        float y,
        float width,
        float height,
        string title,
        string content
    )
    {
        DialogFrame dialogFrame = DialogFrame.Create(container, x, y, width, height);
        CommonDialogFrame commonDialogFrame = dialogFrame.gameObject.AddComponent<CommonDialogFrame>();
        commonDialogFrame.confirmButton = dialogFrame.confirmButton;
        commonDialogFrame.closeButton = dialogFrame.closeButton;

        commonDialogFrame.init(x, y, width, height, title, content);
        return commonDialogFrame;
    }

    /// <summary>
    /// Layout for width 600: the content box is 520 wide starting at x = 40, leaving 40 units on
    /// each side. The title is top-aligned at y = height - 30 and the content at y = height - 65.
    /// </summary>
    private void init(float x, float y, float width, float height, string title, string content)
    {
        //create title text
        Text titleText = UiUtils.createNormalText(
            gameObject, 
            width * 0.5f, height - 80, 
            title
        );
        titleText.fontSize = 28;
        titleText.color = UiUtils.ColorFromHex(0xff330504U);
        UiUtils.topAlignText(titleText, height - 30);

        //create content text
        Text contentText = UiUtils.createNormalText(
            gameObject,
            width * 0.5f, height * 0.5f, 
            width - 80 ,30, 
            content
        );
        contentText.fontSize = 24;
        contentText.color = UiUtils.ColorFromHex(0xff330504U);
        UiUtils.leftTopAlignText(contentText, 40, height - 65, true);
    }

}
