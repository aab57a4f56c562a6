/*
 * Shows an alert by pushing AlertSceneController with the message, a callback and the noSceneBack
 * flag in its parameter map. The three-argument Show passes false for the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CLSCompliant(false)]
public class LomAlert {
	
	public static void Show( BaseSceneController controller, string msg, Action callback) {
        Show(controller, msg, callback, false);
	}

    public static void Show(BaseSceneController controller, string msg, Action callback, bool noSceneBack) {
        Dictionary<string, object> sceneParams = new Dictionary<string, object>();
        sceneParams.Add("msg", msg);
        sceneParams.Add("callback", callback);
        sceneParams.Add("noSceneBack", noSceneBack);
        LomSceneManager.pushScene(controller, typeof(AlertSceneController), sceneParams, true);
    }
}
