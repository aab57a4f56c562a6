/*
 * Builds one WebTransaction per arena or guild-arena server call. Each method sets the request
 * path on a WebRQ, registers parameter keys with AddParamKey, fills a matching rqParams
 * dictionary, and attaches a delegate that turns the WebRS text into the typed value its caller's
 * callback expects. Nothing is sent here; the returned transaction carries the request, the
 * parameters and the response handler together for whatever runs it. Several calls read the
 * selected arena id from ArenaUtils while the transaction is being built. Callbacks that test
 * StatusCode first never call the caller back on a non-success status.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
public class ArenaDao
{
	public static WebTransaction checkAttack(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/check-attack";

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// No StatusCode check here: the body is parsed whatever came back, and the caller
				// only learns whether the envelope's status is 0; the Card payload is never read.
				var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);				
				callback.Invoke(result.status == 0);
			}
		};
	}

	public static WebTransaction checkGuildTicket(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/check-guild-ticket";

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// Same shape as checkAttack: true only when status is 0, with the payload ignored.
				var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);				
				callback.Invoke(result.status == 0);
			}
		};
	}

	public static WebTransaction attack(int attackPlayerId, Action<LomResponse<BattleResult>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/attack";
		rq.AddParamKey ("id");
		rq.AddParamKey ("attackId");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		// The arena id is read now, at build time, so changing the selected arena before the
		// transaction runs does not change what is sent.
		rqParams.Add ("id", ArenaUtils.getSelectedArenaId());
		rqParams.Add ("attackId", attackPlayerId);

		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// On a non-success status the caller's callback is never invoked, so the caller
				// gets no reply for failed requests.
				if(webRs.StatusCode != WebRS.STATUS_SUCCESS)
				{
					return;
				}
				var result = JsonConvert.DeserializeObject<LomResponse<BattleResult>>(webRs.Text);
				// Both party lists are organized in place only when status is 0, and a null list
				// would throw in its loop; the caller receives the whole envelope whatever its
				// status.
				if(result.status == 0)
				{
					BattleResult battleResult = result.data;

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
		};
	}

	public static WebTransaction addContinuousWin(Action<int> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/acw";

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// The body is a bare JSON array, not a LomResponse envelope, and only its first
				// element reaches the caller: [3,10] yields 3, and an empty array throws when
				// indexed. There is no StatusCode check.
				var result = JsonConvert.DeserializeObject<List<int>>(webRs.Text);				
				callback.Invoke(result[0]);
			}
		};
	}

	public static WebTransaction refresh(Action<int> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/refresh";
		rq.AddParamKey ("id");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add ("id", ArenaUtils.getSelectedArenaId());

		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					// Status 0 maps to 0; any other status passes the payload instead, e.g. status
					// 2 with data 5 gives the caller 5, so status 0 looks the same as a nonzero
					// status whose data is 0.
					if(response.status == 0)
					{
						callback.Invoke(0);
					}
					else
					{
						callback.Invoke(response.data);
					}
				}
			}
		};
	}

	public static WebTransaction buyRefresh(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/buy-refresh";
		rq.AddParamKey ("id");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add ("id", ArenaUtils.getSelectedArenaId());
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);				
					callback.Invoke(response.status == 0);
				}
			}
		};
	}

	public static WebTransaction enter(Action<UserArenaInfo> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/enter";
		rq.AddParamKey ("id");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add ("id", ArenaUtils.getSelectedArenaId());

		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// Parsed straight into UserArenaInfo, with no LomResponse envelope around it.
					var result = JsonConvert.DeserializeObject<UserArenaInfo>(webRs.Text);

					callback.Invoke(result);
				}
			}
		};
	}

	public static WebTransaction buyTicket(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/buy-ticket";

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					
					callback.Invoke(response.status == 0);
				}
			}
		};
	}

	public static WebTransaction buyContinuousWin(Action<int> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena/bcw";

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// Like addContinuousWin, a bare int array whose first element is passed on,
					// but only after a success status.
					List<int> result = JsonConvert.DeserializeObject<List<int>>(webRs.Text);
					
					callback.Invoke(result[0]);
				}
			}
		};
	}
	/// <summary>
	/// Shares its name with the overload below, but this one sends the given id to the guild path
	/// and returns the parsed GuildArenaUser envelope.
	/// </summary>
	public static WebTransaction getArenaReward(int id, Action<LomResponse<GuildArenaUser>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/guild/remove-arena-user";
		rq.AddParamKey ("id");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("id", id);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<GuildArenaUser>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
	public static WebTransaction getArenaReward(Action<List<Reward>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/arena-reward/list-json";
		rq.AddParamKey("arenaId");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		// This endpoint names its key arenaId rather than id; the value is again the currently
		// selected arena, read at build time.
		rqParams.Add("arenaId", ArenaUtils.getSelectedArenaId());
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// The reward list is parsed as a bare array, without an envelope.
					var result = JsonConvert.DeserializeObject<List<Reward>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
}
