/*
 * Builds web transactions for the mine feature: viewing replays, ambushes and their rewards, mine
 * lookup, ownership, attacks, gathering and buying potions. Each method pairs a WebRQ, whose
 * registered parameter keys match the keys of its rqParams dictionary, with a callback that parses
 * the WebRS text through Newtonsoft.Json. Most bodies are read as a LomResponse wrapper with a
 * status and data, but the owner lookup and the attack read bare objects. Battle data passes every
 * attacker and defender party through PartyUtils.OrganizeParty before the caller sees it. The
 * callbacks differ in whether they check the HTTP status code, the response status, both, or
 * neither.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

[CLSCompliant(false)]
public class MineDao
{

	/// <summary>
	/// Requests the replay of one battle result record, sending the record id under the key "id".
	/// </summary>
	public static WebTransaction viewReplay(int battleResultRecordId, Action<BattleReplay> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/view-replay";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", battleResultRecordId);
		return new WebTransaction(){
			webRQ=rq,
			rqParams=rqParams,
			callback=delegate(WebRS webRs) {
				// The body is parsed without checking the HTTP status code first. The caller is
				// only called back when the response status is 0; any other status ends silently.
				LomResponse<BattleReplay> response = JsonConvert.DeserializeObject<LomResponse<BattleReplay>>(webRs.Text);
				if (response.status == 0)
				{
					BattleReplay replay = response.data;
					BattleResult result = replay.battleResult;
					// Both sides of the recorded battle are organized in place, so the caller gets
					// parties that are already prepared for display.
					foreach (Party party in result.attackerParties)
					{
						PartyUtils.OrganizeParty (party);
					}
					
					foreach (Party party in result.defenderParties)
					{
						PartyUtils.OrganizeParty (party);
					}
					callback(replay);
				}
			}

		};

	}

	/// <summary>
	/// Claims the ambush reward tied to a mail id; the caller learns nothing but that the claim
	/// succeeded.
	/// </summary>
	public static WebTransaction receiveAmbushReward(int mailId, Action callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/receive-ambush-reward";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", mailId);
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				// The body is typed as MineDespoilResult, but only its status is read, and the
				// callback runs only when that status is 0.
				LomResponse<MineDespoilResult> response = JsonConvert.DeserializeObject<LomResponse<MineDespoilResult>>(webRs.Text);
				if (response.status == 0)
				{
					callback();
				}
			}
		};
	}

	/// <summary>
	/// Fetches one mine by id and hands the caller the unwrapped data.
	/// </summary>
	public static WebTransaction getMine(int id, Action<GameMine> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/get";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", id);
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				// Only the HTTP status code gates the callback. The response status is not
				// checked, so the caller may receive whatever data is present, including null.
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<GameMine> response = JsonConvert.DeserializeObject<LomResponse<GameMine>>(webRs.Text);
					callback(response.data);
				}
			}
		};
	}

	/// <summary>
	/// Returns the whole predator response, leaving the caller to read its status and data.
	/// </summary>
	public static WebTransaction predatorInfo(Action<LomResponse<MinePredator>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/predator";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<MinePredator> response = JsonConvert.DeserializeObject<LomResponse<MinePredator>>(webRs.Text);
					callback(response);
				}
			}
		};
	}

	/// <summary>
	/// Asks the server whether the player owns a mine, reducing the answer to a bool.
	/// </summary>
	public static WebTransaction hasOwnMine(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/has-own-mine";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					// Ownership is carried in the status, not in the data: status 1 gives true,
					// and any other value, 0 included, gives false.
					callback(response.status == 1);
				}
			}
		};
	}

	/// <summary>
	/// Starts an ambush and passes the raw response status to the caller, who must interpret it;
	/// the parsed predator data is dropped.
	/// </summary>
	public static WebTransaction startAmbush(Action<int> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/ambush";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<MinePredator> response = JsonConvert.DeserializeObject<LomResponse<MinePredator>>(webRs.Text);
					callback(response.status);
				}
			}
		};
	}

	/// <summary>
	/// Fetches the mine's owner.
	/// </summary>
	public static WebTransaction getOwner(Action<User> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/owner";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// Unlike most calls here, the body is read as a bare User with no LomResponse
					// wrapper.
					User user = JsonConvert.DeserializeObject<User>(webRs.Text);
					callback(user);
				}
			}
		};
	}

	/// <summary>
	/// Attacks the mine; the caller receives the battle result only after both sides' parties have
	/// been organized.
	/// </summary>
	public static WebTransaction attack(Action<BattleResult> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/attack";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				// Read as a bare BattleResult, only on a successful request.
				if (webRs.StatusCode != WebRS.STATUS_SUCCESS)
				{
					return;
				}
				BattleResult result = JsonConvert.DeserializeObject<BattleResult>(webRs.Text);

				foreach (Party party in result.attackerParties)
				{
					PartyUtils.OrganizeParty (party);
				}
				
				foreach (Party party in result.defenderParties)
				{
					PartyUtils.OrganizeParty (party);
				}
				callback(result);
			}
		};
	}

	/// <summary>
	/// Loads the player's mine status. The callback runs only when the request succeeds and the
	/// response status is 0, so on failure the caller hears nothing.
	/// </summary>
	public static WebTransaction getUserStatus(Action<UserMineStatus> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/user-status";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<UserMineStatus> response = JsonConvert.DeserializeObject<LomResponse<UserMineStatus>>(webRs.Text);
					if (response.status == 0)
					{
						callback(response.data);
					}
				}
			}
		};
	}
	
	/// <summary>
	/// Starts gathering and passes the full response, so the caller can tell outcomes apart by
	/// status.
	/// </summary>
	public static WebTransaction startGather(Action<LomResponse<UserMineStatus>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/start-gather";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<UserMineStatus> response = JsonConvert.DeserializeObject<LomResponse<UserMineStatus>>(webRs.Text);
					callback(response);
				}
			}
		};
	}
	
	/// <summary>
	/// Finishes gathering, handled the same way as starting: the full response goes to the caller.
	/// </summary>
	public static WebTransaction finishGather(Action<LomResponse<UserMineStatus>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/finish-gather";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<UserMineStatus> response = JsonConvert.DeserializeObject<LomResponse<UserMineStatus>>(webRs.Text);
					callback(response);
				}
			}
		};
	}

	/// <summary>
	/// Buys the invisibility potion. A successful request gives true when the status is 0 and false
	/// otherwise; a failed request gives no callback.
	/// </summary>
	public static WebTransaction buyInviPotion(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/mine/buy-invi-potion";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					callback(response.status == 0);
				}
			}
		};
	}
}
