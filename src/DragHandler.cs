/*
 * Lets a UI element be dragged with the pointer and returns it to its start if no drop moved it
 * elsewhere. OnBeginDrag records the start position, pointer position and parent, and publishes
 * the object in the static itemBeingDragged. OnDrag follows the pointer's offset. OnEndDrag clears
 * the static and snaps the item back when its parent is unchanged. A CanvasGroup on the same
 * object is required.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

[CLSCompliant(false)]
public class DragHandler : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler {

    /// <summary>
    /// Shared by all instances, so drop targets can see which object is moving; null when no drag
    /// is active.
    /// </summary>
    public static GameObject itemBeingDragged;

    Vector2 startPosition;

    Vector2 startEventPosition;

    Transform startParent;


    public void OnBeginDrag(PointerEventData eventData) {
        itemBeingDragged = gameObject;
        startPosition = transform.position;
        startEventPosition = eventData.position;
        startParent = transform.parent;

        //set raycast to false to ensure get item position
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        // Moved to last sibling so it draws above its siblings while dragged.
        transform.SetAsLastSibling();

    }

    public void OnDrag(PointerEventData eventData) {
        Vector2 ped = eventData.position;

        // Moves by the pointer's change since the drag began: a start of (100, 200), with the
        // pointer going from (50, 50) to (80, 40), gives (130, 190).
        Vector2 currentPosition = startPosition + (ped - startEventPosition);
        transform.position = currentPosition;
    }

    public void OnEndDrag(PointerEventData eventData) {
        itemBeingDragged = null;
        // Raycasts are restored so the item can be grabbed again.
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        //dropped in same parent

        if (transform.parent == startParent) {
            // An item that a drop handler reparented stays where it landed; otherwise it snaps
            // back to where the drag began.
            transform.position = startPosition;
        }
    }

    void Start () {
	
	}
    
    void Update () {
	
	}
}
