/*
 * Builds a modal confirm dialog from the scene params "title", "msg", "callback" and
 * "noSceneBack", all of which must be present. The callback receives true from the OK button and
 * false from the cancel or close button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class ConfirmSceneController : BaseSceneController
{
    public Canvas canvas;

    // Use this for initialization
    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, 451f, 301f, width, height);
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        string title = (string)sceneParams["title"];
        string msg = (string)sceneParams["msg"];
        Action<bool> callback = (Action<bool>)sceneParams["callback"];
        bool noSceneBack = (bool)sceneParams["noSceneBack"];

        // A null title skips the heading, while the message is always shown.
        if (title != null)
        {
            Text titleText = UiUtils.createNormalText(frame.gameObject, width * 0.5f, 300f, title);
            titleText.fontSize = 26;
            titleText.color = (UnityEngine.Color)new Color32(51, 5, 4, 255);
        }

        Text text = UiUtils.createNormalText(frame.gameObject, width * 0.5f, 180f, 480f, 195f, msg);
        text.color = (UnityEngine.Color)new Color32(51, 5, 4, 255);

        // OK sits 100 units right of the frame centre and cancel 100 units left, which places them
        // at 400 and 200 in a 600-wide frame.
        Button ok = UiUtils.createButton(frame.gameObject, width * 0.5f + 100, 50f, "确定");
        ok.onClick.AddListener(delegate
        {
            // When noSceneBack is set, OK leaves the dialog on screen and only runs the callback.
            if (!noSceneBack)
            {
                SceneBack();
            }
            callback(true);
        });

        Button cancel = UiUtils.createButton(frame.gameObject, width * 0.5f - 100, 50f, "取消");
        cancel.onClick.AddListener(delegate
        {
            // Cancel always closes the dialog before reporting false.
            SceneBack();
            callback(false);
        });
        frame.closeButton.onClick.AddListener(delegate { SceneBack(); callback(false); });
    }

    // Variables
    static float width = 600f;
    static float height = 350f;
}
