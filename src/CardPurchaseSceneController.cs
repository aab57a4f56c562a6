/*
 * Offers one card product passed in by the caller, showing a tip with the discounted price and
 * card name, the card itself, and a buy button. Buying sends the product id. On status 0, it
 * subtracts the price from local diamonds, adds the card to the Main quest mode cards, refreshes
 * cards and the diamond display, and pushes SummonFinishSceneController with a one-card list.
 * Status 10 and other failures show different alerts.
 */
using System;
using System.Collections.Generic;
using Lom;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class CardPurchaseSceneController : BaseSceneController {

    /// <summary>
    /// Frame height; the card is centred vertically at half of it, 270.5.
    /// </summary>
    private static readonly float HEIGHT = 541;
    public Canvas canvas;
    public GameObject frame;
    public Button closeButton;

    private GameUserSession session;
    private CardProduct cardProduct;
    private RechargeButton rechargeSprite;
    private Action<bool> callback;
    private UserProperties userProps;

    private void Start () {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        session = GameUserSession.Instance;
        Dictionary<string, object> sceneParamsMap = LomSceneManager.popSceneParams ();
        cardProduct = (CardProduct) sceneParamsMap["cardProduct"];
        rechargeSprite = (RechargeButton) sceneParamsMap["rechargeSprite"];
        // Called only by the close button, with false. A successful purchase does not call it
        // here.
        callback = (Action<bool>) sceneParamsMap["callback"];
        userProps = GameUserSession.Instance.userProperties;

        Card card = cardProduct.cardDTO;
        string tip = string.Format ("花费{0}钻石，获得一张珍稀的{1}卡牌！", cardProduct.priceAfterDiscount, card.name);
        Text typeText = UiUtils.createNormalText (frame, 708, 315, 220, 30, tip);
        typeText.color = UiUtils.ColorFromHex (0xFFD1A80Eu);
        typeText.fontSize = 26;
        typeText.horizontalOverflow = HorizontalWrapMode.Wrap;
        typeText.alignment = TextAnchor.MiddleLeft;

        CardFrame.Builder ().setController (this).setContainer (frame).setX (320).setY (HEIGHT * 0.5f).setWidth (310).setHeight (465).setCard (card).build ();

        Button buyButton = UiUtils.CreateCommonBuyButton (frame, 695, 115);
        UiUtils.SetScale (buyButton.gameObject, 0.8f);
        ImageUtils.UIImageFromSprite ("common/common_diamond", buyButton.gameObject, 55, 58);

        Text priceText = UiUtils.createNormalText (buyButton.gameObject, 125, 58, cardProduct.priceAfterDiscount.ToString ());
        priceText.fontSize = 26;
        priceText.fontStyle = FontStyle.Bold;
        Text btnText = UiUtils.createNormalText (buyButton.gameObject, 215, 58, "招募");
        btnText.fontSize = 26;
        buyButton.onClick.AddListener (() => doBuy (cardProduct));

        closeButton.onClick.AddListener (() => {
            SceneBack ();
            callback (false);
        });
    }

    private void doBuy (CardProduct cardProduct) {
        WebTransaction tx = ShopDao.buyCardProduct (cardProduct.id, (response) => {
            int status = response.status;
            if (status == 0) {
                Card card = response.data;
                // Diamonds are reduced locally by the shown discounted price, not from a balance
                // in the response.
                userProps.diamond -= cardProduct.priceAfterDiscount;
                session.cardsData[QuestMode.Main].Add (card);
                CardUtils.refreshUserCards (QuestMode.Main);
                rechargeSprite.refreshDiamond ();
                Dictionary<string, object> sceneParamsMap = new Dictionary<string, object> ();
                List<Card> cards = new List<Card> ();
                cards.Add (card);
                sceneParamsMap.Add ("cards", cards);
                LomSceneManager.pushScene (this, typeof (SummonFinishSceneController), sceneParamsMap, true);
            } else if (status == 10) {
                Alert ("钻石不足！");
            } else {
                Alert ("出错了！");
            }

        });
        LomWebHandler.handleWebTransaction (this, tx);

    }
}
