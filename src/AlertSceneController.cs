/*
 * Shows a global message popup whose text, callback and noSceneBack flag come from the scene
 * parameters popped at Start; all three keys must be present, or the lookup throws. On confirm it
 * plays a click sound, leaves the scene unless noSceneBack is true, and only then runs the
 * callback if one was given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 全局提示控制器
/// </summary>
[CLSCompliant(false)]
public class AlertSceneController : BaseSceneController {
    public Canvas canvas;
    public Text msg;
    public Button confirmButton;

    void Start() {
        this.canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        // 场景参数
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        this.msg.text = (string) sceneParams["msg"];
        Action alertCallback = (Action) sceneParams["callback"];
        bool noSceneBack = (bool) sceneParams["noSceneBack"];

        this.confirmButton.onClick.AddListener(delegate () {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            if (!noSceneBack) {
                SceneBack();
            }
            if (alertCallback != null) {
                alertCallback();
            }
        });
    }
}
