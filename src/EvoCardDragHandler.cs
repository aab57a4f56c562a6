/*
 * Lets a card be either dragged or used to scroll the list, choosing once per gesture at drag
 * start and keeping the choice in a static flag that the later callbacks read. A mostly vertical
 * drag from a list slot is passed to its ScrollRect; otherwise the card follows the pointer. When
 * the drag ends, the card snaps back unless a drop reparented it, and a grid card moved far enough
 * right is reported as returned to the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class EvoCardDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public static GameObject itemBeingDragged = null;
	/// <summary>
	/// Pointer positions are scaled by 1136 divided by screen width; on a 568-pixel-wide screen the
	/// factor is 2, so a pointer at x 100 puts the card at x 200.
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

		EvoCardSlot currentSlot = GetComponentInParent <EvoCardSlot>();

		// Scrolling needs vertical movement above 1.5 times the horizontal: 30 up and 10 across
		// scrolls, 12 up and 10 across drags the card.
		if (transform.parent.tag != "Player" && currentSlot.scrollRect != null && vOffset > hOffset * 1.5){
			shouldScroll = true;
			currentSlot.scrollRect.OnBeginDrag (eventData);
		}
		else {
			shouldScroll = false;

			itemBeingDragged = this.gameObject;
			startPosition = transform.position;
			startParent = transform.parent;
			// Raycasts pass through the dragged card so the slot under the pointer receives
			// OnDrop.
			GetComponent <CanvasGroup>().blocksRaycasts = false;
		
			startParent.SetAsLastSibling();

			if (currentSlot.scrollRect != null) {
				startParent.parent.SetAsLastSibling();
			}
		}
	}
	public void OnDrag(PointerEventData eventData) {
		if (shouldScroll) {
			EvoCardSlot currentSlot = GetComponentInParent <EvoCardSlot>();
			currentSlot.scrollRect.OnDrag (eventData);
		} else {
			transform.position = eventData.position * scaleFactor;
		}
	}
	public void OnEndDrag(PointerEventData eventData) {
		EvoCardSlot slot = GetComponentInParent <EvoCardSlot>();
		if (shouldScroll) {
			slot.scrollRect.OnEndDrag(eventData);
		} else {
			itemBeingDragged = null;
			GetComponent <CanvasGroup>().blocksRaycasts = true;
	
			// An unchanged parent means no slot accepted the drop; a right drag over 50 scaled
			// units from a grid slot reports target 0, which HasChanged treats as a return to the
			// list.
			if (transform.parent == startParent) {
				if (!slot.isInScrollRect) {
					if ((eventData.position.x - startEventPosition.x) * scaleFactor > 50f && slot.Card != null) {						
						ExecuteEvents.ExecuteHierarchy<IEvoCardHasChanged>(gameObject, null, (x,y)=>x.HasChanged(slot.Card, slot.slotNum, 0));

						slot.Card = null;
						Destroy (slot.CardFrame.gameObject);
						slot.CardFrame = null;
					}
				}
				transform.position = startPosition;
			}
		}
		
	}
}
