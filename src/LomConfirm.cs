/*
 * Shows a confirmation dialog by pushing ConfirmSceneController with the title, the message, a
 * bool callback and the noSceneBack flag. The short Show passes a null callback and false.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CLSCompliant(false)]
public class LomConfirm {
	
	public static void Show( BaseSceneController controller, string title, string msg){
		Show(controller, title, msg, null, false);
	}

    public static void Show(BaseSceneController controller, string title, string msg, Action<bool> callback, bool noSceneBack)
    {

        Dictionary<string, object> sceneParams = new Dictionary<string, object>();
        sceneParams.Add("title", title);
        sceneParams.Add("msg", msg);
        sceneParams.Add("callback", callback);
        sceneParams.Add("noSceneBack", noSceneBack);
        LomSceneManager.pushScene(controller, typeof(ConfirmSceneController), sceneParams, true);
    }
}
