/*
 * Lets an upgrade card be dragged or used to scroll the list, deciding once at drag start and
 * keeping the choice in a static flag shared by all instances. A mostly vertical drag from a list
 * slot goes to its ScrollRect; otherwise the card follows the pointer. When a drag ends without a
 * drop reparenting the card, a grid card moved right is reported as returned, a list card moved
 * left is sent to the first empty support slot, and anything else snaps back. The drag state is
 * cleared last.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class UpgradeCardDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public static GameObject itemBeingDragged = null;
	/// <summary>
	/// On a 568-pixel-wide screen the factor is 2, so a 30-pixel move counts as 60 against the
	/// thresholds below.
	/// </summary>
	private float scaleFactor = 1136.0f / Screen.width;
	
	private Vector2 startPosition;
	private Vector2 startEventPosition;
	private Transform startParent;
	private static bool shouldScroll;

	public static bool ShouldScroll {
		get { return shouldScroll; }
	}
	
	public void OnBeginDrag(PointerEventData eventData) {
		
		startEventPosition = eventData.position;

		float vOffset = System.Math.Abs(startEventPosition.y - eventData.pressPosition.y);
		float hOffset = System.Math.Abs(startEventPosition.x - eventData.pressPosition.x);

		UpgradeCardSlot currentSlot = GetComponentInParent <UpgradeCardSlot>();

		// Vertical movement must exceed 1.5 times the horizontal to scroll; tagged grid slots and
		// slots without a ScrollRect always drag the card.
		if (transform.parent.tag != "Player" && currentSlot.scrollRect != null && vOffset > hOffset * 1.5){
			shouldScroll = true;
			currentSlot.scrollRect.OnBeginDrag (eventData);
		}
		else {
			shouldScroll = false;

			itemBeingDragged = this.gameObject;
			startPosition = transform.position;
			startParent = transform.parent;
			// While off, pointer events reach the slot beneath the card; it is turned back on when
			// the drag ends.
			GetComponent <CanvasGroup>().blocksRaycasts = false;
		
			startParent.SetAsLastSibling();

			if (currentSlot.scrollRect != null) {
				startParent.parent.SetAsLastSibling();
			}
		}
	}
	public void OnDrag(PointerEventData eventData) {
		if (shouldScroll) {
			UpgradeCardSlot currentSlot = GetComponentInParent <UpgradeCardSlot>();
			currentSlot.scrollRect.OnDrag (eventData);
		} else {
			transform.position = eventData.position * scaleFactor;
		}
	}
	public void OnEndDrag(PointerEventData eventData) {
		UpgradeCardSlot slot = GetComponentInParent <UpgradeCardSlot>();
		if (shouldScroll) {
			slot.scrollRect.OnEndDrag(eventData);
		} else {

			if (transform.parent == startParent) {
				if (!slot.isInScrollRect) {
					// A grid card moved more than 40 scaled units right is reported with target 0,
					// then the slot is emptied and its card object destroyed.
					if ((eventData.position.x - startEventPosition.x) * scaleFactor > 40f && slot.Card != null) {
						
						ExecuteEvents.ExecuteHierarchy<IUpgradeCardHasChanged>(gameObject, null, (x,y)=>x.HasChanged(slot.Card, slot.slotNum, 0));

						slot.Card = null;
                        Destroy(slot.cardGameObject);
                        transform.position = startPosition;
                        
					}else {
						transform.position = startPosition;
					}
				}

				
				if (slot.isInScrollRect) {
					// A list card moved more than 60 scaled units left goes to the grid only if
					// the main slot has a card and a support slot is empty; locked cards raise an
					// alert and snap back.
					if ((startEventPosition.x - eventData.position.x) * scaleFactor > 60f && slot.Card != null && slot.controller.mainCardSlot.Card != null) {
						
						//find an empty support card slot
						UpgradeCardSlot targetSupportCardSlot = null;
						foreach (var supportCardSlot in slot.controller.supportCardSlots) {
							if (supportCardSlot.Card == null) {
								targetSupportCardSlot = supportCardSlot;
								break;
							}
						}
						if (targetSupportCardSlot != null) {
							if (slot.Card.locked) {
								slot.controller.Alert ("该卡片已被锁定，不能被消耗！");
								transform.position = startPosition;
							}
							else {
								targetSupportCardSlot.DropCardToGrid();
							}
						}else {
							transform.position = startPosition;
						}
						

					}else {
						transform.position = startPosition;
					}
				}
			}
		
			// Cleared only after the branches above, so itemBeingDragged still names this card
			// while DropCardToGrid runs.
			itemBeingDragged = null;
			GetComponent <CanvasGroup>().blocksRaycasts = true;
		}
		
	}
}
