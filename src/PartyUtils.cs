/*
 * Loads party layouts for a quest mode from JSON into the session, resolving card ids to the
 * session's Card objects, and recomputes party totals from card stats. initPartyCards stores the
 * parsed parties, fills each party's slots, then refreshes the card caches and the party totals in
 * that order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class PartyUtils
{
	public PartyUtils ()
	{
	}

	/// <summary>
	/// Each party's hp and fullHp are both reset to the card sum, so any damage taken is discarded;
	/// food is only totaled for the whole set. Null parties and empty slots are skipped.
	/// </summary>
	public static void refreshPartyStatus(QuestMode questMode) {
		var gameSession = GameUserSession.Instance;
		var partyInfo = gameSession.partyInfoData [questMode];

		int partyInfoHp = 0;
		int partyInfoAtk = 0;
		int partyInfoFood = 0;
		foreach (var party in partyInfo.parties) {
			if (party == null) {
				continue;
			}
			int partyHp = 0;
			int partyAtk = 0;
			int partyFood = 0;
			foreach (var card in party.partyCards) {
				if (card == null) {
					continue;
				}
				partyHp += card.hp;
				partyAtk += card.atk;
				partyFood += card.food;
			}
			party.hp = partyHp;
			party.fullHp = partyHp;
			party.atk = partyAtk;
			partyInfoHp += partyHp;
			partyInfoAtk += partyAtk;
			partyInfoFood += partyFood;
		}
		partyInfo.hp = partyInfoHp;
		partyInfo.atk = partyInfoAtk;
		partyInfo.food = partyInfoFood;
	}

	/// <summary>
	/// Expects four slots per party; empty slots join as empty fields, as in 12,,7,.
	/// </summary>
	public static void printParty() {
		var sessionUser = GameUserSession.Instance.sessionUser;
		var partyInfo = GameUserSession.Instance.partyInfoData [sessionUser.questMode];
		if (partyInfo == null) {
			return;
		}
		var partyString = string.Empty;
		foreach (var party in partyInfo.parties) {
			var cards = party.partyCards;
			var cardIds = new string[4];
			for (int i = 0; i < 4; i ++) {
				var card = cards[i];
				if (card != null) {
					cardIds[i] = card.id.ToString();
				}
			}
			partyString += string.Join(",", cardIds);
			partyString += "\n";
		}
		UnityEngine.MonoBehaviour.print ("Party:" + partyString);
	}

	public static void initPartyCards(string partyInfoJson, QuestMode questMode) {
		var gameSession = GameUserSession.Instance;
		initPartyCards (gameSession.cardsData[questMode], partyInfoJson, questMode);
	}

	public static void initPartyCards(ICollection<Card> sourceCards, string partyInfoJson, QuestMode questMode) {
		var gameSession = GameUserSession.Instance;

		var partyInfo = JsonConvert.DeserializeObject<PartyInfo>(partyInfoJson);
		// Removing before Add avoids the duplicate key exception on reload.
		gameSession.partyInfoData.Remove (questMode);
		gameSession.partyInfoData.Add(questMode, partyInfo);

		foreach (var party in partyInfo.parties) {
			if (party.fullHp == 0) {
				party.fullHp = party.hp;
			}
			var cardIds = party.cards;
			var cards = new Card[cardIds.Count];
			party.partyCards = cards;
			for (int cardsIndex = 0; cardsIndex < cardIds.Count; cardsIndex ++) {
				int cardId = cardIds [cardsIndex];
				// -1 marks an empty slot. Other ids are matched by linear search; an id with no
				// match leaves the slot null, and duplicate ids keep the last match.
				if (cardId == -1) {
					cards [cardsIndex] = null;
				} else {
					foreach (var card in sourceCards) {
						if (cardId == card.id) {
							cards [cardsIndex] = card;
						}
					}
				}
			}
		}
		// refreshUserCards must follow slot resolution because separatePartyCards reads
		// partyCards.
		CardUtils.refreshUserCards (questMode);
		PartyUtils.refreshPartyStatus (questMode);
	}

	public static PartyInfo PartyInfoFromJson(string partyInfoJson) {
		var partyInfo = JsonConvert.DeserializeObject<PartyInfo>(partyInfoJson);
		return OrganizePartyInfo (partyInfo);
	}

	public static PartyInfo OrganizePartyInfo(PartyInfo partyInfo) {
		foreach (Party party in partyInfo.parties) {
			OrganizeParty (party);
		}
		return partyInfo;
	}

	/// <summary>
	/// Copies each grid's card into partyCards, then drops partyGrids, so it runs once per party: a
	/// second call finds partyGrids null.
	/// </summary>
	public static void OrganizeParty(Party party) {
		if (party.fullHp == 0) {
			party.fullHp = party.hp;
		}
		PartyGrid[] partyGrids = party.partyGrids;
		Card[] cards = new Card[partyGrids.Length];
		party.partyCards = cards;
		for (int i = 0; i < partyGrids.Length; i++) {
			PartyGrid partyGrid = partyGrids[i];
			Card card = partyGrid.card;
			cards[i] = card;
		}
		party.partyGrids = null;
	}
}
