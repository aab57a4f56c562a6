/*
 * Slot on the card upgrade screen that holds one card and accepts dropped cards. Only slots tagged
 * "Player" take drops, and only from untagged slots, so cards move from the list into upgrade
 * slots. A drop makes the dragged object and this slot's grid trade parents, exchanges the cards
 * and redraws this slot's card. Any displaced card goes back to the scroll list through the change
 * handler, and HasChanged is then raised up the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class UpgradeCardSlot : MonoBehaviour, IDropHandler
{
	public ScrollRect scrollRect;
	public int slotNum;
	public bool isInScrollRect;

	// card upgrade controller
	public CardUpgradeSceneController controller;
	public UpgradeCardChangeHandler cardChangeHandler;
	private Card card;

	public GameObject slotGrid
	{
		get
		{
			return gameObject.transform.GetChild(0).gameObject;
		}
	}

	public Card Card
	{
		get { return card; }
		set { card = value; }
	}

	public GameObject cardGameObject
	{
		get
		{
			// A slot shows either a full card frame or an avatar; the frame is checked first, and
			// null means the grid is empty.
			var cardFrame = slotGrid.GetComponentInChildren<CardFrame>();
			if (cardFrame != null)
			{
				return cardFrame.gameObject;
			}
			var cardAvatar = slotGrid.GetComponentInChildren<CardAvatar>();
			if (cardAvatar != null)
			{
				return cardAvatar.gameObject;
			}
			return null;
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (this.tag == "Player" && UpgradeCardDragHandler.itemBeingDragged != null)
		{
			DropCardToGrid();
		}			
	}

	public void DropCardToGrid()
	{
		GameObject newItemSelected = UpgradeCardDragHandler.itemBeingDragged;
		Transform oldSlot = newItemSelected.transform.parent;

		if (oldSlot.tag != "Player")
		{
			UpgradeCardSlot beingDraggedSlot = oldSlot.GetComponent<UpgradeCardSlot>();

			// Unlocked cards may go into any upgrade slot.
			if(!beingDraggedSlot.Card.locked || slotNum == 1)  //锁定卡牌只能拖到第一个格子	
			{
				// change card
				newItemSelected.transform.SetParent(gameObject.transform);
				slotGrid.transform.SetParent(oldSlot);
				var tmpCard = Card;
				Card = beingDraggedSlot.Card;// change card on slot
				beingDraggedSlot.Card = tmpCard;// change card on slot
				ChangeCardType(beingDraggedSlot);
				// Raised after the redraw, with this slot's new card, the source slot number and
				// this slot number.
				ExecuteEvents.ExecuteHierarchy<IUpgradeCardHasChanged>(gameObject, null, (x, y) => x.HasChanged(card, beingDraggedSlot.slotNum, slotNum));
			}		
		}
	}

	private void ChangeCardType(UpgradeCardSlot inScrollRectSLot)
	{
		Card tmpCard = card;
		UnityEngine.Object.Destroy(cardGameObject);
		// Slot 1 shows the full frame at 146 by 219, centered at half those sizes; other slots
		// show a 77-wide avatar.
		if (slotNum == 1)
		{
			CardFrame.Builder()
				.setController(controller)
				.setContainer(slotGrid).setX(73f).setY(112.5f)
				.setWidth(146f).setHeight(219f).setCard(tmpCard).build();
		}
		else
		{
			CardAvatar.Create(controller, slotGrid, 38.5f, 38.5f, 77f, 77f, tmpCard);
		}

		// Any card displaced into the list slot is cleared from it and appended as a new list
		// entry. The empty slot is then compacted away and the list re-sorted.
		Card scrollZoneCard = inScrollRectSLot.Card;
		if (scrollZoneCard != null)
		{
			UnityEngine.Object.Destroy(inScrollRectSLot.cardGameObject);
			inScrollRectSLot.Card = null;

			cardChangeHandler.AddCardToScrollZone(scrollZoneCard);
			cardChangeHandler.CleanEmptySlot();
			cardChangeHandler.SortSlots();
		}
	}
}
