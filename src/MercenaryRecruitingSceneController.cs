/*
 * Shows a paid offer to hire the mercenary held in a camp grid cell. Start reads the grid,
 * recharge button and result callback that the caller pushed as scene parameters, then builds the
 * offer text, a card preview and a buy button. Clicking buy goes through recruit, which first
 * sends the player to a coin-purchase scene when the session's coin balance falls short, and then
 * through doRecruit, which asks the server. The callback receives true only after a successful
 * recruitment, and false when the dialog is closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MercenaryRecruitingSceneController : BaseSceneController
{
    public Canvas canvas;
    public GameObject frame;
    public Button closeButton;

    /// <summary>
    /// Frame height; the card preview is centred vertically at half of it, 270.5.
    /// </summary>
    private static readonly float HEIGHT = 541;

    private MercenaryCampGrid mercenaryCampGrid;
    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;

    private UserProperties userProps;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        // Every key read below must have been added by the caller; a missing key throws from the
        // dictionary indexer, and a value of the wrong type fails the cast.
        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        this.mercenaryCampGrid = (MercenaryCampGrid)param["mercenaryCampGrid"];
        this.rechargeSprite = (RechargeButton)param["rechargeSprite"];
        this.callback = (System.Action<bool>)param["callback"];

        GameUserSession session = GameUserSession.Instance;
        this.userProps = session.userProperties;

        Card card = mercenaryCampGrid.mercenary.card;
        Text text = UiUtils.createNormalText(frame, 708, 315, 220, 30, string.Format("如果你舍得出{0}金币，{1}承诺会为你出战一次！", mercenaryCampGrid.price, card.name));
        text.color = UiUtils.ColorFromHex(0xffd1a80e);
        text.fontSize = 26;
        text.horizontalOverflow = HorizontalWrapMode.Wrap;
        text.alignment = TextAnchor.MiddleLeft;

        CardFrame.Builder()
        .setController(this)
        .setContainer(frame)
        .setX(320)
        .setY(HEIGHT * 0.5f)
        .setWidth(310)
        .setHeight(465)
        .setCard(card)
        .build();

        Button buyButton = UiUtils.CreateCommonBuyButton(frame, 695, 115);
        // The coin icon, price and label below are children of this button, so the 0.8 scale
        // shrinks them as well.
        UiUtils.SetScale(buyButton.gameObject, 0.8f);

        ImageUtils.UIImageFromSprite("common/common_coin", buyButton.gameObject, 55, 58);
        Text coinValue = UiUtils.createNormalText(buyButton.gameObject, 125, 58, mercenaryCampGrid.price.ToString());
        coinValue.fontSize = 26;
        coinValue.fontStyle = FontStyle.Bold;
        Text confirmText = UiUtils.createNormalText(buyButton.gameObject, 215, 58, "招募");
        confirmText.fontSize = 26;

        buyButton.onClick.AddListener(() =>
        {
            this.recruit();
        });

        this.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
            callback(false);
        });
    }

    private void recruit()
    {
        int needCoin = mercenaryCampGrid.price;
        // When coins are short, the shortfall is passed on: a price of 500 with 320 coins asks for
        // 180. Recruitment resumes only if that scene reports success.
        if (userProps.coin < needCoin)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("coin", needCoin - userProps.coin);
            param.Add("rechargeSprite", this.rechargeSprite);
            System.Action<bool> backCallback = (bool isOk) =>
            {
                if (isOk)
                {
                    this.doRecruit();
                }
            };
            param.Add("callback", backCallback);
            LomSceneManager.pushScene(this, typeof(UseCoinSceneController), param, true);
        }
        else
        {
            this.doRecruit();
        }
    }

    private void doRecruit()
    {
        // Status 0 is success, 1 means the server found too few coins, and anything else is a
        // generic error. Only success closes the scene and reports true; the alerts leave it open.
        WebTransaction transaction = MercenaryDao.recruit(mercenaryCampGrid.id, (LomResponse<Card> response) =>
        {
            int status = response.status;
            if (status == 0)
            {
                SoundManager.Instance.play(SoundEnum.COIN);
                // Keeps the session's coin count in step with the charge the server accepted.
                this.userProps.coin -= mercenaryCampGrid.price;
                SceneBack();
                callback(true);
            }
            else if (status == 1)
            {
                this.Alert("金币不足！");
            }
            else
            {
                this.Alert("出错了！");
            }
        });
        LomWebHandler.handleWebTransaction(this, transaction);
    }
}
