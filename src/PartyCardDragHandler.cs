/*
 * Lets a card either be dragged to another slot or, inside a scroll zone, scroll that zone,
 * choosing once at the start of each drag. The scroll path forwards all three drag events to the
 * slot's ScrollRect. Otherwise the card follows the pointer with raycasts off, so the slots
 * underneath receive the drop. PartyCardSlot reads the static itemBeingDragged and shouldScroll
 * values during drops.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class PartyCardDragHandler : MonoBehaviour,  IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject itemBeingDragged = null;

    private Vector2 startPosition;
    private Vector2 startEventPosition;

    private Transform startParent;
    private static bool shouldScroll;
    /// <summary>
    /// Converts screen pixels to a 1136-wide reference width, e.g. 2 on a 568-pixel-wide screen;
    /// the value is set when the component is created.
    /// </summary>
    float scaleFactor = 1136f / Screen.width;

    public static bool ShouldScroll
    {
        get { return shouldScroll; }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startEventPosition = eventData.position;
        float deltaY = Math.Abs(startEventPosition.y - eventData.pressPosition.y);
        float deltaX = Math.Abs(startEventPosition.x - eventData.pressPosition.x);
        PartyCardSlot slot = GetComponentInParent<PartyCardSlot>();
        // Scrolling wins only when the card is not in a Player-tagged slot, the slot has a
        // ScrollRect, and vertical movement exceeds 1.5 times horizontal, e.g. 30 up and 15 across
        // (30 > 22.5).
        if (transform.parent.tag != "Player" && slot.scrollRect != null && deltaY > deltaX * 1.5 )
        {
            shouldScroll = true;
            slot.scrollRect.OnBeginDrag(eventData);
        }
        else
        {
            shouldScroll = false;
            itemBeingDragged = gameObject;
            startPosition = transform.position;
            startParent = transform.parent;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            startParent.SetAsLastSibling();
            if (slot.scrollRect != null)
            {
                startParent.parent.SetAsLastSibling();
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(shouldScroll) {
            PartyCardSlot slot = GetComponentInParent<PartyCardSlot>();
            slot.scrollRect.OnDrag(eventData);
        }
        else
        {
            transform.position = eventData.position * scaleFactor;
        }
    
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        PartyCardSlot slot = GetComponentInParent<PartyCardSlot>();
        if(shouldScroll) {
            slot.scrollRect.OnEndDrag(eventData);
        }
        else {
            itemBeingDragged = null;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            // An unchanged parent means no slot accepted the drop. A party card swiped right by
            // more than 50 reference units is then sent back to the zone as a move to grid 0. In
            // either case the card returns to its start position.
            if (transform.parent == startParent)
            {
                if (!slot.isInScrollRect)
                {
                    if ((eventData.position.x - startEventPosition.x) * scaleFactor > 50 
                        && slot.Card != null)
                    {
                        ExecuteEvents.ExecuteHierarchy<IPartyCardHasChanged>(gameObject, null, (x, y) => x.HasChanged(slot.PartyNumber, slot.Card, slot.GridNumber, 0));
                        slot.Card = null;
                        Destroy(slot.cardGameObject);
                    }
                }
                transform.position = startPosition;
            }
            if(slot.gridCover != null)
            {
                slot.gridCover.transform.SetAsLastSibling();
            }
        }
    }
}
