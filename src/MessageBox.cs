/*
 * Creates a chat message view from a prefab and fills its name, time and content texts. The new
 * object has no parent, so placing it is left to the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MessageBox : MonoBehaviour {
    public Text nameText;
    public Text timeText;
    public Text contentText;

    public static MessageBox Create(String name, String time, String content) {
        GameObject view = CreateGameObject();
        MessageBox messageBox = view.GetComponent<MessageBox>();
        messageBox.init(name, time, content);
        return messageBox;
    }

    private void init(String name, String time, String content) {
        nameText.text = name;
        timeText.text = time;
        contentText.text = content;
    }

    private static GameObject CreateGameObject() {
        GameObject view = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/chat/MessageBox"));
        return view;
    }
}
