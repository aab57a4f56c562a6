/*
 * Builds a fixed-width detail frame whose height grows in whole center tiles. Create instantiates
 * the prefab, and init sizes it. The height is rounded up to the top and bottom parts plus a whole
 * number of 200-high center images. Those images are stacked upward starting at the bottom part's
 * height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class GearDetailsFrame : MonoBehaviour
{
	public static readonly float WIDTH = 696f;
	private static readonly float TOP_HEIGHT = 405f;
	private static readonly float CENTER_HEIGHT = 200f;
	private static readonly float BOTTOM_HEIGHT = 125f;

	public Button closeButton;
	public GameObject topImage;
	public GameObject bottomImage;
	public float height;

	public static GearDetailsFrame Create(GameObject container, float x, float y, float height)
	{
		GameObject view = CreateCardFrameGameObject();
		GearDetailsFrame gearDetailsFrame = view.GetComponent<GearDetailsFrame>();
		view.transform.SetParent(container.transform);
		gearDetailsFrame.init(x, y, height);
		return gearDetailsFrame;
	}

	public void init(float x, float y, float height)
	{
		// Example: a request of 700 is 170 over the 530 of top and bottom, which rounds up to one
		// tile, giving 730; any request of 530 or less gives 530.
		this.height = getFrameHeight(height);
		RectTransform rect = GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(x, y);
		rect.sizeDelta = new Vector2(WIDTH, this.height);

		// fill the middle with center images, starting above the bottom part
		float centerY = BOTTOM_HEIGHT;
		// Tests the requested height rather than the rounded one, and computes the same tile count
		// as getFrameHeight.
		if (height > TOP_HEIGHT + BOTTOM_HEIGHT)
		{
			float centerHeight = height - TOP_HEIGHT - BOTTOM_HEIGHT;
			double centerCount = Math.Ceiling(centerHeight / CENTER_HEIGHT);
			for (int i = 0; i < centerCount; i++)
			{
				ImageUtils.UIALBImageFromSprite("gear/gear_details_frame_center", gameObject, 0f, centerY);
				centerY += CENTER_HEIGHT;
			}
		}
		UiUtils.SetPositionY(topImage, 0f);
		UiUtils.SetPositionY(bottomImage, 0f);
	}

	private static float getFrameHeight(float height)
	{
		if (height <= TOP_HEIGHT + BOTTOM_HEIGHT)
		{
			return TOP_HEIGHT + BOTTOM_HEIGHT;
		}
		float centerHeight = height - TOP_HEIGHT - BOTTOM_HEIGHT;
		double centerCount = Math.Ceiling(centerHeight / CENTER_HEIGHT);
		return (float)(TOP_HEIGHT + BOTTOM_HEIGHT + centerCount * CENTER_HEIGHT);
	}

	private static GameObject CreateCardFrameGameObject()
	{
		GameObject view = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/gear/GearDetailsFrame"));
		return view;
	}
}
