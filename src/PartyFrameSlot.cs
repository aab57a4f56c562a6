/*
 * Swaps the dragged party frame with this slot's frame and reports the move as 0-based indexes to
 * IPartyFrameHasChanged handlers above it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

[CLSCompliant(false)]
public class PartyFrameSlot : MonoBehaviour, IDropHandler
{
    private int slotNumber;

    public int SlotNumber
    {
        get { return slotNumber; }
        set { slotNumber = value; }
    }
    public GameObject item {
        get {
            return transform.GetChild (0).gameObject;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        GameObject dragItem = PartyFrameDragHandler.itemBeingDragged;

        Transform partyCardFrameSlot = dragItem.transform.parent;
        int fromIndex = partyCardFrameSlot.GetComponent<PartyFrameSlot> ().SlotNumber - 1;
        int toIndex = slotNumber - 1;

        // Reparenting the dragged frame first makes it the last child, so item still returns this
        // slot's original frame for the move to the source slot.
        dragItem.transform.SetParent(transform);
        item.transform.SetParent(partyCardFrameSlot);
        ExecuteEvents.ExecuteHierarchy<IPartyFrameHasChanged>(gameObject, null, (x,y) => x.HasChanged (fromIndex, toIndex));
	}
}
