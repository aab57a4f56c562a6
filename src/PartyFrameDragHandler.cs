/*
 * Drags a party frame vertically only and returns it to its start when no slot took it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class PartyFrameDragHandler : MonoBehaviour,  IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public static GameObject itemBeingDragged;
	Vector2 startPosition;
	Transform startParent;
    /// <summary>
    /// Screen pixels are scaled to a 1136-wide reference, e.g. 2 on a 568-pixel screen.
    /// </summary>
    float scaleFactor = 1136f / Screen.width;
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        itemBeingDragged = gameObject;
        startPosition = transform.position;
		startParent = transform.parent;
        // Raycasts are turned off so the PartyFrameSlot under the pointer, not the frame itself,
        // receives the drop.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        startParent.SetAsLastSibling ();
    }

	public void OnDrag(PointerEventData eventData)
	{
		transform.position = new Vector2(transform.position.x, eventData.position.y * scaleFactor);
	}

	public void OnEndDrag(PointerEventData eventData)
    {
        itemBeingDragged = null;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        if (transform.parent == startParent)
        {
            transform.position = startPosition;
        }
    }
}
