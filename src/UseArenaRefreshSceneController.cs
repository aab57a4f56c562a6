using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog offering to refresh the arena opponents at once for gems while the free refresh is
/// still "time" seconds away; the caller re-enters the arena when it gets true.
/// </summary>
[System.CLSCompliant(false)]
public class UseArenaRefreshSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = UseArenaRefreshSceneController.FRAME_WIDTH * 0.5f;

    private int time;
    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        // "time", "rechargeSprite" and "callback" are all required; a missing key throws before
        // the dialog is built.
        time = (int)sceneParams ["time"];
        rechargeSprite = (RechargeButton)sceneParams ["rechargeSprite"];
        callback = (System.Action<bool>)sceneParams ["callback"];

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        Button buyBtn = UiUtils.CreateCommonBuyButton (frame.gameObject, UseArenaRefreshSceneController.FRAME_CENTER, 65);
        ImageUtils.UIImageFromSprite ("common/common_diamond", buyBtn.gameObject, 55, 58);
        // The cost is read once, so the same number is shown, checked and subtracted.
        int diamonCost = ConfigDao.getInt(CostConstants.ARENA_REFRESH_COST);
        Text costTx = UiUtils.createNormalText (buyBtn.gameObject, 100, 58, diamonCost.ToString ());
        costTx.fontSize = 26;
        costTx.fontStyle = FontStyle.Bold;
        Text buyUseTx = UiUtils.createNormalText (buyBtn.gameObject, 210, 58, "立即刷新");
        buyUseTx.fontSize = 26;
        buyBtn.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            UserProperties userProps = GameUserSession.Instance.userProperties;
            // The check uses the locally held diamond count. When it is short, no request is sent.
            if (userProps.diamond >= diamonCost) {
                WebTransaction transaction = ArenaDao.buyRefresh((bool isServerOk) => {
                    // SceneBack runs before the callback on both results, so the dialog is already
                    // gone when the caller acts.
                    SceneBack();
                    if(isServerOk) {
                        // Diamonds are only subtracted locally after the server reports success,
                        // and then the recharge button is redrawn.
                        userProps.diamond -= diamonCost;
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
        // Closing reports false, the same as a server failure, so the caller cannot tell a cancel
        // from a failed refresh.
        frame.closeButton.onClick.AddListener (() => {
            //call back quit
            callback(false);
            SceneBack();
        });

        Text nameTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "刷新对手");
        nameTx.fontSize = 30;
        nameTx.color = UiUtils.ColorFromHex(0xFF330504);
        // The wait until the next free refresh is shown as it was when the dialog opened.
        Text descTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 200, 490, 30,
            string.Format("{0}后可以免费刷新，需要花费{1}钻石立即刷新对手吗？", DateUtils.formatRemainTime(time), diamonCost));
        descTx.fontSize = 24;
        descTx.color = UiUtils.ColorFromHex(0xFF330504);
        descTx.horizontalOverflow = HorizontalWrapMode.Wrap;
        descTx.alignment = TextAnchor.MiddleCenter;
    }
}
