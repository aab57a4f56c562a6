/*
 * Keeps one WebSocket chat connection in static state and turns its JSON messages into ChatMessage
 * objects. initLogin must run first: it stores the token used as the connection password,
 * connects, and starts a repeating ping. Incoming messages are wrapped in VelrivioWsMessage and
 * handled by type, with live chat stored and shown and history only stored. ReConnect is shared by
 * the close handler, checkAndReconnect and failed sends.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using WebSocketSharp;

[CLSCompliant (false)]
public class ChatRoomEngine
{
	public static readonly string DATE_FORMAT = "HH:mm";
	public static readonly string GROUPCHAT_URL = "public@conference.chat.example";
	public static readonly string GROUPCHAT_URL_PRE = GROUPCHAT_URL + "/";

	public static SmallChatRoom smallChatRoom;
	public static ChatSceneController chatSceneController;

	public static ChatMessageList CHAT_MESSAGES = new ChatMessageList (50);

	private static string token;
	private static WebSocket ws;
	/// <summary>
	/// Set at type initialization, so ReConnect also ignores calls in the first 5 seconds after the
	/// class is first used.
	/// </summary>
	private static DateTime lastConnectTime = DateTime.UtcNow;

	public static void initLogin (string apiId, string token)
	{
		ChatRoomEngine.token = token;
		InitConnect ();
		// The callback resets its own timer after pinging, so the ping repeats every 90 units
		// instead of once.
		TimerHandler timer = new TimerHandler (90, new Action<TimerHandler, int> (delegate(TimerHandler pTimerHandler, int secondPassed) {
			if (ws != null) {
				ws.Ping ();
			}

			pTimerHandler.Reset ();
			
		}));
		MusicManager.Instance.RegisterUpdateHandler (timer);
	}

	public static void login (string token)
	{

	}

	public static void checkAndReconnect ()
	{ 
		ReConnect (true);
	}

	private static void InitConnect ()
	{
		string url = string.Format ("{0}://{1}", "ws", LomWebHandler.lomEnv.chat);
        ws = new WebSocket(url);

        ws.OnMessage += (sender, e) =>
        {
            VelrivioWsMessage rm = JsonConvert.DeserializeObject<VelrivioWsMessage>(e.Data);
            OnWsMessage(rm);
        };
        ws.OnClose += (sender, e) =>
        {
            // Only an unclean close, with the socket not alive, starts an asynchronous reconnect.
            if (!e.WasClean && !ws.IsAlive)
            {
                ReConnect(true);
            }
        };
        ws.SetCredentials(GameUserSession.Instance.sessionUser.apiId, token, true);
        ws.Connect();
	}

	private static void Disconnect ()
	{
		ws.Close ();
		ws = null;
	}

    private static void ReConnect(bool async)
    {
        // Returns without a socket or within 5 seconds of the last attempt; e.g. a call 3 seconds
        // after the previous one does nothing.
        if (ws == null || (DateTime.UtcNow - lastConnectTime).TotalSeconds < 5)
        {
            return;
        }
        lastConnectTime = DateTime.UtcNow;

        try
        {
            if (!ws.IsAlive)
            {
                if (async)
                    ws.ConnectAsync();
                else
                    ws.Connect();
            }
        }
        catch (Exception e)
        {
            // If reconnecting throws, the old socket is closed and dropped and a new one is built
            // with fresh handlers and the saved token.
            Debug.Log("Chat force Reconnect: " + e.Message);
            Disconnect();
            InitConnect();
        }
    }

    public static void GetChatHistory()
    {
        VelrivioWsMessage rm = new VelrivioWsMessage
        {
            type = VelrivioWsMessageType.CHAT_HISTORY
        };
        string rrmJson = Newtonsoft.Json.JsonConvert.SerializeObject(rm);
        // The reply comes back as a CHAT_HISTORY message and is handled in OnWsMessage.
        ws.Send(rrmJson);
    }

    public static void SendChatMessage(string inputLine)
    {
        VelrivioWsMessage rm = new VelrivioWsMessage
        {
            type = VelrivioWsMessageType.CHAT,
            data = inputLine
        };
        string rrmJson = Newtonsoft.Json.JsonConvert.SerializeObject(rm);
        try
        {
            ws.Send(rrmJson);
        }
        catch (Exception e)
        {
            Debug.Log("Chat SendChatMessage failed: " + e.Message);
            // Reconnects synchronously and sends once more; the throttle may skip the reconnect,
            // and an exception from this second send is not caught here.
            ReConnect(false);
            ws.Send(rrmJson);
        }
    }

    static private void OnWsMessage(VelrivioWsMessage wsMessage)
    {
        if (wsMessage == null)
        {
            return;
        }
		
		int type = wsMessage.type;
        string data = wsMessage.data;
		
		// CHAT is 0 by default initialization and CHAT_HISTORY is 1; history entries go straight
		// into CHAT_MESSAGES and are not displayed.
		if (type == VelrivioWsMessageType.CHAT)
		{
            ChatMessageJson msgJson = JsonConvert.DeserializeObject<ChatMessageJson>(data);
            ChatMessage chatMessage = ChatMessageConvert(msgJson);
            OnMessage(chatMessage);
		}
		else if (type == VelrivioWsMessageType.CHAT_HISTORY)
		{
            List<ChatMessageJson> msgJsonList = JsonConvert.DeserializeObject<List<ChatMessageJson>>(data);
            foreach (ChatMessageJson msgJson in msgJsonList)
            {
                ChatMessage chatMessage = ChatMessageConvert(msgJson);
                CHAT_MESSAGES.Add(chatMessage);
            }
		}
    }


    static ChatMessage ChatMessageConvert(ChatMessageJson msgJson)
    {
        ChatMessage chatMessage = new ChatMessage(DateUtils.FromUnixTime(msgJson.date), msgJson.sender, msgJson.content);
        return chatMessage;
    }

	public static void OnMessage (ChatMessage chatMessage)
	{
        if (chatMessage == null)
        {
            return;
        }

        // Stored first, then shown in the small chat room if one is set, and in the chat scene
        // only while it is the current breadcrumb's scene.
        CHAT_MESSAGES.Add(chatMessage);

        if (smallChatRoom != null)
        {
            smallChatRoom.display(chatMessage);
        }

        SceneBreadcrumb sceneBreadcrumb = LomSceneManager.GetCurrentBreadcrumb();
        // display if ChatSceneController has been diyplayed
        if (sceneBreadcrumb.SceneType == typeof(ChatSceneController))
        {
            chatSceneController.display(chatMessage);
        }
    }
}

public class VelrivioWsMessage
{
    public int type;
    public string data;
}

public class VelrivioWsMessageType
{
    public static readonly int CHAT;
    public static readonly int CHAT_HISTORY = 1;
}
