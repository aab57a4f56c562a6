/*
 * Builds quest task requests: accepting, listing rewards, completing a task or scene, refreshing
 * the current task, and attacking. Refreshing stores the task in the static TASK field shared by
 * all callers. Completing and refreshing take a scene controller and call its SessionExpired on
 * failures.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[CLSCompliant(false)]
public class QuestTaskDao
{
	/// <summary>
	/// Holds the last task loaded by refresh. It stays null until a refresh succeeds with status 0
	/// or 1.
	/// </summary>
	public static QuestTask TASK = null;

	public static WebTransaction accept(Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/task/accept";

		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					//0=success
					callback(response.status == 0);
				}
			}
		};
	}

	/// <summary>
	/// Lists the rewards of a task; the body is read as a bare list, not a wrapped response.
	/// </summary>
	public static WebTransaction getTaskReward(int taskId, Action<List<Reward>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/task-reward/list-json";
		rq.AddParamKey ("taskId");
		
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("taskId", taskId);
		
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					List<Reward> rewards = JsonConvert.DeserializeObject<List<Reward>>(webRs.Text);
					callback(rewards);
				}
			}
		};
	}

	/// <summary>
	/// Completes the current task. Both a failed request and a non-zero status are routed to
	/// controller.SessionExpired, so the callback means success only.
	/// </summary>
	public static WebTransaction complete(BaseSceneController controller, Action callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/task/complete-task";
		
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					if (response.status == 0)
					{
						callback();
					}
					else
					{
						controller.SessionExpired();
					}
				}
				else
				{
					controller.SessionExpired();
				}
			}
		};
	}

	/// <summary>
	/// Refreshes the current task and replaces the shared TASK in either handled case.
	/// </summary>
	public static WebTransaction refresh(BaseSceneController controller, Action<QuestTask> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/msg/get";
		
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<QuestTask> response = JsonConvert.DeserializeObject<LomResponse<QuestTask>>(webRs.Text);

					if (response.status == 0)
					{
						TASK = response.data;
						callback(TASK);
					}
					else if (response.status == 1)
					{
						// Status 1 yields an empty QuestTask rather than null, so callers always
						// get an object. Statuses other than 0 and 1 leave TASK unchanged and skip
						// the callback.
						TASK = new QuestTask();
						callback(TASK);
					}

				}
				else
				{
					controller.SessionExpired();
				}
			}
		};
	}

	/// <summary>
	/// Completes the current scene. The parsed status is not checked, so any successful request
	/// calls back, and a failed request goes to SessionExpired.
	/// </summary>
	public static WebTransaction completeScene(BaseSceneController controller, Action callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/task/complete-scene";
		
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					callback();
				}
				else
				{
					controller.SessionExpired();
				}
			}
		};
	}

	/// <summary>
	/// Attacks the player with the given id and returns the organized battle result; a failed
	/// request ends without a callback.
	/// </summary>
	public static WebTransaction attack(int attackPlayerId, Action<BattleResult> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/task/attack";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", attackPlayerId);
		
		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode != WebRS.STATUS_SUCCESS) return;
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

}
