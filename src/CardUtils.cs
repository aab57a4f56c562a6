/*
 * Caches the session's cards per quest mode: grouped by template id, filtered to evolution
 * candidates, and split into party and non-party lists, plus a template registry. init must run
 * first to create empty buckets for every QuestMode; refreshUserCards then rebuilds the caches
 * from the session card list in a fixed order. The remaining methods are level, cost and stat
 * formulas.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class CardUtils
{
	private static readonly Dictionary<int, CardTemplate> cardTemplates = new Dictionary<int, CardTemplate>();
	private static readonly Dictionary<QuestMode, Dictionary<int, List<Card>>> userCardsData = new Dictionary<QuestMode, Dictionary<int, List<Card>>>();
	private static readonly Dictionary<QuestMode, List<Card>> evoCardsData = new Dictionary<QuestMode, List<Card>> ();
	private static readonly Dictionary<QuestMode, List<Card>> partyCardsData = new Dictionary<QuestMode, List<Card>> ();
	private static readonly Dictionary<QuestMode, List<Card>> nonPartyCardsData = new Dictionary<QuestMode, List<Card>> ();

	public CardUtils ()
	{
	}

	/// <summary>
	/// Creates one empty bucket per QuestMode value; the lookups in this class throw
	/// KeyNotFoundException for a mode without one, so call this first.
	/// </summary>
	public static void init() {
		cardTemplates.Clear ();
		userCardsData.Clear ();
		evoCardsData.Clear ();
		partyCardsData.Clear ();
		nonPartyCardsData.Clear ();

		foreach (QuestMode questMode in Enum.GetValues(typeof(QuestMode))) {
			var questUserCardsData = new Dictionary<int, List<Card>> ();
			userCardsData.Add (questMode, questUserCardsData);
			var questEvoCardsData = new List<Card> ();
			evoCardsData.Add (questMode, questEvoCardsData);
			var questPartyCardsData = new List<Card> ();
			partyCardsData.Add (questMode, questPartyCardsData);
			var questNonPartyCardsData = new List<Card> ();
			nonPartyCardsData.Add (questMode, questNonPartyCardsData);
		}
	}

	/// <summary>
	/// In-party ids are template ids, not card ids. A session card counts as non-party when
	/// List.Contains finds no match among the gathered party cards; null slots are skipped.
	/// </summary>
	public static void separatePartyCards(QuestMode questMode) {
		var gameSession = GameUserSession.Instance;

		var partyCards = partyCardsData[questMode];
		partyCards.Clear ();
		var nonPartyCards = nonPartyCardsData [questMode];
		nonPartyCards.Clear ();

		var parties = gameSession.partyInfoData [questMode].parties;
		var inPartyCardIds = gameSession.inPartyCardsData [questMode];
		inPartyCardIds.Clear ();
		foreach (var party in parties) {
			foreach (var card in party.partyCards) {
				if (card == null) {
					continue;
				}
				partyCards.Add (card);
				inPartyCardIds.Add (card.cardTemplate.id);
			}
		}

		var cards = gameSession.cardsData[questMode];
		foreach (var card in cards) {
			if (!partyCards.Contains (card)) {
				nonPartyCards.Add (card);
			}
		}
	}
	
	/// <summary>
	/// Dictionary.Add throws for an id already registered, until init clears the registry.
	/// </summary>
	public static void addCardTemplate(CardTemplate cardTemplate) {
		cardTemplates.Add (cardTemplate.id, cardTemplate);
	}

	/// <summary>
	/// Order matters: refreshEvoCards reads the fresh grouping, and separatePartyCards needs the
	/// parties' partyCards, which PartyUtils.initPartyCards fills before calling this.
	/// </summary>
	public static void refreshUserCards(QuestMode questMode) {
		userCardsData [questMode].Clear ();
		var cards = GameUserSession.Instance.cardsData [questMode];
		foreach (var card in cards) {
			addUserCard(card, questMode);
		}
		refreshEvoCards (questMode);
		separatePartyCards (questMode);
	}

	public static List<Card> getPartycards () {
		return partyCardsData [GameUserSession.Instance.sessionUser.questMode];
	}

	public static List<Card> getNonPartyCards () {
		return nonPartyCardsData [GameUserSession.Instance.sessionUser.questMode];
	}

	/// <summary>
	/// Files the card under the mode being refreshed.
	/// </summary>
	private static void addUserCard(Card card, QuestMode questMode) {
		int templateId = card.cardTemplate.id;
		var questUserCardsData = userCardsData [questMode];
		if (!questUserCardsData.ContainsKey (templateId)) {
			var templateCards = new List<Card> ();
			questUserCardsData.Add (templateId, templateCards);
		}
		var cards = questUserCardsData [templateId];
		cards.Add (card);
	}

	private static void refreshEvoCards(QuestMode questMode) {
		var evoCards = evoCardsData[questMode];
		var questUserCardsData = userCardsData [questMode];
		evoCards.Clear();
		foreach (var cards in questUserCardsData.Values) {
			if (cards.Count > 1) {
				var filterredCards = new List<Card>(cards.Count);
				foreach (var card in cards) {
					if (getMaxEvoTier(card) > card.tier) {
						filterredCards.Add(card);
					}
				}
				// A template group qualifies only when at least two of its cards sit below their
				// max evo tier, and then only those cards are added.
				if (filterredCards.Count > 1) {
					evoCards.AddRange(filterredCards);
				}
			}
		}
	}

	public static Dictionary<int, List<Card>> getUsercards() {
		return userCardsData [GameUserSession.Instance.sessionUser.questMode];
	}

	public static List<Card> getUsercardsByTemplateId(int templateId) {
		return userCardsData[GameUserSession.Instance.sessionUser.questMode][templateId];
	}

	public static List<Card> getEvocards() {
		return evoCardsData [GameUserSession.Instance.sessionUser.questMode];
	}

	/// <summary>
	/// A zero baseExp falls back to 100 per star: star 3 gives 300.
	/// </summary>
	public static int getBaseExp (Card card) {
		if (card.baseExp == 0) {
			return card.star * 100;
		}
		return card.baseExp;
	}

	/// <summary>
	/// Ten levels per star plus ten per tier above 1: star 3 at tier 2 gives 30 + 10 = 40.
	/// </summary>
	public static int getMaxLevel(Card card) {
		return card.star * 10 + (card.tier - 1) * 10;
	}
	
	/// <summary>
	/// Integer division: stars 3 and 4 both give 3, star 5 gives 4.
	/// </summary>
	public static int getMaxEvoTier (Card card) {
		return (card.star + 1) / 2 + 1;
	}
	
	/// <summary>
	/// cards[0] costs 50 per level; each non-null material adds 50 + 25 per star. Level 10 plus one
	/// 2-star material gives 500 + 100 = 600.
	/// </summary>
	public static int getUpgradeCost(Card[] cards)
	{
		Card theCard = cards [0];
		int cost = 50 * theCard.level;
		int charMaterialCost = cost;
		for (int i = 1; i < cards.Length; i ++) {
			Card card = cards[i];
			if (card != null) {
				charMaterialCost += 50 + card.star * 25;
			}
		}
		return charMaterialCost;
	}

	/// <summary>
	/// Star 3 with levels 10 and 5 gives 400 + 450 + 200 = 1050.
	/// </summary>
	public static int getEvoCost(Card card1, Card card2) {
		int baseCost = (int) (100 * Math.Pow(2, card1.star - 1));
		return baseCost + 50 * (card1.level - 1) + 50 * (card2.level - 1);
	}

	/// <summary>
	/// Recomputes the level from total exp rather than stepping up from the current level, and
	/// changes the card in place.
	/// </summary>
	public static void mockUpgrade(Card card) {
		int exp = card.exp;
		int level = card.level;
		int maxLevel = getMaxLevel (card);
		int newLevel = 1;
		int sumExp = 0;
		// Level i to i+1 needs truncated 100 * 1.065^i exp, summed: thresholds 106, 219, 339. Exp
		// 250 passes two of them and gives level 3; at the cap exp is clamped to the sum.
		for (int i = 1; i < maxLevel; i ++) {
			sumExp += (int) (100 * Math.Pow(1.065, i));
			if (exp >= sumExp) {
				newLevel = i + 1;
			} else {
				break;
			}
		}
		card.level = newLevel;
		if (newLevel == maxLevel) {
			card.exp = sumExp;
		}

		// HP grows 1.015 per gained level, truncated, and attack is scaled by the same ratio
		// rounded to six places: HP 1000 and atk 200 up two levels become 1030 and 206.
		if (level != card.level) {
			int grow = card.level - level;
			int cardHp = card.hp;
			int cardAtk = card.atk;
			int newCardHp = (int)(card.hp * Math.Pow(1.015, grow));
			decimal newCardHpD = newCardHp;
			decimal cardAtkD = cardAtk;
			decimal cardHpD = cardHp;
			decimal newHpAtkRate = Math.Round(newCardHpD / cardHpD, 6, MidpointRounding.AwayFromZero);
			int newCardAtk = (int)(newHpAtkRate * cardAtkD);
			card.hp = newCardHp;
			card.atk = newCardAtk;
		}

	}
	
	/// <summary>
	/// Progress within the current level on the same thresholds: exp 250 sits between 219 and 339,
	/// so (250 - 219) / 120 * 100 gives 25.
	/// </summary>
	public static int getLevelXpPercent(Card card) {
		int exp = card.exp;
		int maxLevel = getMaxLevel (card);
		int sumExp = 0;
		int oldLevelExp = 0;
		for (int i = 1; i < maxLevel; i ++) {
			oldLevelExp = (int) (100 * Math.Pow(1.065, i));
			sumExp += oldLevelExp;
			if (exp >= sumExp) {
				continue;
			} else {
				break;
			}
		}
		int lastLevelExp = sumExp - oldLevelExp;
		return (int) ((double) (exp - lastLevelExp) / (double) oldLevelExp * 100.0);
	}

	public static int getEvoPercent(Card card) {
		int maxLevel = getMaxLevel (card);
		int evoPercent = card.level == maxLevel ? 10 : 5;
		return evoPercent;
	}

	/// <summary>
	/// Returns a new Card holding only hp and atk; the higher tier card sets the base, with card2
	/// winning ties.
	/// </summary>
	public static Card mockEvolution(Card card1, Card card2) {
		int templateId = card1.cardTemplate.id;
		var cardTemplate = cardTemplates [templateId];
		var evoCard = card1.tier > card2.tier ? card1 : card2;
		// Template HP 1000 at tier 2 gives 1440; adding 10% of a maxed card1 with 2000 HP and 5%
		// of card2 with 1500 HP gives 1715.
		int cardHpBase = (int)(cardTemplate.hp * Math.Pow(1.2, evoCard.tier));
		int card1MaxLevel = getMaxLevel(card1);
		double card1Percent = card1.level == card1MaxLevel ? 0.1 : 0.05;
		int card1Hp = (int) (card1.hp * card1Percent);
		int card2MaxLevel = getMaxLevel (card2);
		double card2Percent = card2.level == card2MaxLevel ? 0.1 : 0.05;
		int card2Hp = (int) (card2.hp * card2Percent);
		int newTotalHp = cardHpBase + card1Hp + card2Hp;

		/** 减少精度控制的误差 */
		decimal templateAtk = cardTemplate.atk;
		decimal templateHp = cardTemplate.hp;
		decimal newHp = newTotalHp;
		// Attack keeps the template ratio: 300 / 1000 * 1715 = 514.5, truncated to 514.
		int newTotalAtk = (int) (Math.Round(templateAtk / templateHp, 6, MidpointRounding.AwayFromZero) * newHp);
		return new Card () {
			hp = newTotalHp,
			atk = newTotalAtk
		};
	}

	/// <summary>
	/// Only Price orders cards; other fields compare equal, and List.Sort does not keep their
	/// order.
	/// </summary>
	public static void sortCards(List<Card> cards, CardSortField sortField, bool isAsc) {
		cards.Sort ((Card lhCard, Card rhCard) => {
			int result = 0;
			switch (sortField) {
			case CardSortField.Price: {
				result = lhCard.price - rhCard.price;
				break;
			}
			}
			return isAsc ? result : -result;
		});
	}

	/// <summary>
	/// Refills the existing session list in place; the caches stay stale until refreshUserCards
	/// runs.
	/// </summary>
	public static void initSessionCards(string cardsJson, QuestMode questMode) {
		var gameSession = GameUserSession.Instance;

		var cards = gameSession.cardsData [questMode];
		cards.Clear ();
		var cardList = JsonConvert.DeserializeObject<List<Card>>(cardsJson);
		foreach (var card in cardList) {
			cards.Add (card);
		}
	}
}
