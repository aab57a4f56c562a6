/*
 * Builds a fixed 540 by 360 notice dialog on a BaseDialogFrame: it adds this component to the same
 * object, copies the dialog's close button, and places a title and a body text.
 */
using System;
using Ui;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class NoticeDialogFrame : MonoBehaviour
{
    public Button closeButton;

    public static readonly float WIDTH = 540.0f;
    public static readonly float HEIGHT = 360.0f;

    public static NoticeDialogFrame Create(GameObject container, float x, float y, string title, string content)
    {
        BaseDialogFrame bdf = BaseDialogFrame.Create(container, x, y, WIDTH, HEIGHT, true);
        NoticeDialogFrame ndf = bdf.gameObject.AddComponent<NoticeDialogFrame>();
        ndf.closeButton = bdf.closeButton;

        ndf.init(x, y, title, content);

        return ndf;
    }

    void init(float x, float y, string title, string content)
    {
        // The title is centred horizontally and top-aligned 28 below the dialog's top edge, at y
        // 332 for the 360 height.
        Text titleText = UiUtils.createNormalText(gameObject, WIDTH * 0.5f, HEIGHT - 80.0f, title);
        titleText.color = UiUtils.ColorFromHex(0xFF330504);
        titleText.fontSize = 30;
        UiUtils.topAlignText(titleText, HEIGHT - 28.0f);

        Text contentText = UiUtils.createNormalText(gameObject, WIDTH * 0.5f, HEIGHT * 0.5f, WIDTH - 80.0f, 30.0f, content);
        contentText.color = UiUtils.ColorFromHex(0xFF330504);
        contentText.fontSize = 24;
        // The body is 460 wide, leaving 40 on each side, and is aligned from its top-left corner
        // at (40, 290).
        UiUtils.leftTopAlignText(contentText, 40.0f, HEIGHT - 70.0f, true);
    }
}
