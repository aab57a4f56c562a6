/*
 * Builds WebTransactions for dungeon runs: buying a key, entering, stepping to a grid cell,
 * attacking and quitting. Most replies are reduced to a success flag from the envelope's status.
 * go and attack parse battle data and organize both sides' parties before the caller sees them. go
 * is the one call that always answers its caller, building a result locally when the request
 * fails.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
[CLSCompliant(false)]
public class DungeonDao
{
	public DungeonDao ()
	{
	}

	public static WebTransaction buyDungeonKey(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/dungeon/buy-key";
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// True only when status is 0; on a non-success StatusCode the caller hears
					// nothing.
					var result = JsonConvert.DeserializeObject<LomResponse<bool>>(webRs.Text);				
					callback.Invoke(result.status == 0);
				}
			}
		};
	}
	
	public static WebTransaction enter(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/dungeon/enter";
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<bool>>(webRs.Text);				
					callback.Invoke(result.status == 0);
				}
			}
		};
	}
	
	public static WebTransaction go(int row, int column, int endTargetFlag, Action<QuestResult> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/dungeon/go";
		// The column goes out under the key col and the end-target flag under flag.
		rq.AddParamKey ("row");
		rq.AddParamKey ("col");
		rq.AddParamKey ("flag");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("row", row);
		rqParams.Add("col", column);
		rqParams.Add("flag", endTargetFlag);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<QuestResult>(webRs.Text);
					
					BattleResult battleResult = result.battleResult;
					// Not every step carries a battle; when one does, both party lists are
					// organized in place before the callback.
					if(battleResult != null)
					{
						foreach (Party party in battleResult.attackerParties)
						{
							PartyUtils.OrganizeParty(party);
						}
						foreach (Party party in battleResult.defenderParties)
						{
							PartyUtils.OrganizeParty(party);
						}
					}
					
					callback.Invoke(result);
				}
				else
				{
					// On failure a local result is built so the caller still gets an answer, with
					// stamina copied from the session's current value.
					QuestResult result = new QuestResult();
					result.stamina = GameUserSession.Instance.userProperties.stamina;
					// An expired session is told apart from every other failure status.
					if(webRs.StatusCode == WebRS.STATUS_SESSION_EXPIRED)
					{
						result.goStatus = QuestGoStatus.SessionExpired;
					}
					else
					{
						result.goStatus = QuestGoStatus.Failed;
					}
					callback.Invoke(result);
				}
			}
		};
	}

	public static WebTransaction quit(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/dungeon/quit";
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// Quit reports true only when the envelope status is 0.
					var result = JsonConvert.DeserializeObject<LomResponse<bool>>(webRs.Text);				
					callback.Invoke(result.status == 0);
				}
			}
		};
	}
	
	public static WebTransaction attack(int attackPlayerId, Action<BattleResult> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/dungeon/attack";
		rq.AddParamKey ("id");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("id", attackPlayerId);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// Parsed only on success, and both party lists must be present or the loops
				// throw.
				if(webRs.StatusCode != WebRS.STATUS_SUCCESS)
				{
					return;
				}
				// Parsed as a bare BattleResult with no status envelope, so the caller never sees
				// a server status.
				var result = JsonConvert.DeserializeObject<BattleResult>(webRs.Text);
				
				foreach (Party party in result.attackerParties)
				{
					PartyUtils.OrganizeParty(party);
				}
				foreach (Party party in result.defenderParties)
				{
					PartyUtils.OrganizeParty(party);
				}
				
				callback.Invoke(result);
			}
		};
	}
}
