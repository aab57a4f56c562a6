/*
 * Keeps the scrollable list of evolution candidates in step with the evolution grid, laying slots
 * out three per row and reacting to drag results reported through HasChanged. Placing a card in
 * the grid records its template, removes the emptied list slot, hides every card of another
 * template and sorts the rest by price. Returning a card re-adds it as a new slot, and once no
 * other card is left in the main slots, the hidden cards come back. slots, itemRow and
 * unmatchFilterCards are shared by every method and must stay aligned with the rows attached to
 * the scroll zone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class EvoCardChangeHandler : MonoBehaviour, IEvoCardHasChanged
{

	public ScrollZone scrollZone;
	public CardEvolutionSceneController controller;

	private GameObject itemRow;
	private CardTemplate cardTemplate;
	/// <summary>
	/// Kept in display order: index i sits in row i / 3 at column i % 3, and SortSlots and
	/// CleanEmptySlot move GameObjects so this stays true.
	/// </summary>
	private List<EvoCardSlot> slots = new List <EvoCardSlot>();
	/// <summary>
	/// Cards hidden by FilterEvoCards; their slots are destroyed, and ClearFilter creates fresh
	/// slots for them.
	/// </summary>
	private List<Card> unmatchFilterCards = new List <Card>();
	
	public void HasChanged(Card cardBeingDrag, int fromSlotNumer, int toSlotdNumer) {

		if (fromSlotNumer == 0) { //add card to card slot

			// Slot numbers reach the controller minus one, so grid slot 1 becomes index 0.
			controller.onGridCardsChange(toSlotdNumer - 1, cardBeingDrag, GridChangeAction.Add);

			cardTemplate = cardBeingDrag.cardTemplate;

			// The list slot the card came from had its Card cleared during the drop, so it is
			// removed here before filtering and sorting read every slot's Card.
			CleanEmptySlot ();

			FilterEvoCards ();
			SortSlots (SortField.Price, true);
			
		} else { //return card to scroll zone

			controller.onGridCardsChange(fromSlotNumer - 1, cardBeingDrag, GridChangeAction.Remove);
			
			AddCardToScrollZone (cardBeingDrag);
			
			bool emptyEvoSlot = true;
			// A main slot still holding the card being returned does not count, so the filter is
			// lifted as soon as no other card is left.
			foreach (var mainCardSlot in controller.mainCardSlots) {
				Card card = mainCardSlot.Card;
				if (card != null && card.id != cardBeingDrag.id) {
					emptyEvoSlot = false;
					break;
				}
			}
			
			if (emptyEvoSlot) {
				cardTemplate = null;
				ClearFilter ();
			}
			SortSlots (SortField.Price, true);
		}
	}

	public void AddCardToScrollZone(Card card) {

		//row setting
		int cardCount = this.slots.Count;
		// A new row starts whenever the count is a multiple of three; x is 55 + column * 115, so
		// columns land at 55, 170 and 285 inside the 340-wide row.
		if (cardCount % 3 == 0) {
			this.itemRow = new GameObject ("itemRow");
			RectTransform rectTransform = this.itemRow.AddComponent <RectTransform> ();
			rectTransform.sizeDelta = new Vector2 (340f, 175f);
			this.scrollZone.attachRow (this.itemRow);
		}

		//card setting
		EvoCardSlot cardSlot = this.CreateCardFrameSlot (this.itemRow, 55 + (cardCount % 3) * 115, 87.5f);
		this.slots.Add (cardSlot);

		// scrollRect lets vertical drags that start on this slot scroll the list, and
		// isInScrollRect tells the drag handler this is a list slot.
		cardSlot.scrollRect = this.scrollZone.gameObject.GetComponentInChildren<ScrollRect> ();
		cardSlot.isInScrollRect = true;
		cardSlot.controller = this.controller;
		cardSlot.cardChangeHandler = this;
		cardSlot.Card = card;
		CardFrame cardFrame = CardFrame.Builder ()
			.setController(controller)
			.setContainer (cardSlot.slotGrid)
			.setX (55.0f)
			.setY (82.5f)
			.setWidth (110.0f)
			.setHeight (165.0f)
			.setCard (card)
			.setUseSmallImage(true)
			.build();
		// for deposite card
		cardFrame.depositable = true;
		// set callback for deposite card
		cardFrame.callback = (bool removed) => {
			// Runs when the card is deposited: the card leaves the session's card data for the
			// current quest mode, the slot's first child is destroyed and its Card cleared, so
			// CleanEmptySlot removes the slot and closes the gap before the list is re-sorted.
			GameUserSession gameUserSession = GameUserSession.Instance;
			QuestMode questMode = gameUserSession.sessionUser.questMode;
			gameUserSession.cardsData[questMode].Remove(cardSlot.Card);
			CardUtils.refreshUserCards(questMode);
			
			cardSlot.Card = null;
			Destroy (cardSlot.transform.GetChild(0).gameObject);
			CleanEmptySlot();
			SortSlots();
		};

		cardSlot.CardFrame = cardFrame;
	}


	private EvoCardSlot CreateCardFrameSlot(GameObject container, float x, float y) {
		GameObject cardSlot = (GameObject)Instantiate(Resources.Load("Prefabs/cardevo/CardEvoFrameSlot"));
		cardSlot.transform.SetParent (container.transform);
		cardSlot.GetComponent <RectTransform>().anchoredPosition = new Vector2(x, y);
		return cardSlot.GetComponent <EvoCardSlot>();
	}

	public void CleanEmptySlot() {
		// Only the first slot with no card is removed per call, so two empty slots need two calls.
		for (int i = 0; i < this.slots.Count; ++i) {
			EvoCardSlot slot = this.slots[i];

			if (slot.Card == null) {

				// Walking from the end, each later slot takes the parent and position of the one
				// before it, which has not moved yet; with five slots and index 1 empty, slot 4
				// goes to 3's place, 3 to 2's and 2 to 1's.
				for (int j = this.slots.Count - 1; j > i; --j) {

					EvoCardSlot slotThatPutInFront = this.slots[j-1];
					Transform parent = slotThatPutInFront.transform.parent;
					Vector2 anchoredPosition = slotThatPutInFront.GetComponent <RectTransform>().anchoredPosition;

					EvoCardSlot slotThatMoveToFront = this.slots[j];
					slotThatMoveToFront.transform.SetParent (parent);
					slotThatMoveToFront.GetComponent <RectTransform>().anchoredPosition = anchoredPosition;
				}

				this.slots.RemoveAt (i);
				Destroy (slot.gameObject);

				// A count that is a multiple of three means the last row is now empty; otherwise
				// itemRow becomes row ceil(count / 3), e.g. 4 slots give row 2, so the next
				// AddCardToScrollZone fills it.
				if (this.slots.Count % 3 == 0) {
					this.scrollZone.detachLastRow ();
					this.itemRow = null;
				} else {
					int lastRowNum = (int)Math.Ceiling (this.slots.Count / 3.0f);
					this.itemRow = this.scrollZone.getRow (lastRowNum);
				}

				break;
			}
		}
	}

	public void CleanAllSlot() {
		this.unmatchFilterCards.Clear ();
		
		this.slots.Clear ();
		
		// Detaches one row fewer than the zone has attached, leaving one row in place.
		int rowCount = scrollZone.AttachedRows.Count - 1;
		for (int i = rowCount - 1; i >= 0; --i) {
			this.scrollZone.detachLastRow ();
		}
		this.itemRow = null;
	}

	public void FilterEvoCards() {

		// Sorting by EvoFilter first moves every slot matching cardTemplate to the front, so the
		// removed slots are all at the tail and the kept ones stay in their rows. cardTemplate
		// must be set, as HasChanged does before calling this.
		this.SortSlots (SortField.EvoFilter, true);

		this.slots.RemoveAll(slot =>  {
			if (cardTemplate.id != slot.Card.cardTemplate.id) {
				this.unmatchFilterCards.Add (slot.Card);
				Destroy (slot.gameObject);
				return true;
			}
			return false;
		});

		// Attached rows minus one are compared with ceil(slots / 3); with 7 slots in 3 rows and 2
		// matches, 1 row is needed and 2 are detached.
		int cardSlotCount = scrollZone.AttachedRows.Count - 1;
		int i = 0;
		int cardTotalCount = (int)Math.Ceiling (this.slots.Count / 3.0);
		while (i < cardSlotCount - cardTotalCount) {
			this.scrollZone.detachLastRow ();
			i++;
		}

		if (slots.Count % 3 == 0) {
			this.itemRow = null;
		} else {
			int lastRowNum = (int)Math.Ceiling (this.slots.Count / 3.0f);
			this.itemRow = this.scrollZone.getRow (lastRowNum);
		}
	}

	public void ClearFilter() {
		// Each hidden card gets a new slot appended at the end; the list is cleared afterwards so
		// no card is added twice.
		foreach (var card in this.unmatchFilterCards) {
			this.AddCardToScrollZone (card);
		}
		this.unmatchFilterCards.Clear ();
	}

	public void SortSlots() {
		SortSlots (SortField.Price, true);
	}
	
	public void SortSlots(SortField sortField, bool isDesc) {

		// Selection sort: for each position it scans the later slots for the one that belongs
		// first and swaps it in. With Price and isDesc the highest price wins, so prices 3, 9, 5
		// become 9, 3, 5 and then 9, 5, 3.
		for (int size = 0; size < this.slots.Count; ++size) {
			
			EvoCardSlot bigSlot = this.slots[size];
			int bigSlotIndex = size;
			
			for (int nextSize = size + 1; nextSize < this.slots.Count; ++nextSize) {
				EvoCardSlot nextSlot = this.slots[nextSize];

				bool shouldChange = false;
				switch (sortField) {
				case SortField.Price:
					shouldChange = bigSlot.Card.price < nextSlot.Card.price;
					break;
				case SortField.PartyContain:
					shouldChange = CardUtils.getPartycards().Contains(bigSlot.Card).CompareTo(CardUtils.getPartycards().Contains(nextSlot.Card)) > 0;
					break;
				case SortField.EvoFilter:
					// A bool compares greater when true, so a mismatching slot yields to a
					// matching one, putting cards of cardTemplate first.
					shouldChange = (cardTemplate.id != bigSlot.Card.cardTemplate.id).CompareTo(cardTemplate.id != nextSlot.Card.cardTemplate.id) > 0;
					break;
				}
							
				// Ascending order is the negation, so equal keys also make the later slot the
				// pick.
				shouldChange = isDesc ? shouldChange : !shouldChange;
				if (shouldChange) {
					bigSlot = nextSlot;
					bigSlotIndex = nextSize;
				}

			}

			// Besides the list entries, the two GameObjects trade parents and anchored positions
			// so the on-screen order follows the list.
			if (bigSlotIndex != size) {

				EvoCardSlot switchSlotBuffer = this.slots[size];
				this.slots[bigSlotIndex] = this.slots[size];
				this.slots[size] = bigSlot;

				Transform parent = bigSlot.transform.parent;
				Vector2 anchoredPosition = bigSlot.GetComponent <RectTransform>().anchoredPosition;

				Transform bigSlotBuffer = switchSlotBuffer.transform;
				bigSlot.transform.SetParent(switchSlotBuffer.transform.parent);
				bigSlot.GetComponent <RectTransform>().anchoredPosition = switchSlotBuffer.GetComponent <RectTransform>().anchoredPosition;

				bigSlotBuffer.SetParent(parent);
				bigSlotBuffer.GetComponent <RectTransform>().anchoredPosition = anchoredPosition;

			}
		}
	}
}
