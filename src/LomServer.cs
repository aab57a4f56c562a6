using System;

/**
 * 游戏服务器
 */
[Serializable]
public class LomServer
{
	public int id;
	public string name;
	/// <summary>
	/// Host of the game server, or a whole "http://" base url; the splash makes it
	/// "http://" + game + context when it does not start with "http://".
	/// </summary>
	public string game;
	/// <summary>
	/// Chat WebSocket address without the scheme ("host:port/path").
	/// </summary>
	public string chat;
	public string context;
}
