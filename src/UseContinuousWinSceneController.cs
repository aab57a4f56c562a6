/*
 * Shows a dialog offering to buy an arena continuous-win bonus for a fixed diamond price read from
 * config. Start pops the recharge button and an int callback from the scene parameters, then
 * builds the frame and wires the buy and close buttons. The buy button checks the local diamond
 * balance and sends a web transaction. The server's reply is a remaining time. A positive value
 * closes the scene, deducts the diamonds locally, refreshes the recharge button and is passed to
 * the callback. Any other reply, and closing the dialog, report -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class UseContinuousWinSceneController : BaseSceneController {

	public Canvas canvas;
	private static readonly float FRAME_WIDTH = 600f;
	private static readonly float FRAME_HEIGHT = 350f;
	private static readonly float FRAME_CENTER = UseContinuousWinSceneController.FRAME_WIDTH * 0.5f;

	private RechargeButton rechargeSprite;
	private System.Action<int> callback;
	private UserProperties userProps;

	private void Start() {
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
		rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
		// The callback receives the remaining bonus time on success and -1 otherwise, so callers
		// must treat -1 as no purchase.
		callback = (System.Action<int>)sceneParams ["callback"];
		userProps = GameUserSession.Instance.userProperties;

		BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject, 
			BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
		Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseContinuousWinSceneController.FRAME_CENTER, 65);
		ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
		// The price is a flat config value and does not depend on any passed amount.
		int diamonCost = ConfigDao.getInt(CostConstants.CONTINUOUS_WIN_COST);
		Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
		costTx.fontSize = 26;
		costTx.fontStyle = FontStyle.Bold;
		Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "购买并使用");
		buyUseTx.fontSize = 26;
		buyBtn.onClick.AddListener (() => {
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
			GameUserSession session = GameUserSession.Instance;
			UserProperties userProps = session.userProperties;
			// With too few diamonds, only the alert is shown and nothing is sent.
			if (userProps.diamond >= diamonCost) {
				WebTransaction transaction = ArenaDao.buyContinuousWin((int cwRemainTime) => {
					SceneBack();
					// Only a positive remaining time counts as success; a zero or negative reply
					// is mapped to -1 and leaves the balance untouched.
					if(cwRemainTime > 0) {
						userProps.diamond -= diamonCost;
						rechargeSprite.refreshDiamond();
						callback(cwRemainTime);
					} else {
						callback(-1);
					}
				});
				LomWebHandler.handleWebTransaction(this, transaction);
			} else {
				this.Alert("钻石不足！");
			}
		});
		// Closes before reporting -1, so the caller sees the same value as a failed purchase.
		frame.closeButton.onClick.AddListener (() => {
			SceneBack();
			//call back quit
			callback(-1);
		});

		// This item icon is placed directly on the frame, not inside a grid image.
		GameObject itemObj = CommonQuestItemUtils.CreateQuestItem (TileItem.ContinuousWin, frame.gameObject, 110, 237);

		Text itemNameTx = UiUtils.createNormalText (frame.gameObject, 335, 280, "连胜奖励（24小时）");
		itemNameTx.fontSize = 30;
		itemNameTx.color = UiUtils.ColorFromHex(0xFF330504);
		Text itemDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30, "在竞技场每场战斗你都能获得10%的力量奖励，每连赢一场更可额外获得1%的奖励加成！");
		itemDescTx.fontSize = 24;
		itemDescTx.color = UiUtils.ColorFromHex(0xFF330504);
		itemDescTx.horizontalOverflow = HorizontalWrapMode.Wrap;
		itemDescTx.alignment = TextAnchor.MiddleLeft;
	}
}
