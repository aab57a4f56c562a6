using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI images made from the sprites under Resources (e.g. "common/common_coin"), at the sprite's
/// own size, named after the sprite. Positions are anchoredPosition from the container's
/// bottom-left corner.
/// </summary>
[CLSCompliant(false)]
public class ImageUtils
{
    /// <summary>
    /// Not parented: callers parent it and set its anchoredPosition. The pivot is its centre.
    /// </summary>
    public static GameObject UIImageFromSprite(string spritePath)
    {
        GameObject imageObject = new GameObject(spritePath.Substring(spritePath.LastIndexOf('/') + 1));
        RectTransform rect = imageObject.AddComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.zero;
        Image image = imageObject.AddComponent<Image>();
        image.sprite = Resources.Load<Sprite>(spritePath);
        image.SetNativeSize();
        return imageObject;
    }

    /// <summary>
    /// Centred on (x, y) in the container.
    /// </summary>
    public static GameObject UIImageFromSprite(string spritePath, GameObject container, float x, float y)
    {
        GameObject imageObject = UIImageFromSprite(spritePath);
        imageObject.transform.SetParent(container.transform, false);
        imageObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        return imageObject;
    }

    /// <summary>
    /// Anchored left-bottom: (x, y) is the image's bottom-left corner.
    /// </summary>
    public static GameObject UIALBImageFromSprite(string spritePath, GameObject container, float x = 0f, float y = 0f)
    {
        GameObject imageObject = UIImageFromSprite(spritePath);
        imageObject.GetComponent<RectTransform>().pivot = Vector2.zero;
        imageObject.transform.SetParent(container.transform, false);
        imageObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        return imageObject;
    }

    /// <summary>
    /// The icon of an item named as in TileItem (e.g. "Coin"), centred on (x, y).
    /// </summary>
    public static GameObject UIImageFromSpriteByType(string itemType, GameObject container, float x, float y)
    {
        return CommonQuestItemUtils.CreateQuestItem((TileItem)Enum.Parse(typeof(TileItem), itemType), container, x, y);
    }
}
