/*
 * Keeps the scrollable list of upgrade cards in step with the main slot and the support slots,
 * laying slots out three per row and reacting to drag results reported through HasChanged. Slot 1
 * holds the main card: filling it shows the slot panel, hides every card that is in the party and
 * sorts by price ascending. Emptying it also returns every support card to the list, moves the
 * panel aside, restores hidden cards and sorts by price descending. Filling or emptying a support
 * slot only tidies and re-sorts the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[System.CLSCompliant(false)]
public class UpgradeCardChangeHandler : MonoBehaviour, IUpgradeCardHasChanged
{

	public ScrollZone scrollZone;
	public CardUpgradeSceneController controller;

	private GameObject itemRow;
	private List<UpgradeCardSlot> slots = new List<UpgradeCardSlot>();
    /// <summary>
    /// Exposes the live list, so callers see and can change the same instance.
    /// </summary>
    public List<UpgradeCardSlot> Slots
    {
        get { return this.slots; }
    }
	private List<Card> unmatchFilterCards = new List <Card>();
	
	public void HasChanged(Card cardBeingDrag, int fromSlotNumer, int toSlotdNumer) {

		if (fromSlotNumer == 0) { //add card to card slot

			controller.onGridCardsChange(toSlotdNumer - 1, cardBeingDrag, GridChangeAction.Add);
			
			if (toSlotdNumer == 1) {
				// x 0 brings the slot panel into view; -1000 moves it aside when the main card is
				// removed.
				UiUtils.SetPositionX (controller.slotPanel, 0.0f);

				// An empty slot's null Card would throw in the price comparison, so it is removed
				// before any sorting.
				CleanEmptySlot ();

				FilterUpgradeCards ();

				SortSlots (SortField.Price, false);

			}else {
				CleanEmptySlot ();
				SortSlots (SortField.Price, false);
			}
			
		} else { //return card to scroll zone

			controller.onGridCardsChange(fromSlotNumer - 1, cardBeingDrag, GridChangeAction.Remove);

			AddCardToScrollZone (cardBeingDrag);
			
			
			if (fromSlotNumer == 1) { //remove main card


				// Removing the main card empties the support slots too: each occupied one is
				// reported to the controller, its card re-added to the list and its card object
				// destroyed.
				foreach (var supportCardSlot in controller.supportCardSlots) {
					if (supportCardSlot.Card != null) {
						controller.onGridCardsChange(supportCardSlot.slotNum - 1, cardBeingDrag, GridChangeAction.Remove);
						AddCardToScrollZone (supportCardSlot.Card);
						supportCardSlot.Card = null;
                        Destroy(supportCardSlot.cardGameObject);
                    }
				}

				UiUtils.SetPositionX (controller.slotPanel, -1000.0f);

				ClearFilter ();

				SortSlots (SortField.Price, true);

			}else{
				
				SortSlots (SortField.Price, false);
			}
		}
	}

	public void AddCardToScrollZone(Card card) {
		//row setting
		int cardCount = this.slots.Count;
		// A new row is attached when the count is a multiple of three; columns sit 115 apart from
		// 55, giving x of 55, 170 and 285.
		if (cardCount % 3 == 0) {
			this.itemRow = new GameObject ("itemRow");
			RectTransform rectTransform = this.itemRow.AddComponent <RectTransform> ();
			rectTransform.sizeDelta = new Vector2 (340f, 175f);
			this.scrollZone.attachRow (this.itemRow);
		}

		//card setting
		UpgradeCardSlot cardSlot = this.CreateCardFrameSlot (this.itemRow, 55 + (cardCount % 3) * 115, 87.5f);
		
		this.slots.Add (cardSlot);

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
			// Deposit callback: the card leaves the session's card data for the current quest
			// mode, the slot is emptied and its first child destroyed, then CleanEmptySlot closes
			// the gap before re-sorting.
			GameUserSession gameUserSession = GameUserSession.Instance;
			QuestMode questMode = gameUserSession.sessionUser.questMode;
			gameUserSession.cardsData[questMode].Remove(cardSlot.Card);
			CardUtils.refreshUserCards(questMode);
			cardSlot.Card = null;
			Destroy (cardSlot.gameObject.transform.GetChild(0).gameObject);
			CleanEmptySlot();
			SortSlots();
		};

	}
	
	private UpgradeCardSlot CreateCardFrameSlot(GameObject container, float x, float y) {
		GameObject cardSlot = (GameObject)Instantiate(Resources.Load("Prefabs/cardupgrade/CardUpgradeFrameSlot"));
		
		cardSlot.transform.SetParent (container.transform);
		cardSlot.GetComponent <RectTransform>().anchoredPosition = new Vector2(x, y);
        
        return cardSlot.GetComponent <UpgradeCardSlot>();
	}

	
	public void CleanEmptySlot() {
		// Only the first empty slot is removed; later slots each shift into the previous one's
		// parent and position, walking from the end so every position read is still unmoved.
		for (int i = 0; i < this.slots.Count; ++i) {
			var slot = this.slots [i];
			
			if (slot.Card == null) {

				for (int j = this.slots.Count - 1; j > i; --j) {

					UpgradeCardSlot slotThatPutInFront = this.slots[j-1];
					Transform parent = slotThatPutInFront.transform.parent;
					Vector2 anchoredPosition = slotThatPutInFront.GetComponent <RectTransform>().anchoredPosition;

					UpgradeCardSlot slotThatMoveToFront = this.slots[j];
					slotThatMoveToFront.transform.SetParent (parent);
					slotThatMoveToFront.GetComponent <RectTransform>().anchoredPosition = anchoredPosition;
				
				}
			
				this.slots.RemoveAt (i);
				Destroy (slot.gameObject);

				// A multiple of three leaves the last row empty, so it is detached; otherwise
				// itemRow becomes row ceil(count / 3), e.g. 5 slots give row 2.
				if (this.slots.Count % 3 == 0) {
					scrollZone.detachLastRow ();
					this.itemRow = null;
				} else {
					int lastRowNum = (int)Math.Ceiling (this.slots.Count / 3.0f);
					this.itemRow = scrollZone.getRow (lastRowNum);
				}
				
				break;
			}
		}
	}

	public void FilterUpgradeCards() {

		// PartyContain in descending order puts cards outside the party first, so the party cards
		// removed next all come from the tail.
		SortSlots (SortField.PartyContain, true);

		this.slots.RemoveAll(slot =>  {
			if (CardUtils.getPartycards().Contains(slot.Card)) {
				this.unmatchFilterCards.Add (slot.Card);
				Destroy (slot.gameObject);
				return true;
			}
			return false;
		});

		// Attached rows minus one are compared with the rows the remaining cards need; with 8
		// slots in 3 rows and 4 left, 2 rows are needed and 1 is detached.
		int cardSlotCount = scrollZone.AttachedRows.Count - 1;
		int i = 0;
		int cardTotalCount = (int)Math.Ceiling (this.slots.Count / 3.0);
		while (i < cardSlotCount - cardTotalCount) {
			scrollZone.detachLastRow ();
			i++;
		}
		
		if (slots.Count % 3 == 0) {
			this.itemRow = null;
		} else {
			int lastRowNum = (int)Math.Ceiling (this.slots.Count / 3.0f);
			this.itemRow = scrollZone.getRow (lastRowNum);
		}
	}

	public void ClearFilter() {
		// Each hidden card gets a new slot at the end of the list before the list of hidden cards
		// is emptied.
		foreach (var card in this.unmatchFilterCards) {
			this.AddCardToScrollZone (card);
		}
		this.unmatchFilterCards.Clear ();
	}

	public void SortSlots() {
		SortSlots (SortField.Price, true);
	}

	public void SortSlots(SortField sortField, bool isDesc) {
		
		// Selection sort that swaps list entries and the slots' parents and positions together;
		// with Price and isDesc false, prices 9, 3, 5 become 3, 9, 5 and then 3, 5, 9.
		for (int size = 0; size < this.slots.Count; ++size) {

			UpgradeCardSlot bigSlot = this.slots[size];
			int bigSlotIndex = size;
			
			for (int nextSize = size + 1; nextSize < this.slots.Count; ++nextSize) {
				
				UpgradeCardSlot nextSlot = this.slots[nextSize];

				bool shouldChange = false;
				switch (sortField) {
				case SortField.Price:
					shouldChange = bigSlot.Card.price < nextSlot.Card.price;
					break;
				case SortField.PartyContain:
					// true compares greater than false, so in descending order a party card yields
					// to a card outside the party.
					shouldChange = CardUtils.getPartycards().Contains(bigSlot.Card).CompareTo(CardUtils.getPartycards().Contains(nextSlot.Card)) > 0;
					break;
				}
							
				// Ascending order negates the test, so equal prices also make the later slot the
				// pick.
				shouldChange = isDesc ? shouldChange : !shouldChange;
				if (shouldChange) {
					bigSlot = nextSlot;
					bigSlotIndex = nextSize;
				}
			}

			if (bigSlotIndex != size) {
				UpgradeCardSlot switchSlotBuffer = this.slots[size];
				this.slots[bigSlotIndex] = this.slots[size];
				this.slots[size] = bigSlot;

				Transform parent = bigSlot.transform.parent;
				Vector2 anchoredPosition = bigSlot.GetComponent <RectTransform>().anchoredPosition;

				Transform bigSlotBuffer = switchSlotBuffer.transform;
				bigSlot.transform.SetParent (switchSlotBuffer.transform.parent);
				bigSlot.GetComponent <RectTransform>().anchoredPosition = switchSlotBuffer.GetComponent <RectTransform>().anchoredPosition;

				bigSlotBuffer.SetParent (parent);
				bigSlotBuffer.GetComponent <RectTransform>().anchoredPosition = anchoredPosition;
			}
		}
	}
}
