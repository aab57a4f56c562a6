/*
 * Shows a dialog offering to buy one dungeon key for a fixed diamond price read from config. Start
 * pops the recharge button and a bool callback from the scene parameters, builds the frame and
 * wires the buy and close buttons. The buy button checks the local diamond balance, then sends a
 * purchase web transaction. When the server answers, the scene closes. On success the diamonds are
 * deducted locally, the recharge button is refreshed and the callback is given true. A failed
 * purchase or closing the dialog reports false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class UseDungeonKeySceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = UseDungeonKeySceneController.FRAME_WIDTH * 0.5f;

    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        // Both keys must exist with these types, or Start throws before the dialog is built.
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
        callback = (System.Action<bool>)sceneParams ["callback"];

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseDungeonKeySceneController.FRAME_CENTER, 65);
        ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
        // This one value both labels the button and is inserted into the description text, so the
        // two always show the same price.
        int diamonCost = ConfigDao.getInt(CostConstants.DUNGEON_KEY_COST);
        Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
        costTx.fontSize = 26;
        costTx.fontStyle = FontStyle.Bold;
        Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "购买并使用");
        buyUseTx.fontSize = 26;
        buyBtn.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            GameUserSession session = GameUserSession.Instance;
            UserProperties userProps = session.userProperties;
            // The balance is checked on the client first; when it is short, only the alert is
            // shown and no request is made.
            if (userProps.diamond >= diamonCost) {
                WebTransaction transaction = DungeonDao.buyDungeonKey((bool isServerOk) => {
                    // Closing happens before the result is examined, so the dialog goes away
                    // whether the purchase succeeded or not.
                    SceneBack();
                    if(isServerOk) {
                        // Only the diamond balance is changed locally here; no key count is
                        // updated in this handler.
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
        // Reports false first and then closes, matching the failure path for callers.
        frame.closeButton.onClick.AddListener (() => {
            //call back quit
            callback(false);
            SceneBack();
        });

        // The key icon is parented to the grid image, so its coordinates are relative to that
        // grid.
        GameObject gridObj = ImageUtils.UIALBImageFromSprite ("common/common_item_grid", frame.gameObject, 45, 160);
        GameObject dungeonKeyItemObj = CommonQuestItemUtils.CreateQuestItem (TileItem.DungeonKey, gridObj, 67.5f, 64);

        Text dungeonKeyNameTx = UiUtils.createNormalText (frame.gameObject, 265, 280, "时光之石");
        dungeonKeyNameTx.fontSize = 30;
        dungeonKeyNameTx.color = UiUtils.ColorFromHex(0xFF330504);
        // string.Format places the price read above into the {0} slot of the message.
        Text dungeonKeyDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30, 
            string.Format("你的时光之石不足，需要花费{0}钻石购买一个吗？", diamonCost));
        dungeonKeyDescTx.fontSize = 24;
        dungeonKeyDescTx.color = UiUtils.ColorFromHex(0xFF330504);
        dungeonKeyDescTx.horizontalOverflow = HorizontalWrapMode.Wrap;
        dungeonKeyDescTx.alignment = TextAnchor.MiddleLeft;
    }
}
