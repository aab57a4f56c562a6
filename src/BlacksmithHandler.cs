/*
 * Opens the gear-making list as a pushed scene with music stopped, and gives that scene a callback
 * that restores the BIRD5 track before reporting back through finishedCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CLSCompliant(false)]
public class BlacksmithHandler : QuestResultHandler
{
    private BaseSceneController controller;

    public BlacksmithHandler(BaseSceneController controller)
    {
        this.controller = controller;
    }
    public void handle(object resultEntity, Action finishedCallback)
    {
		MusicManager.Instance.stopMusic();
		Dictionary<string, object> data = new Dictionary<string, object>();

        // The scene receives this under the "callback" key, so the music resumes only when that
        // scene calls it.
        Action callback = () => {
			MusicManager.Instance.playMusic(MusicEnum.BIRD5);
            finishedCallback.Invoke();
        };
        data.Add("callback", callback);

        LomSceneManager.pushScene(controller, typeof(GearMakeListSceneController), data, true);
    }
}
