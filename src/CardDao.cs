/*
 * Builds WebTransactions for card calls: loading the player's cards into the session, summoning,
 * buying coin, template and combo lookups, locking, upgrade and evolution. Most send an id under
 * the key id and pass the parsed reply to a caller-supplied callback, while myCardsWebTransaction
 * hands the raw body to CardUtils.initSessionCards instead. Upgrade and evolution switch the
 * request to POST and send the whole id list as one JSON string under WebRQ.DEFAULT_KEY. Callbacks
 * that test StatusCode skip the caller entirely on failure.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
public class CardDao
{
	public static WebTransaction myCardsWebTransaction()
	{
		WebTransaction transaction = new WebTransaction ();
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/my-cards";
		transaction.webRQ = rq;
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		transaction.rqParams = rqParams;
		// No caller callback: the raw text goes to CardUtils with QuestMode.Main, and that call is
		// the only effect of running this transaction.
		transaction.callback = delegate(WebRS webRs) {
			CardUtils.initSessionCards(webRs.Text, QuestMode.Main);
		};
		
		return transaction;
	}
	
	public static WebTransaction summon(int type, Action<List<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/summon";
		rq.AddParamKey ("type");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("type", type);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// No StatusCode check, and only data reaches the caller, so a failed summon shows
				// up as whatever data holds, possibly null.
				var result = JsonConvert.DeserializeObject<LomResponse<List<Card>>>(webRs.Text);

				callback.Invoke(result.data);
			}
		};
	}

	public static WebTransaction buyCoin(int coin, Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/buy-coin";
		rq.AddParamKey ("id");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		// The coin amount is sent under the key id.
		rqParams.Add("id", coin);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					
					callback.Invoke(result.status == 0);
				}
			}
		};
	}

	public static WebTransaction getTemplateCardInfo(int templateId, Action<Card> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/template-info";
		rq.AddParamKey ("id");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("id", templateId);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// Parsed as a bare Card, not inside a LomResponse envelope.
					var result = JsonConvert.DeserializeObject<Card>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}

	public static WebTransaction getCardComboSkills(int templateId, Action<List<ComboSkill>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/combos";
		rq.AddParamKey ("id");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("id", templateId);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<List<ComboSkill>>(webRs.Text);
					// Each combo card's id from the reply is moved into a new CardTemplate, and
					// the card's own id is set to BaseEntity.EMPTY_ID. A card with id 42, for
					// example, ends with cardTemplate.id 42 and id EMPTY_ID. A null cards list
					// would throw here.
					foreach(ComboSkill combo in result)
					{
						foreach(Card card in combo.cards)
						{
							CardTemplate tpId = new CardTemplate();
							tpId.id = card.id;
							card.cardTemplate = tpId;
							card.id = BaseEntity.EMPTY_ID;
						}
					}

					callback.Invoke(result);
				}
			}
		};
	}
	public static WebTransaction toLock(int id, Action<LomResponse<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/lock";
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
					var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
	public static WebTransaction toUnlock(int id, Action<LomResponse<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/unlock";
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
					var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
	public static WebTransaction upgrade(List<int> ids, Action<LomResponse<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/upgrade";
		rq.Method = WebRQ.HttpMethod.Post;
		// The list becomes one JSON array string, e.g. ids 5 and 9 give "[5,9]", sent as a single
		// value under DEFAULT_KEY rather than one key per id.
		string cardIdsValue = JsonConvert.SerializeObject(ids);
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add(WebRQ.DEFAULT_KEY, cardIdsValue);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
	
	public static WebTransaction evolution(List<int> ids, Action<LomResponse<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/card/evo";
		rq.Method = WebRQ.HttpMethod.Post;
		// Same encoding as upgrade: the whole id list is one JSON string under DEFAULT_KEY in a
		// POST.
		string cardIdsValue = JsonConvert.SerializeObject(ids);
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add(WebRQ.DEFAULT_KEY, cardIdsValue);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
}
