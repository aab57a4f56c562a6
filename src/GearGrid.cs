/*
 * Represents one numbered equip grid with a focus overlay. Create instantiates the prefab under a
 * container, positions it and stores its number. setFocus shows the overlay at full alpha, drawn
 * last among its siblings, or hides it at zero alpha. GearDragHandler calls it for every grid of
 * the dragged gear's type.
 */
using System;
using UnityEngine;

[System.CLSCompliant(false)]
public class GearGrid : MonoBehaviour
{
	public GameObject fcsSprite;
	public int number;

	public static GearGrid Create(GameObject container, float x, float y, int number)
	{
		GameObject view = CreateImageGameObject();
		view.transform.SetParent(container.transform);
		RectTransform rect = view.GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(x, y);
		GearGrid gearGrid = view.GetComponent<GearGrid>();
		gearGrid.init(number);
		return gearGrid;
	}

	private void init(int number)
	{
		this.number = number;
	}

	private static GameObject CreateImageGameObject()
	{
		GameObject view = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/gear/GearGrid"));
		return view;
	}

	public void setFocus(bool isFocused)
	{
		if (isFocused)
		{
			// Moving the overlay last draws it over the grid's other children.
			fcsSprite.transform.SetAsLastSibling();
			UiUtils.SetAlpha(fcsSprite, 1f);
		}
		else
		{
			UiUtils.SetAlpha(fcsSprite, 0f);
		}
	}
}
