/*
 * Slot that holds one gear item and accepts dropped gear sprites; its first child is the grid that
 * carries the sprite. OnDrop swaps contents only when one side is an equip slot (tagged "Player")
 * and this slot's type matches the dragged gear. The dragged sprite and this slot's grid trade
 * parents and the gear values are exchanged. The sprites are redrawn at sizes for their new
 * places, and HasChanged is raised up the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class GearSlot : MonoBehaviour, IDropHandler
{
	public ScrollRect scrollRect;
	public GearEquipSceneController controller;
	public bool isInScrollRect;
	private Gear gear;
	private int gridNumber;
	private GearType gearType;

	public GameObject slotGrid
	{
		get
		{
			return gameObject.transform.GetChild(0).gameObject;
		}
	}

	public Gear Gear
	{
		get { return gear; }
		set { gear = value; }
	}

	public int GridNumber
	{
		get { return gridNumber; }
		set { gridNumber = value; }
	}

	public GearType GearType
	{
		get { return gearType; }
		set { gearType = value; }
	}

	public GearSprite gearSprite
	{
		get
		{
			return slotGrid.GetComponentInChildren<GearSprite>();
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		GameObject newItemSelected = GearDragHandler.itemBeingDragged;
		// Grid number 0 marks the list, so list slots ignore drops here, and scroll gestures never
		// drop.
		if (!GearDragHandler.ShouldScroll && gridNumber > 0 && newItemSelected != null)
		{
			Transform oldSlot = newItemSelected.transform.parent;
			if (this.tag == "Player" || oldSlot.tag == "Player")
			{
				GearSlot beingDraggedSlot = oldSlot.GetComponent<GearSlot>();
				if (this.GearType == beingDraggedSlot.Gear.gearType && GridNumber > 0)
				{
					// change gear
					newItemSelected.transform.SetParent(gameObject.transform);
					slotGrid.transform.SetParent(oldSlot);
					var tmpGear = Gear;
					Gear = beingDraggedSlot.Gear;
					beingDraggedSlot.Gear = tmpGear;

					// Whichever side is the equip slot redraws both sprites, its own at the
					// smaller equip size and the other at list size; a swap between two equip
					// slots redraws nothing.
					if (this.tag != "Player")
					{
						beingDraggedSlot.ChangeGearType(this);
					}
					else if (oldSlot.tag != "Player")
					{
						ChangeGearType(beingDraggedSlot);
					}
					// Passes this slot's new gear, the source slot's new gear, the source grid and
					// this grid; GearChangeHandler treats grid 0 as the list.
					ExecuteEvents.ExecuteHierarchy<IGearHasChanged>(gameObject, null, (x, y) => x.HasChanged(Gear, beingDraggedSlot.Gear, beingDraggedSlot.GridNumber, GridNumber));
				}
			}
		}
	}

	private void ChangeGearType(GearSlot inScrollRectSLot)
	{
		Gear tmpGear = Gear;
		GearSprite sprite = gearSprite;
		if (sprite != null)
		{
			Destroy(sprite.gameObject);
		}
		// Rebuilds this slot's sprite at size 90, then the other slot's at 150 if it received
		// gear.
		GearSprite.Create(controller, slotGrid, 45f, 45f, 90f, tmpGear, true);

		Gear scrollZoneGear = inScrollRectSLot.Gear;
		if (scrollZoneGear != null)
		{
			GearSprite scrollZoneSprite = inScrollRectSLot.gearSprite;
			if (scrollZoneSprite != null)
			{
				Destroy(scrollZoneSprite.gameObject);
			}
			GearSprite.Create(inScrollRectSLot.controller, inScrollRectSLot.slotGrid, 75f, 75f, 150f, scrollZoneGear, true, true, false, null);
		}
	}
}
