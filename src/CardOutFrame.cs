/*
 * Creates and lays out a larger card view that shows only a cover image under a frame image.
 * Create instantiates the CardOutFrame prefab, parents it under the container, calls init and then
 * positions it. init stacks the frame and a downloaded cover inside the prefab's canvas and scales
 * the whole object from the requested width.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[CLSCompliant(false)]
public class CardOutFrame : MonoBehaviour
{

    /// <summary>
    /// Reference width; the scale is width / 400, so a width of 200 gives 0.5.
    /// </summary>
    public static readonly float CARD_WIDTH = 400;

    public static readonly float CARD_HEIGHT = 600;

    public Canvas canvas;

    public static CardOutFrame Create(BaseSceneController controller, GameObject container,
        float x, float y, float width, float height, Card card)
    {
        return Create(controller, container, x, y, width, height, card, false);
    }

    /// <summary>
    /// Parents before init and positions after it, so the anchored position is relative to the
    /// container.
    /// </summary>
    public static CardOutFrame Create(BaseSceneController controller, GameObject container,
        float x, float y, float width, float height, Card card, bool isBig)
    {
        GameObject cardOutFrameGameObject = CreateCardOutFrameGameObject();
        CardOutFrame cardOutFrame = cardOutFrameGameObject.GetComponent<CardOutFrame>();
        cardOutFrameGameObject.transform.SetParent(container.transform);
        cardOutFrame.init(controller, width, height, card);
        cardOutFrame.setPosition(x, y);
        return cardOutFrame;
    }


    private static GameObject CreateCardOutFrameGameObject()
    {
        GameObject myPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/card/CardOutFrame"));
        return myPrefab;
    }

    /// <summary>
    /// Uses sorting order 0.
    /// </summary>
    public void init(BaseSceneController controller, float width, float height, Card card)
    {
        init(controller, width, height, card, 0);
    }

    public void init(BaseSceneController controller, float width, float height, Card card, int sortingOrder)
    {
        float scale = width / CARD_WIDTH;

        string imageSpritePath = "Prefabs/card/common_card_out_frame_image";

        // Both images are moved to first sibling in turn, which leaves the cover at index 0,
        // behind the frame image.
        GameObject cardImage = (GameObject)Instantiate(Resources.Load(imageSpritePath));
        cardImage.transform.SetParent(canvas.transform);
        cardImage.transform.SetAsFirstSibling();
        cardImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        GameObject cardImageSprite = (GameObject)Instantiate(Resources.Load("Prefabs/card/common_card_cover"));
        cardImageSprite.transform.SetParent(canvas.transform);
        cardImageSprite.transform.SetAsFirstSibling();
        cardImageSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        // The cover is 8 units smaller than the 400×600 reference in each dimension, giving
        // 392×592.
        cardImageSprite.GetComponent<RectTransform>().sizeDelta = new Vector2(CARD_WIDTH - 8, CARD_HEIGHT - 8);
        // The texture loads on the controller's coroutine, after init returns.
        controller.StartCoroutine(
            LomWebHandler.GetTexture(card.image, cardImageSprite)
        );

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        //调整位置大小
        rectTransform.localScale = new Vector3(scale, scale, 0);
        //设置排列顺序
        canvas.sortingOrder = sortingOrder;
    }

    public void setPosition(float x, float y)
    {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

        rectTransform.anchoredPosition = new Vector2(x, y);
    }
}
