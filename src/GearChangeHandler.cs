/*
 * Keeps the scrollable list of unequipped gear in step with equip changes. Items are laid out two
 * per row, each row a new object attached to the scroll zone, and the slots list mirrors that
 * order. HasChanged, raised from GearSlot and GearDragHandler through the event hierarchy, records
 * the change through GearDao. It then either removes the list slot left empty or appends the
 * unequipped gear, and re-sorts the slots by gear type, moving slot objects between rows so the
 * display matches the list. GearDragHandler reads the static gearGridMap to highlight the equip
 * grids for a dragged gear type.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class GearChangeHandler : MonoBehaviour, IGearHasChanged
{
	public ScrollZone scrollZone;
	public static Dictionary<GearType, GearGrid[]> gearGridMap;
	/// <summary>
	/// Row currently receiving new slots; it is replaced or re-pointed after a removal so the next
	/// addition lands in the last row.
	/// </summary>
	private GameObject itemRow;
	private List<GearSlot> slots = new List<GearSlot>();

	public bool isInBlacksmith;	
	public GearEquipSceneController controller;

	public void HasChanged(Gear gearFrom, Gear gearTo, int fromGridNumer, int toGridNumer)
	{
		// Grid number 0 stands for the list. When the move came from the list, the list slot may
		// now be empty, and only then does CleanEmptySlot remove it.
		if (fromGridNumer == 0)
		{
            //gearTo has replace to position 0
            GearDao.updateEquipedGear(gearTo, gearFrom);
            CleanEmptySlot();
			SortSlots();
		}
		else if(toGridNumer == 0)
		{
            //gearfrom has move to position 0
            GearDao.updateEquipedGear(gearFrom, null);
            AddGearToScrollZone(gearFrom);
			SortSlots();
		}
	}

	public void AddGearToScrollZone(Gear gear)
	{
		//add gear slot in grid position
		int slotCount = slots.Count;
		// An even count means the last row is full or no row exists. Example: with 3 slots the
		// fourth joins the current row at x = 1 * 155 = 155; with 4 slots a new row starts and the
		// fifth goes at x = 0.
		if (slotCount % 2 == 0)
		{
			//add item row
			itemRow = new GameObject("itemRow");
			RectTransform rect = itemRow.AddComponent<RectTransform>();
			rect.sizeDelta = new Vector2(305, 155);
			scrollZone.attachRow(itemRow);
		}
		GearSlot gearAlbumSlot = CreateGearAlbumSlot(itemRow, (slotCount % 2) * 155, 0);

		slots.Add(gearAlbumSlot);
		// The slot hands vertical drags to this ScrollRect, and isInScrollRect turns off the
		// drag-right unequip gesture for list items.
		gearAlbumSlot.scrollRect = scrollZone.gameObject.GetComponentInChildren<ScrollRect>();
		gearAlbumSlot.isInScrollRect = true;
		gearAlbumSlot.controller = controller;
		gearAlbumSlot.Gear = gear;

		CreateGearSprite(gearAlbumSlot, gear);
    }

    private void CreateGearSprite(GearSlot gearSlot, Gear gear)
    {
        // In the blacksmith the sprite gets a callback that clears the slot's gear, destroys the
        // sprite, then compacts and re-sorts the list; elsewhere it gets none.
        if (isInBlacksmith)
        {
            GearSprite.Create(controller,
            gearSlot.slotGrid,
            75f, 75f, 150f,
            gear, true, true, true, gearSprite =>
            {
                gearSlot.Gear = null;
                Destroy(gearSprite.gameObject);
                CleanEmptySlot();
                SortSlots();
            });
        }
        else
        {
            GearSprite.Create(controller,
                gearSlot.slotGrid,
                75f, 75f, 150f,
                gear, true, true, false, null);
        }
    }

	private GearSlot CreateGearAlbumSlot(GameObject container, float x, float y)
	{
		GameObject view = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/gear/GearAlbumSlot"));
		view.transform.SetParent(container.transform);

		RectTransform rect = view.GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(x, y);
		return view.GetComponent<GearSlot>();
	}

	private void CleanEmptySlot()
	{
		// Removes only the first slot whose gear is null. Each later slot takes the parent and
		// position of the slot before it, walking from the end so every slot reads its
		// predecessor's placement before that predecessor moves.
		for (int index = 0; index < slots.Count; index++)
		{
			GearSlot slot = slots[index];
			if (slot.Gear == null)
			{
				for (int i = slots.Count - 1; i > index; i--)
				{
					// change position
					GearSlot fromSlot = slots[i - 1];
					Transform oldParent = fromSlot.transform.parent;
					Vector2 oldAnchoredPosition = fromSlot.GetComponent<RectTransform>().anchoredPosition;

					GearSlot toSlot = slots[i];
					toSlot.transform.SetParent(oldParent);
					toSlot.GetComponent<RectTransform>().anchoredPosition = oldAnchoredPosition;
				}
				slots.RemoveAt(index);
				Destroy(slot.gameObject);

                // An even remaining count means the former last row is now empty, so it is
                // detached and the next add starts a new row.
                if (slots.Count % 2 == 0)
                {
                    //最后两个格子为空便关闭行
                    scrollZone.detachLastRow();
                    itemRow = null;
                }
                else
                {
                    //为了保证新装备添加正确
                    int last = (int)Math.Ceiling(slots.Count / 2f) - 1;
                    itemRow = scrollZone.getRow(last);
                }
                break;
			}
		}
	}

	public void SortSlots()
	{
		// Selection sort by descending gear type: each pass picks the remaining slot whose type
		// compares greatest and swaps it into place, both in the list and on screen. Every slot
		// must hold gear here, which is why callers remove empty slots first.
		for (int i = 0; i < slots.Count; i++)
		{
			GearSlot slot = slots[i];
			int lowest = i;

			for (int j = i + 1; j < slots.Count; j++) {
				GearSlot temp = slots [j];
				if (slot.Gear.gearType.CompareTo(temp.Gear.gearType) < 0) {
					slot = temp;
					lowest = j;
				}
			}

			if (lowest != i)
            {
                GearSlot orginSlot = slots[i];

				//swap
				slots [lowest] = slots [i];
				slots [i] = slot;

				// The chosen slot's parent and position are saved before it moves, so the
				// displaced slot can take them.
				Transform slotTransform = slot.transform.parent;
				Vector2 slotPosition = slot.GetComponent<RectTransform>().anchoredPosition;

				//change slot position
				slot.transform.SetParent(orginSlot.transform.parent);
				slot.GetComponent<RectTransform>().anchoredPosition = orginSlot.GetComponent<RectTransform>().anchoredPosition;

				orginSlot.transform.SetParent(slotTransform);
				orginSlot.GetComponent<RectTransform>().anchoredPosition = slotPosition;
			}
		}
	}
}
