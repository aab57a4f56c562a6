/*
 * Shows a dialog for a stamina bottle that either uses one already owned or buys and uses one with
 * diamonds. Start caches the session, storeroom and user properties, wires the close button and
 * then picks a mode from the stored stamina count. With bottles in stock, a use button sends a use
 * transaction and decrements the local count on success. With none, a buy button priced from
 * config checks diamonds, sends a buy-and-use transaction and deducts diamonds on success. In both
 * modes the callback receives the result before the scene closes; closing the dialog reports
 * false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class UseStaminaSceneController : BaseSceneController {

	public Canvas canvas;
	private static readonly float FRAME_WIDTH = 600f;
	private static readonly float FRAME_HEIGHT = 350f;
	private static readonly float FRAME_CENTER = UseStaminaSceneController.FRAME_WIDTH * 0.5f;

    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;
    /// <summary>
    /// The session objects are cached once in Start and shared by both button handlers below.
    /// </summary>
    private GameUserSession session;
    private UserStoreroom storeroom;
    private UserProperties userProps;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
        callback = (System.Action<bool>)sceneParams ["callback"];
        session = GameUserSession.Instance;
        storeroom = session.userStoreroom;
        userProps = session.userProperties;

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        // The close handler is wired before the mode branch, so it exists in both modes.
        frame.closeButton.onClick.AddListener (() => {
            //call back quit
            callback(false);
            SceneBack();
        });
        // The mode is chosen once when the dialog is built; later changes to the stamina count do
        // not swap the buttons.
        if (storeroom.stamina > 0) {
            Button useBtn = UiUtils.createButton (frame.gameObject, UseStaminaSceneController.FRAME_CENTER, 50, "使用");
            useBtn.onClick.AddListener (() => {
                // The use button has no diamond check, because it consumes an owned bottle rather
                // than buying one.
                WebTransaction transaction = QuestDao.useStaminaBottle((bool isServerOk) => {
                    if(isServerOk) {
                        // The local bottle count drops by one only after the server confirms the
                        // use.
                        --storeroom.stamina;
                        callback(true);
                    } else {
                        callback(false);
                    }
                    // Here the callback runs before the scene closes, the reverse of the order in
                    // the close handler.
                    SceneBack();
                });
                LomWebHandler.handleWebTransaction(this, transaction);
            });
        } else {
            Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseStaminaSceneController.FRAME_CENTER, 65);
            ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
            // Read when the button is built and used for the label and for the deduction on
            // success.
            int diamonCost = ConfigDao.getInt(CostConstants.STAMINA_COST);
            Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
            costTx.fontSize = 26;
            costTx.fontStyle = FontStyle.Bold;
            Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "购买并使用");
            buyUseTx.fontSize = 26;
            buyBtn.onClick.AddListener (() => {
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
                // The check reads the configured cost again at click time, while the deduction
                // below uses the value read when the button was built.
                if (userProps.diamond >= ConfigDao.getInt(CostConstants.STAMINA_COST)) {
                    WebTransaction transaction = QuestDao.buyAndUseStaminaBottle((bool isServerOk) => {
                        if(isServerOk) {
                            // Only diamonds are adjusted locally; the bottle is bought and used in
                            // one request, so the stored count is not touched.
                            userProps.diamond -= diamonCost;
                            callback(true);
                        } else {
                            callback(false);
                        }
                        SceneBack();
                    });
                    LomWebHandler.handleWebTransaction(this, transaction);
                } else {
                    this.Alert("钻石不足！");
                }
            });
        }

        // The icon grid is built after either branch, so it appears in both modes.
        GameObject gridObj = ImageUtils.UIALBImageFromSprite ("common/common_item_grid", frame.gameObject, 45, 160);
        GameObject staminaItemObj = CommonQuestItemUtils.CreateQuestItem (TileItem.Stamina, gridObj, 67.5f, 64);
        
        Text staminaNameTx = UiUtils.createNormalText (frame.gameObject, 260, 280, "精力药水");
        staminaNameTx.fontSize = 30;
        staminaNameTx.color = UiUtils.ColorFromHex(0xFF330504);
        Text staminaDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30, "精力药水可以完全恢复你的精力，让你可以继续探索");
        staminaDescTx.fontSize = 24;
        staminaDescTx.color = UiUtils.ColorFromHex(0xFF330504);
        staminaDescTx.horizontalOverflow = HorizontalWrapMode.Wrap; 
        staminaDescTx.alignment = TextAnchor.MiddleLeft;
    }
}
