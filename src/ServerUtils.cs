/*
 * Fetches the login server list, stores it in the static servers field and hands it to a callback
 * after adjusting it. Entries from config and local run mode are prepended, then the last used
 * server is moved to the front.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.CLSCompliant (false)]
public class ServerUtils
{
	/// <summary>
	/// Config keys read through LomConfigFactory; the hidden server values hold LomServer JSON.
	/// </summary>
	public static readonly string LAST_LOGIN_SERVER_NAME = "lastLoginServerName";
	public static readonly string HIDDEN_LOGIN_SERVER = "hiddenLoginServer";
	public static readonly string HIDDEN_LOGIN_SERVER2 = "hiddenLoginServer2";
	public static List<LomServer> servers;

	public ServerUtils ()
	{
	}

	/// <summary>
	/// servers and finishCallback are only touched inside the callback passed to ServerDao.list.
	/// </summary>
	public static void init(BaseSceneController controller, Action<List<LomServer>> finishCallback) {
		var serverTransaction = ServerDao.list ((List<LomServer> responseServers) => {
			servers = responseServers;
			foreach (var server in servers) {
				server.context = string.Empty;
			}
			if (LomWebHandler.RUN_MODE == LomRunMode.Local) {
				var loginServer = new LomServer ();
				loginServer.name = "local";
				loginServer.game = LomWebHandler.LOCAL_SERVER;
				loginServer.chat = string.Format ("{0}:8068/chat", LomWebHandler.LOCAL_SERVER);
				loginServer.context = "/Fight2Server";
				servers.Insert (0, loginServer);
			}
			// Each insert goes to index 0, so the order becomes second hidden, first hidden,
			// local, then fetched servers; hidden entries keep their own context.
			var hiddenLoginServerSetting = LomConfigFactory.Instance.getValue (HIDDEN_LOGIN_SERVER);
			if (!string.IsNullOrEmpty (hiddenLoginServerSetting)) {
				var hiddenLoginServer = JsonConvert.DeserializeObject<LomServer> (hiddenLoginServerSetting);
				servers.Insert (0, hiddenLoginServer);
			}
			var hiddenLoginServerSetting2 = LomConfigFactory.Instance.getValue (HIDDEN_LOGIN_SERVER2);
			if (!string.IsNullOrEmpty (hiddenLoginServerSetting2)) {
				var hiddenLoginServer2 = JsonConvert.DeserializeObject<LomServer> (hiddenLoginServerSetting2);
				servers.Insert (0, hiddenLoginServer2);
			}

			var lastLoginServerName = LomConfigFactory.Instance.getValue(LAST_LOGIN_SERVER_NAME);
			if (!string.IsNullOrEmpty(lastLoginServerName)) {
				// The comparator only separates the matching name from the rest; List.Sort is
				// unstable, so the others may reorder.
				servers.Sort((LomServer lhServer, LomServer rhServer) => {
					var lhValue = lastLoginServerName == lhServer.name ? -1 : 1;
					var rhValue = lastLoginServerName == rhServer.name ? -1 : 1;
					return lhValue - rhValue;
				});
			}

			finishCallback.Invoke (servers);
		});
		LomWebHandler.handleWebTransaction(controller, serverTransaction);
	}
}
