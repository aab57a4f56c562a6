/*
 * Builds quest requests: the properties request, a move on the quest map, home and start,
 * attacking another player, and stamina bottles. Moving on the map sends the row, column, target
 * flag and the version of the treasure data the client holds. Its callback always reaches the
 * caller, building a fallback result on failure. Battle results from moves and attacks get their
 * parties organized before delivery.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[CLSCompliant(false)]
public class QuestDao
{
	/// <summary>
	/// Returns only a bare WebRQ with no parameters or callback, so the caller must wrap and handle
	/// it.
	/// </summary>
	public static WebRQ getUserPropertiesWebRQ()
	{
		WebRQ propertiesRQ = new WebRQ ();
		propertiesRQ.Url = "/quest/user-props";
		return propertiesRQ;
	}

	/// <summary>
	/// Submits a move to the given row and column; oldData must be non-null because its version is
	/// read here.
	/// </summary>
	public static WebTransaction go(int row, int column, QuestTreasureData oldData, int endTargetFlag, Action<QuestResult> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/quest/go";
		rq.AddParamKey ("row");
		rq.AddParamKey ("col");
		rq.AddParamKey ("version");
		rq.AddParamKey ("flag");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("row", row);
		rqParams.Add ("col", column);
		rqParams.Add ("version", oldData.version);
		rqParams.Add ("flag", endTargetFlag);
		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					QuestResult result = JsonConvert.DeserializeObject<QuestResult>(webRs.Text);

					BattleResult battleResult = result.battleResult;
					// A move may not lead to a battle, so organizing runs only when a battle
					// result is present.
					if (battleResult != null)
					{
						foreach (Party party in battleResult.attackerParties)
						{
							PartyUtils.OrganizeParty (party);
						}
						
						foreach (Party party in battleResult.defenderParties)
						{
							PartyUtils.OrganizeParty (party);
						}
					}

					callback(result);
				}
				else
				{
					// On any failed request the caller still gets a result. It carries the stamina
					// currently held in the session, so the displayed stamina stays unchanged.
					QuestResult result = new QuestResult();
					result.stamina = GameUserSession.Instance.userProperties.stamina;
					// An expired session is kept apart from other failures. For example, a
					// session-expired code yields SessionExpired, and any other non-success code
					// yields Failed.
					if (webRs.StatusCode == WebRS.STATUS_SESSION_EXPIRED)
					{
						result.goStatus = QuestGoStatus.SessionExpired;
					}
					else
					{
						result.goStatus = QuestGoStatus.Failed;
					}
					
					callback(result);
				}
			}
		};
	}

	/// <summary>
	/// Loads the quest home. The body is parsed and passed on without any status check, so the
	/// caller must inspect the response.
	/// </summary>
	public static WebTransaction home(Action<LomResponse<User>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/quest/home";

		Dictionary<string,object> rqParams = new Dictionary<string, object>();

		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				LomResponse<User> response = JsonConvert.DeserializeObject<LomResponse<User>>(webRs.Text);
				callback(response);
			}
		};
	}

	/// <summary>
	/// Starts a quest, handled the same way as home: the unchecked response goes straight to the
	/// caller.
	/// </summary>
	public static WebTransaction start(Action<LomResponse<User>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/quest/start";
		
		Dictionary<string,object> rqParams = new Dictionary<string, object>();

		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				LomResponse<User> response = JsonConvert.DeserializeObject<LomResponse<User>>(webRs.Text);
				callback(response);
			}
		};
	}

	/// <summary>
	/// Attacks the player with the given id and delivers the battle result with both sides
	/// organized.
	/// </summary>
	public static WebTransaction attack(int attackPlayerId, Action<BattleResult> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/quest/attack";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", attackPlayerId);

		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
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
	/// Uses a stamina bottle. A successful request reports true when the status is 0.
	/// </summary>
	public static WebTransaction useStaminaBottle(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/quest/usb";
		Dictionary<String,object> rqParams = new Dictionary<string, object> ();

		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<bool> response = JsonConvert.DeserializeObject<LomResponse<bool>>(webRs.Text);
					callback(response.status == 0);
				}
			}

		};
	}

	/// <summary>
	/// Buys and uses a stamina bottle in one request, with the same status-0 rule.
	/// </summary>
	public static WebTransaction buyAndUseStaminaBottle(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/quest/buy-use-stamina";
		Dictionary<String,object> rqParams = new Dictionary<string, object> ();

		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<bool> response = JsonConvert.DeserializeObject<LomResponse<bool>>(webRs.Text);
					callback(response.status == 0);
				}
			}
			
		};
	}

}
