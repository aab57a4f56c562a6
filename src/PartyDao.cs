/*
 * Builds party transactions: loading the player's own parties, loading another user's parties, and
 * saving the current party layout. The save method reads the session's PartyInfo for the active
 * quest mode and turns its card slots into a JSON id grid when the transaction is built. Its
 * callback later copies the server's recomputed atk and hp back onto that same captured PartyInfo
 * and its parties.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

public class PartyDao
{
	/// <summary>
	/// Loads the player's parties. The callback hands the raw response text to
	/// PartyUtils.initPartyCards for the Main quest mode, with no status check and no caller
	/// callback.
	/// </summary>
	public static WebTransaction myPartiesWebTransaction()
	{
		WebTransaction trans = new WebTransaction ();
		WebRQ rq = new WebRQ ();
		rq.Url = "/party/my-parties";
		trans.webRQ = rq;
		trans.rqParams = new Dictionary<string, object> ();
		trans.callback = delegate(WebRS webRs) {
			PartyUtils.initPartyCards(webRs.Text, QuestMode.Main);
		};
		return trans;
	}

	/// <summary>
	/// Loads the parties of the given user id and parses them with PartyUtils.PartyInfoFromJson.
	/// </summary>
	public static WebTransaction userPartiesWebTransaction(int userId, Action<PartyInfo> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/party/user-parties.action";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", userId);
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					PartyInfo partyInfo = PartyUtils.PartyInfoFromJson(webRs.Text);
					callback(partyInfo);
				}
			}
		};
	}

	/// <summary>
	/// The card layout is captured now, while the transaction is built, so edits made before it is
	/// sent are not included.
	/// </summary>
	public static WebTransaction savePartiesWebTransaction(Action callback)
	{
		WebRQ rq = new WebRQ();
		rq.Method = WebRQ.HttpMethod.Post;
		rq.Url = "/party/edit";
		rq.AddParamKey ("partyType");

		GameUserSession session = GameUserSession.Instance;
		QuestMode questMode = session.sessionUser.questMode;

		PartyInfo partyInfo = session.partyInfoData [questMode];

		// One inner list per party, holding one id per slot, in slot order.
		List<List<int>> postArray = new List<List<int>> ();
		Party[] parties = partyInfo.parties;
		foreach (Party party in parties)
		{
			List<int> cardIds = new List<int>();
			foreach(Card card in party.partyCards)
			{
				if (card != null)
				{
					cardIds.Add(card.id);
				}
				else
				{
					// Empty slots are encoded as -1, which keeps slot positions intact. For
					// example, card 12, an empty slot and card 7 become [12,-1,7].
					cardIds.Add (-1);
				}
			}
			
			postArray.Add(cardIds);
		}

		string json = JsonConvert.SerializeObject (postArray);

		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("partyType", (int)questMode);
		// The JSON grid is sent under WebRQ.DEFAULT_KEY, next to the partyType, which is the quest
		// mode cast to int.
		rqParams.Add (WebRQ.DEFAULT_KEY, json);
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					PartyInfo updatedInfo = JsonConvert.DeserializeObject<PartyInfo>(webRs.Text);
					partyInfo.atk = updatedInfo.atk;
					partyInfo.hp = updatedInfo.hp;

					Party[] newParties = updatedInfo.parties;
					// Exactly the first three parties are updated by index. Both the local and the
					// returned arrays must hold at least three entries, and both must be in the
					// same order.
					for (int i=0; i<3; i++)
					{
						Party newParty = newParties[i];
						// Writes into the same Party objects as the session's PartyInfo, so the
						// session sees the new stats without being replaced, and the cards stay
						// untouched.
						Party oldParty = parties[i];
						oldParty.atk = newParty.atk;
						oldParty.hp = newParty.hp;
						oldParty.fullHp = newParty.fullHp;
					}
					


					callback();
				}
			}
		};
	}
}
