/*
 * Drags a gear sprite, either scrolling the list or moving the gear. OnBeginDrag decides once per
 * gesture. Outside equip slots (parent tagged "Player"), a mostly vertical start on a slot with a
 * ScrollRect passes this and all later events to that ScrollRect. Otherwise a slot holding gear
 * starts a real drag: it publishes itself in itemBeingDragged for GearSlot.OnDrop, turns off its
 * raycasts so the drop reaches the slot beneath, and lights the grids for its gear type.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class GearDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public static GameObject itemBeingDragged = null;

	private Vector2 startPosition;
	private Vector2 startEventPosition;
	private Transform startParent;
	private static bool shouldScroll;
	private bool canDrag;
	/// <summary>
	/// Converts screen pixels to a 1136-wide reference; on a 568-pixel-wide screen the factor is 2.
	/// </summary>
	private float scaleFactor = 1136f / Screen.width;

	public static bool ShouldScroll
	{
		get { return shouldScroll; }
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		startEventPosition = eventData.position;
		float deltaY = Math.Abs(startEventPosition.y - eventData.pressPosition.y);
		float deltaX = Math.Abs(startEventPosition.x - eventData.pressPosition.x);
		GearSlot slot = GetComponentInParent<GearSlot>();

		// Example: a start moved 10 across and 20 up gives 20 > 15, so the gesture scrolls.
		if (transform.parent.tag != "Player" && slot.scrollRect != null && deltaY > deltaX * 1.5)
		{
			// vertical drag in the list scrolls it
			shouldScroll = true;
			slot.scrollRect.OnBeginDrag(eventData);
		}
		else
		{
			shouldScroll = false;
			Gear gear = slot.Gear;
			if (gear != null)
			{
				canDrag = true;
				itemBeingDragged = gameObject;
				startPosition = transform.position;
				startParent = transform.parent;
				GetComponent<CanvasGroup>().blocksRaycasts = false;

				GearGrid[] gearGrids = GearChangeHandler.gearGridMap[gear.gearType];
				foreach (GearGrid gearGrid in gearGrids)
				{
					gearGrid.setFocus(true);
				}

				// Moving the parent, and for list items its row as well, to the end of the sibling
				// order draws the dragged sprite above neighbouring slots.
				startParent.SetAsLastSibling();
				if (slot.scrollRect != null)
				{
					startParent.parent.SetAsLastSibling();
				}
			}
			else
			{
				canDrag = false;
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (shouldScroll)
		{
			GearSlot slot = GetComponentInParent<GearSlot>();
			slot.scrollRect.OnDrag(eventData);
		}
		else if (canDrag)
		{
			transform.position = eventData.position * scaleFactor;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		GearSlot slot = GetComponentInParent<GearSlot>();
		if (shouldScroll)
		{
			slot.scrollRect.OnEndDrag(eventData);
		}
		else if (canDrag)
		{
			Gear gear = slot.Gear;
			if (gear != null)
			{
				GearGrid[] gearGrids = GearChangeHandler.gearGridMap[gear.gearType];
				foreach (GearGrid gearGrid in gearGrids)
				{
					gearGrid.setFocus(false);
				}
			}

			itemBeingDragged = null;
			GetComponent<CanvasGroup>().blocksRaycasts = true;

			// An unchanged parent means no slot accepted the drop, since GearSlot.OnDrop reparents
			// on success, so the sprite snaps back.
			if (transform.parent == startParent)
			{
				if (!slot.isInScrollRect)
				{
					// dragged to the right: take the gear off
					if ((eventData.position.x - startEventPosition.x) * scaleFactor > 30f && slot.Gear != null)
					{
						// Raised before the slot is cleared, so HasChanged still receives the gear
						// being removed; target grid 0 is the list.
						ExecuteEvents.ExecuteHierarchy<IGearHasChanged>(gameObject, null, (x, y) => x.HasChanged(slot.Gear, null, slot.GridNumber, 0));
						slot.Gear = null;
						Destroy(slot.gearSprite.gameObject);
					}
				}
				transform.position = startPosition;
				SoundManager.Instance.play(SoundEnum.GEAR_DROP);
			}
			else
			{
				SoundManager.Instance.play(SoundEnum.GEAR_EQUIP);
			}
		}
	}
}
