/*
 * Shows a dialog offering to buy one invisibility potion for a fixed diamond price read from
 * config. Start pops the recharge button and a bool callback from the scene parameters, builds the
 * frame and wires the buy and close buttons. The buy button checks the local diamond balance, then
 * sends a purchase web transaction. When the server answers, the scene closes. On success the
 * diamonds are deducted locally, the recharge button is refreshed and the callback is given true.
 * A failed purchase or closing the dialog reports false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class UseInviPotionSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = UseInviPotionSceneController.FRAME_WIDTH * 0.5f;

    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;
    private UserProperties userProps;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        // Both keys must be present with these types, or the lookups or casts throw during Start.
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
        callback = (System.Action<bool>)sceneParams ["callback"];
        userProps = GameUserSession.Instance.userProperties;

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseInviPotionSceneController.FRAME_CENTER, 65);
        ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
        // The same price is shown on the button and formatted into the description below.
        int diamonCost = ConfigDao.getInt(CostConstants.INVI_POTION_COST);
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
            // When the balance is short, only the alert is shown and no request is made.
            if (userProps.diamond >= diamonCost) {
                WebTransaction transaction = MineDao.buyInviPotion((bool isServerOk) => {
                    // Closes before checking the result, so the dialog disappears whether or not
                    // the server accepted.
                    SceneBack();
                    if(isServerOk) {
                        // Only diamonds are adjusted locally on success; no potion count is
                        // changed in this handler.
                        userProps.diamond -= diamonCost;
                        rechargeSprite.refreshDiamond();
                        callback(true);
                    } else {
                        callback(false);
                    }
                });
                LomWebHandler.handleWebTransaction(this, transaction);
            } else {
                this.Alert("钻石不足！");
            }
        });
        // Reports false and then closes, so callers see a cancel the same way as a failure.
        frame.closeButton.onClick.AddListener (() => {
            //call back quit
            callback(false);
            SceneBack();
        });

        // The potion icon is parented to the grid image, so its position is relative to that grid.
        GameObject gridObj = ImageUtils.UIALBImageFromSprite ("common/common_item_grid", frame.gameObject, 45, 160);
        GameObject invisPotionItemObj = CommonQuestItemUtils.CreateQuestItem (TileItem.InvisibilityPotion, gridObj, 67.5f, 64);

        Text keyNameTx = UiUtils.createNormalText (frame.gameObject, 265, 280, "隐形药水");
        keyNameTx.fontSize = 30;
        keyNameTx.color = UiUtils.ColorFromHex(0xFF330504);
        // The {0} slot receives the configured diamond price.
        Text keyDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30, 
            string.Format("你的隐形药水不足，需要花费{0}钻石购买一瓶吗？", diamonCost));
        keyDescTx.fontSize = 24;
        keyDescTx.color = UiUtils.ColorFromHex(0xFF330504);
        keyDescTx.horizontalOverflow = HorizontalWrapMode.Wrap;
        keyDescTx.alignment = TextAnchor.MiddleLeft;
    }
}
