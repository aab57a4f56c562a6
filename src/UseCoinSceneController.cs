/*
 * Shows a dialog offering to buy a given number of coins with diamonds. Start pops the parameters
 * pushed for this scene (coin amount, a RechargeButton and a bool callback), builds the frame,
 * prices the purchase and wires the buy and close buttons. Buying first checks the local diamond
 * balance, then sends the purchase as a web transaction. When the server answers, the scene
 * closes; only on success are the local diamond and coin totals adjusted, the recharge button
 * refreshed and the callback given true. Closing the dialog or a failed purchase reports false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class UseCoinSceneController : BaseSceneController {

	public Canvas canvas;
	private static readonly float FRAME_WIDTH = 600f;
	private static readonly float FRAME_HEIGHT = 350f;
	private static readonly float FRAME_CENTER = UseCoinSceneController.FRAME_WIDTH * 0.5f;

	private int coin;
	private RechargeButton rechargeSprite;
	private System.Action<bool> callback;

	private void Start() {
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		// The keys "coin", "rechargeSprite" and "callback" must be present with these exact types,
		// or the indexer or the casts below throw during Start.
		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
		coin = (int)sceneParams ["coin"];
		rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
		callback = (System.Action<bool>)sceneParams ["callback"];

		BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
			BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
		Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseCoinSceneController.FRAME_CENTER, 65);
		ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
		// Multiplying by 1.0 forces floating division so Ceiling can round up: 250 coins at a rate
		// of 100 gives 2.5, charged as 3 diamonds, where integer division would give 2.
		int diamonCost = (int)System.Math.Ceiling ((1.0 * coin) / ConfigDao.getInt(CostConstants.DIAMON_COIN_COST));
		Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
		costTx.fontSize = 26;
		costTx.fontStyle = FontStyle.Bold;
		Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "购买并使用");
		buyUseTx.fontSize = 26;
		buyBtn.onClick.AddListener (() => {
			SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
			GameUserSession session = GameUserSession.Instance;
			UserProperties userProps = session.userProperties;
			// The balance is checked locally before any request; when it is short, only the alert
			// is shown and no transaction is sent.
			if (userProps.diamond >= diamonCost) {
				WebTransaction transaction = CardDao.buyCoin(coin, (bool isServerOk) => {
					// Runs before the result check, so the dialog closes on both success and
					// failure.
					SceneBack();
					if(isServerOk) {
						// Local totals change only after the server confirms, so the session
						// reflects the purchase without fetching it again.
						userProps.diamond -= diamonCost;
						userProps.coin += coin;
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
		// Reports false before closing, so the caller gets the same result as a failed purchase.
		frame.closeButton.onClick.AddListener (() => {
			//call back quit
			callback(false);
			SceneBack();
		});

		// The coin icon is a child of the grid image, so its position is relative to that grid.
		GameObject gridObj = ImageUtils.UIALBImageFromSprite ("common/common_item_grid", frame.gameObject, 45, 160);
		GameObject coinItemObj = CommonQuestItemUtils.CreateQuestItem (TileItem.Coin, gridObj, 67.5f, 64);

		Text coinNameTx = UiUtils.createNormalText (frame.gameObject, 265, 280, "金币");
		coinNameTx.fontSize = 30;
		coinNameTx.color = UiUtils.ColorFromHex(0xFF330504);
		Text coinDescTx = UiUtils.createNormalText (frame.gameObject, 390, 220, 390, 30, "你的金币不足，你要花费钻石来购买吗？");
		coinDescTx.fontSize = 24;
		coinDescTx.color = UiUtils.ColorFromHex(0xFF330504);
		coinDescTx.horizontalOverflow = HorizontalWrapMode.Wrap;
		coinDescTx.alignment = TextAnchor.MiddleLeft;
	}
}
