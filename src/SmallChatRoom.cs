/*
 * Shows the two newest chat lines with their times in a small panel, and opens the full chat scene
 * when its button is pressed. display only queues a message; Update drains the queue each frame,
 * and each drawn message pushes the previous top line and time into the second row.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
[CLSCompliant(false)]
public class SmallChatRoom : MonoBehaviour {
	public Button openButton;
	public TextTruncExt chatText1;
	public TextTruncExt chatText2;
	public Text chatTime1;
	public Text chatTime2;

	private BaseSceneController controller;

	/// <summary>
	/// Locked in both display and doDisplay so enqueueing and draining never overlap.
	/// </summary>
	private Queue<ChatMessage> msgs=new Queue<ChatMessage>();

	// Use this for initialization
	void Start () 
	{
		//update first and second row
		if(ChatRoomEngine.CHAT_MESSAGES.Count>1)
		{
			// Entry 1 is queued before entry 0, so once both are drawn entry 0 sits in the top row
			// and entry 1 below it.
			ChatMessage second=ChatRoomEngine.CHAT_MESSAGES.Values[1];
			display(second);
		}
		if(ChatRoomEngine.CHAT_MESSAGES.Count>0)
		{
			ChatMessage first=ChatRoomEngine.CHAT_MESSAGES.Values[0];
			display(first);
		}
		openButton.onClick.AddListener(() => {
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
			LomSceneManager.pushScene(controller, typeof(ChatSceneController),
				new Dictionary<string, object>(),true);
		});
	}

	// Update is called once per frame
	void Update () {
		if(msgs.Count>0)
		{
			doDisplay();
		}
	}

	public static SmallChatRoom Create(BaseSceneController controller, GameObject container)
	{
		GameObject go = CreateGameObject();

		SmallChatRoom smallChatRoom = go.GetComponent<SmallChatRoom>();
		smallChatRoom.controller = controller;

		go.transform.SetParent(container.transform);
		UiUtils.SetPosition(go, new Vector2(0, 0));

		return smallChatRoom;
	}

	private static GameObject CreateGameObject()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/chat/SmallChatRoom"));

		return go;
	}
	public void display(ChatMessage chatMessage)
	{
		lock(msgs)
		{
			msgs.Enqueue(chatMessage);
		}
	}

	void doDisplay()
	{
		lock(msgs)
		while(msgs.Count>0)
		{
			ChatMessage msg=msgs.Dequeue();
			if(msg!=null)
			{
				String nickName=msg.sender;
				String content=msg.content;

				String showMsg=string.Format("{0}: {1}", nickName, content);
				// The old top line moves down before the new one is written, so the panel holds
				// only the last two messages.
				chatText2.text=chatText1.text;
				chatText1.text=showMsg;

				chatTime2.text=chatTime1.text;
				chatTime1.text=(msg.date.ToString(ChatRoomEngine.DATE_FORMAT));
			}
		}
	}
}
