/*
 * Shows the chat room. At start it lists the messages already held by ChatRoomEngine, registers
 * itself so new messages arrive through display, and sends the input field's text with the send
 * button. display only queues messages under a lock, and Update drains that queue each frame, so
 * messages handed to display are added to the scroll zone inside the frame loop. While the input
 * has focus, Update lifts the container by the keyboard height scaled to a 640-unit design height,
 * and ending the edit puts it back at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class ChatSceneController : BaseSceneController
{
    public Canvas canvas;
    public GameObject container;
    public Button leftCloseButton;
    public Button closeButton;
    public Button sendButton;
    public ScrollZone scrollZone;

    public InputField inputField;

    /// <summary>
    /// Design height used to convert keyboard pixels into layout units.
    /// </summary>
    private float RESOULUTION_HEIGHT = 640f;

    private Queue<ChatMessage> msgs = new Queue<ChatMessage>();

    // Use this for initialization
    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        scrollZone.init(this);

        // Reads CHAT_MESSAGES from the last index down to the first, so rows are attached in the
        // reverse of its stored order.
        for (int i = ChatRoomEngine.CHAT_MESSAGES.Count - 1; i >= 0; i--)
        {
            ChatMessage msg = ChatRoomEngine.CHAT_MESSAGES.Values[i];
            displayMessage(msg);
        }

        closeButton.onClick.AddListener(delegate 
            {
                SoundManager.Instance.play(SoundEnum.CARDPACK);
                SceneBack();
            }
        );
        leftCloseButton.onClick.AddListener(delegate
            {
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
                SceneBack();
            }
        );

        // The prefab sends the typed line with the send button.
        sendButton.onClick.AddListener(sendDown);
        inputField.onEndEdit.AddListener(OnEndEdit);
        ChatRoomEngine.chatSceneController = this;
    }

    void Update()
    {
        if (msgs.Count > 0)
            doDisplay();

        // The lift is recomputed every frame while focused; for example, a 540-pixel keyboard on a
        // 1080-pixel-high screen lifts the container by 540 * 640 / 1080 = 320.
        if (inputField.isFocused)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                float height = AndroidGetKeyboardHeight() * RESOULUTION_HEIGHT / Screen.height;
                Debug.LogFormat("安卓平台检测到InputField.isFocused为真，获取键盘高度：{0}, Screen.height：{1}", height, Screen.height);
                UiUtils.SetPositionY(container, height);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                float height = IOSGetKeyboardHeight() * RESOULUTION_HEIGHT / Screen.height;
                Debug.LogFormat("IOS平台检测到键盘高度：{0},Screen.height: {1}", height, Screen.height);
                UiUtils.SetPositionY(container, height);
            }
            else
            {
                // Other platforms use a fixed lift of 300.
                UiUtils.SetPositionY(container, 300f);
            }
        }
    }

    /// <summary>
    /// Keyboard height is taken as the screen height minus the height of the activity view's
    /// visible display frame.
    /// </summary>
    public int AndroidGetKeyboardHeight()
    {
        using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject view = unity.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                // 涉及到原生窗口 注意这一行代码不可少
                view.Call("getWindowVisibleDisplayFrame", rect);
                return Screen.height - rect.Call<int>("height");
            }
        }
    }

    public float IOSGetKeyboardHeight()
    {
        return TouchScreenKeyboard.area.height;
    }

    public void sendDown()
    {
        ChatRoomEngine.SendChatMessage(inputField.text);
        // The field is cleared right after the send call returns.
        inputField.text = string.Empty;
    }

    private void OnEndEdit(string currentInputString)
    {
        UiUtils.SetPositionY(container, 0);
    }

    public void display(ChatMessage chatMessage)
    {
        // The lock pairs with the one in doDisplay, so enqueueing and draining never interleave.
        lock (msgs)
        {
            msgs.Enqueue(chatMessage);
        }
    }

    private void doDisplay()
    {
        lock (msgs)
        {
            while (msgs.Count > 0)
            {
                ChatMessage chatMessage = msgs.Dequeue();
                displayMessage(chatMessage);
            }
        }
    }

    private void displayMessage(ChatMessage chatMessage)
    {
        if (chatMessage != null)
        {
            MessageBox messageBox = MessageBox.Create(chatMessage.sender, chatMessage.date.ToString(ChatRoomEngine.DATE_FORMAT), chatMessage.content);
            GameObject FIX_messageBox = messageBox.gameObject;
            scrollZone.attachRow(FIX_messageBox);
            RectTransform RT = FIX_messageBox.GetComponent<RectTransform>();
            // The panel height grows by each row's height, so the scroll zone can reach the new
            // message.
            scrollZone.updatePanelY(RT.sizeDelta.y);
        }
    }
}
