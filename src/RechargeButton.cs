/*
 * Shows the user's diamond count and, when clicked, pushes the recharge scene with this button
 * passed under "rechargeSprite".
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Ui;

[CLSCompliant(false)]
public class RechargeButton : MonoBehaviour
{
    public Text text;
    public Button button;

    // Use this for initialization
    void Start()
    {
        // The listener is added once, in Start.
        button.onClick.AddListener(delegate {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("rechargeSprite", this);
            BaseSceneController currentController = LomSceneManager.getCurrentController();
            LomSceneManager.pushScene(currentController, typeof(RechargeSceneController), dic, true);
        });
        refreshDiamond();
    }

    /// <summary>
    /// Reads the count from the shared session on each call, so calling it again after the count
    /// changes updates the text.
    /// </summary>
    public void refreshDiamond()
    {
        UserProperties userProperties = GameUserSession.Instance.userProperties;
        text.text = userProperties.diamond.ToString();
    }
}
