/*
 * Holds one card position and its frame, either in the scrolling list or in the evolution grid,
 * where grid slots carry the Player tag. Dropping a card dragged from an untagged slot onto a grid
 * slot swaps the two slots' contents, rebuilds a large frame here and sends any card that was
 * already here back to the list. It then raises HasChanged on the nearest IEvoCardHasChanged up
 * the hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class EvoCardSlot : MonoBehaviour, IDropHandler {
	
	public ScrollRect scrollRect;
	public int slotNum;
	public bool isInScrollRect;
	public BaseSceneController controller;
	public EvoCardChangeHandler cardChangeHandler;

	private CardFrame cardFrame;
	private Card card;
	
	public GameObject slotGrid {
		get {
			// The first child is the container that frames are built into; OnDrop moves it to the
			// other slot.
			return this.transform.GetChild(0).gameObject;
		}
	}

	public Card Card {
		get {return this.card;}
		set {this.card = value; }
	}


	public CardFrame CardFrame {
		get {return this.cardFrame;}
		set {this.cardFrame = value; }
	}
	
	public void OnDrop(PointerEventData eventData) {

		if (this.tag == "Player" && EvoCardDragHandler.itemBeingDragged != null) {

			GameObject beingDraggedObject = EvoCardDragHandler.itemBeingDragged;
			Transform beingDraggedObjectParentTrans = beingDraggedObject.transform.parent;

			if (beingDraggedObjectParentTrans.tag != "Player") {
				
				EvoCardSlot beingDraggedSlot = beingDraggedObjectParentTrans.GetComponent <EvoCardSlot>();

				// Locked cards stay in the list and an alert is shown instead.
				if (!beingDraggedSlot.Card.locked) {
					//change parent within the same zone
					beingDraggedObject.transform.SetParent(transform);
					// The dragged object and this slot's container trade parents before Card and
					// CardFrame are swapped to match.
					this.slotGrid.transform.SetParent(beingDraggedObjectParentTrans);

					//change Card & CardFrame
					Card tmpCard = this.Card;
					this.Card = beingDraggedSlot.Card;
					beingDraggedSlot.Card = tmpCard;

					CardFrame tmpCardFrame = this.CardFrame;
					this.CardFrame = beingDraggedSlot.CardFrame;
					beingDraggedSlot.CardFrame = tmpCardFrame;
					
					this.ChangeCardType(beingDraggedSlot);
					
					ExecuteEvents.ExecuteHierarchy<IEvoCardHasChanged>(gameObject, null, (x,y)=> {
						x.HasChanged(this.card, beingDraggedSlot.slotNum, this.slotNum);
					});
				} else {
					controller.Alert("该卡片已被锁定，请解锁再进化！");
				}
			}
		}
	}

	private void ChangeCardType(EvoCardSlot inScrollRectSLot) {
		// Replaces the small frame that arrived with the card by a 146 by 219 frame in this slot's
		// container.
		Card selectedCard = this.Card;
		
		// Destroy current card frame
		if (this.CardFrame != null) {
			Destroy (this.CardFrame.gameObject);
		}
		
		// Create card frame
		this.CardFrame = CardFrame.Builder ()
			.setController(this.controller)
			.setContainer (this.slotGrid)
			.setX (73.0f)
			.setY (112.5f)
			.setWidth (146.0f)
			.setHeight (219.0f)
			.setCard (selectedCard)
			.build();

		// After the swap the list slot holds this slot's former card; if there was one, it gets a
		// new list slot, the old slot is emptied and removed by CleanEmptySlot, and the list is
		// re-sorted.
		Card inScrollRectCard = inScrollRectSLot.Card;

		if (inScrollRectCard != null) {
			Destroy (inScrollRectSLot.CardFrame.gameObject);
			inScrollRectSLot.CardFrame = null;
			inScrollRectSLot.Card = null;
			this.cardChangeHandler.AddCardToScrollZone(inScrollRectCard);
			this.cardChangeHandler.CleanEmptySlot();
			this.cardChangeHandler.SortSlots();
		} 
	}

}
