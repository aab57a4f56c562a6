using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog buying one arena ticket for a flat gem price; on success the ticket is added to the
/// storeroom, so the arena can show the new count before the fight starts.
/// </summary>
[System.CLSCompliant(false)]
public class UseArenaTicketSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = UseArenaTicketSceneController.FRAME_WIDTH * 0.5f;

    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        // "rechargeSprite" and "callback" are both required; a missing key throws before the
        // dialog is built.
        rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
        callback = (System.Action<bool>)sceneParams ["callback"];

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseArenaTicketSceneController.FRAME_CENTER, 65);
        ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
        // The cost is read once, so the price shown, checked and subtracted is the same.
        int diamonCost = ConfigDao.getInt(CostConstants.ARENA_TICKET_COST);
        Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
        costTx.fontSize = 26;
        costTx.fontStyle = FontStyle.Bold;
        Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "购买并使用");
        buyUseTx.fontSize = 26;
        buyBtn.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            GameUserSession session = GameUserSession.Instance;
            UserProperties userProps = session.userProperties;
            UserStoreroom storeroom = session.userStoreroom;
            // The check uses the locally held diamond count. When it is short, no request is sent.
            if (userProps.diamond >= diamonCost) {
                WebTransaction transaction = ArenaDao.buyTicket((bool isServerOk) => {
                    // SceneBack runs before the callback on both results, so the dialog is gone
                    // when the arena continues.
                    SceneBack();
                    if(isServerOk) {
                        // Diamond and ticket counts change locally only after the server reports
                        // success.
                        userProps.diamond -= diamonCost;
                        // The arena reads the ticket count from the storeroom in its callback.
                        storeroom.ticket += 1;
                        rechargeSprite.refreshDiamond();
                        callback(true);
                    } else {
                        callback(false);
                    }
                });
                LomWebHandler.handleWebTransaction(this, transaction);
            } else {
                // On a shortage the dialog stays open and the callback is not called.
                this.Alert("钻石不足！");
            }
        });
        // Closing reports false, the same as a failed purchase, so the caller cannot tell them
        // apart.
        frame.closeButton.onClick.AddListener (() => {
            //call back quit
            callback(false);
            SceneBack();
        });

        GameObject gridObj = ImageUtils.UIALBImageFromSprite ("common/common_item_grid", frame.gameObject, 45, 160);
        GameObject ticketItemObj = CommonQuestItemUtils.CreateQuestItem (TileItem.Ticket, gridObj, 67.5f, 64);

        Text ticketNameTx = UiUtils.createNormalText (frame.gameObject, 265, 280, "竞技场门票");
        ticketNameTx.fontSize = 30;
        ticketNameTx.color = UiUtils.ColorFromHex(0xFF330504);
        Text ticketDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30,
            string.Format("你的竞技场门票不足，需要花费{0}钻石购买一张吗？", diamonCost));
        ticketDescTx.fontSize = 24;
        ticketDescTx.color = UiUtils.ColorFromHex(0xFF330504);
        ticketDescTx.horizontalOverflow = HorizontalWrapMode.Wrap;
        ticketDescTx.alignment = TextAnchor.MiddleLeft;
    }
}
