/*
 * Shows a dialog offering to buy a passed amount of gear material with diamonds. Start pops the
 * amount, the recharge button and a bool callback, converts the amount to a rounded-up diamond
 * price, builds the frame and wires the buy and close buttons. The buy button checks the local
 * diamond balance, then sends a purchase web transaction for the amount. When the server answers,
 * the scene closes. On success the diamonds are deducted, the material is added to the session
 * storeroom, the recharge button is refreshed and the callback is given true. A failure or closing
 * the dialog reports false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class UseGearMaterialSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = UseGearMaterialSceneController.FRAME_WIDTH * 0.5f;

    private int gearMaterial;
	private RechargeButton rechargeSprite;
	private System.Action<bool> callback;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        // The amount of material to buy; it sets both the price and what is added to the storeroom
        // on success.
        gearMaterial = (int)sceneParams ["gearMaterial"];
        rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
        callback = (System.Action<bool>)sceneParams ["callback"];

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseGearMaterialSceneController.FRAME_CENTER, 65);
        ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
        // Divides in floating point and rounds up, so any partial unit costs a whole diamond: 7
        // material at a rate of 5 gives 1.4, charged as 2.
        int diamonCost = (int)System.Math.Ceiling ((1.0 * gearMaterial) / ConfigDao.getInt(CostConstants.DIAMOND_GEAR_MATERIAL_COST));
        Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
        costTx.fontSize = 26;
        costTx.fontStyle = FontStyle.Bold;
        Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "购买并使用");
        buyUseTx.fontSize = 26;
        buyBtn.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            GameUserSession session = GameUserSession.Instance;
            UserProperties userProps = session.userProperties;
            // The storeroom is taken from the session at click time and is updated in the server
            // callback below.
            UserStoreroom storeroom = session.userStoreroom;
            // With too few diamonds, only the alert is shown and no transaction is created.
            if (userProps.diamond >= diamonCost) {
                WebTransaction transaction = GearDao.buyGearMaterial(gearMaterial, (bool isServerOk) => {
                    // Closes before the result branch, so the dialog is dismissed on both success
                    // and failure.
                    SceneBack();
					if(isServerOk) {
						userProps.diamond -= diamonCost;
                        // The local material count grows only after the server confirms the
                        // purchase.
                        storeroom.gearMaterial += gearMaterial;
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
        // Reports false before closing, the same value callers get for a failed purchase.
        frame.closeButton.onClick.AddListener (() => {
            //call back quit
			callback(false);
            SceneBack();
        });

        GameObject gridObj = ImageUtils.UIALBImageFromSprite ("common/common_item_grid", frame.gameObject, 45, 160);
        GameObject gearMaterialObj = CommonQuestItemUtils.CreateQuestItem (TileItem.GearMaterial, gridObj, 67.5f, 64);
        // Scales the created item icon down to 0.3 of its size inside the grid.
        UiUtils.SetScale (gearMaterialObj, 0.3f);

        Text gearMaterialNameTx = UiUtils.createNormalText (frame.gameObject, 260, 280, "秘矿");
        gearMaterialNameTx.fontSize = 30;
        gearMaterialNameTx.color = UiUtils.ColorFromHex(0xFF330504);
        Text gearMaterialDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30, "你的秘矿不足，你要花费钻石来购买吗？");
        gearMaterialDescTx.fontSize = 24;
        gearMaterialDescTx.color = UiUtils.ColorFromHex(0xFF330504);
        gearMaterialDescTx.horizontalOverflow = HorizontalWrapMode.Wrap;
        gearMaterialDescTx.alignment = TextAnchor.MiddleLeft;
    }
}
