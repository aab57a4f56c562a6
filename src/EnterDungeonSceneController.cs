using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm dialog for the dungeon gate on the quest map. It only asks; the caller's callback
/// settles the key and enters the dungeon when it gets true.
/// </summary>
[System.CLSCompliant(false)]
public class EnterDungeonSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = EnterDungeonSceneController.FRAME_WIDTH * 0.5f;

    private System.Action<bool> callback;
    private QuestTreasureData questTreasureData;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        callback = (System.Action<bool>)sceneParams ["callback"];
        questTreasureData = (QuestTreasureData)sceneParams ["questTreasureData"];

        DialogFrame frame = DialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        // The dialog is popped before the callback, since the callback may push the key purchase
        // dialog or start the dungeon.
        frame.confirmButton.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            SceneBack();
            callback(true);
        });
        frame.closeButton.onClick.AddListener (() => {
            SceneBack();
            callback(false);
        });

        Text titleTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "副本之门");
        titleTx.fontSize = 30;
        titleTx.color = UiUtils.ColorFromHex(0xFF330504);

        string msg = "副本之门已经开启，你要进入副本吗？";
        float msgX = FRAME_CENTER;
        float msgWidth = 490;
        if (!questTreasureData.dongeonFree) {
            // Without a free entry one dungeon key is spent; the owned count is shown beside the
            // key icon.
            int dungeonKey = GameUserSession.Instance.userStoreroom.dungeonKey;
            msg = string.Format("进入副本需要消耗1个时光之石（你拥有{0}个），你要进入副本吗？", dungeonKey);
            GameObject keyObj = CommonQuestItemUtils.CreateQuestItem (TileItem.DungeonKey, frame.gameObject, 90, 200);
            UiUtils.SetScale (keyObj, 0.8f);
            msgX = 350;
            msgWidth = 380;
        }
        Text msgTx = UiUtils.createNormalText (frame.gameObject, msgX, 200, msgWidth, 30, msg);
        msgTx.fontSize = 24;
        msgTx.color = UiUtils.ColorFromHex(0xFF330504);
        msgTx.horizontalOverflow = HorizontalWrapMode.Wrap;
    }
}
