/*
 * Confirms an attack on a mine, showing its stock and the diamond cost read from config.
 * Confirming asks the server for the mine's owner, closes the scene and passes that user to the
 * callback. Closing passes null instead, so the caller can tell the two apart. This scene itself
 * only fetches the owner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineAttackSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 600;
    private static readonly float FRAME_HEIGHT = 350;

    private GameMine mine;
    private System.Action<User> callback;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        this.mine = (GameMine)param["mine"];
        this.callback = (System.Action<User>)param["callback"];

        BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);
        frame.closeButton.onClick.AddListener(() => {
            SceneBack();
            callback(null);
        });

        // The close happens inside the server response, so the dialog stays up until the owner
        // arrives.
        Button btn = UiUtils.createButton(frame.gameObject, FRAME_WIDTH * 0.5f, 55, "确定");
        btn.onClick.AddListener(() =>
        {
            WebTransaction tran = MineDao.getOwner((User owner) =>
            {
                SceneBack();
                callback(owner);
            });
            LomWebHandler.handleWebTransaction(this, tran);
        });

        MineType type = mine.type;
        MineTypeAttributes mineAttr = MineTypeAttributes.For(type);

        // 标题
        Text headerText = UiUtils.createNormalText(frame.gameObject, FRAME_WIDTH * 0.5f, 270, string.Format("{0}，存量{1}", mineAttr.mineDesc, mine.amount));
        headerText.fontSize = 30;
        headerText.color = UiUtils.ColorFromHex(0xff330504);

        // 内容
        Text contentText = UiUtils.createNormalText(frame.gameObject, FRAME_WIDTH * 0.5f, 200, 430, 30, string.Format("你要花费{0}颗钻石攻打这个矿点吗？", ConfigDao.getInt(CostConstants.MINE_ATTACK_COST)));
        contentText.fontSize = 24;
        contentText.color = UiUtils.ColorFromHex(0xff330504);
        contentText.horizontalOverflow = HorizontalWrapMode.Wrap;
        contentText.alignment = TextAnchor.UpperCenter;
    }
}
