using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card's portrait (Card.avatar, loaded like LomImage) of width x height centred on (x, y) in the
/// container. Tapping it opens the card's info, as CardFrame does, unless it was made not
/// clickable; callers may swap that listener on button.
/// </summary>
[CLSCompliant(false)]
public class CardAvatar : ModifyableBehaviou
{
    public Button button;

    private BaseSceneController controller;
    private Card card;

    public static CardAvatar Create(BaseSceneController controller, GameObject container, float x, float y, float width, float height, Card card)
    {
        return Create(controller, container, x, y, width, height, card, true);
    }

    public static CardAvatar Create(BaseSceneController controller, GameObject container, float x, float y, float width, float height, Card card, bool clickable)
    {
        GameObject avatarObject = LomImage.Create(controller, container, x, y, width, height, card.avatar);
        avatarObject.name = "CardAvatar";
        CardAvatar cardAvatar = avatarObject.AddComponent<CardAvatar>();
        cardAvatar.controller = controller;
        cardAvatar.card = card;
        cardAvatar.button = avatarObject.AddComponent<Button>();
        if (clickable)
        {
            cardAvatar.button.onClick.AddListener(cardAvatar.displayCardInfo);
        }
        return cardAvatar;
    }

    /// <summary>
    /// Read-only card info: no deposit and nothing to report back. A template-only card is
    /// fetched first, as in CardFrame.
    /// </summary>
    private void displayCardInfo()
    {
        var sceneParams = new Dictionary<string, object>();
        sceneParams.Add("depositable", false);
        sceneParams.Add("id", card.cardTemplate.id);
        sceneParams.Add("callback", (Action<int>)null);
        if (card.id == Card.EMPTY_ID)
        {
            var trans = CardDao.getTemplateCardInfo(card.cardTemplate.id, cardDetail =>
            {
                sceneParams.Add("card", cardDetail);
                LomSceneManager.pushScene(controller, typeof(CardInfoSceneController), sceneParams, true);
            });
            LomWebHandler.handleWebTransaction(controller, trans);
        }
        else
        {
            sceneParams.Add("card", card);
            LomSceneManager.pushScene(controller, typeof(CardInfoSceneController), sceneParams, true);
        }
    }
}
