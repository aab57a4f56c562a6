using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Shows the items won when a garrison ends, one icon (or card) and amount each in a row; either
/// button closes it and tells the building info scene through the callback.
/// </summary>
[System.CLSCompliant(false)]
public class GarrisonRewardsSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = GarrisonRewardsSceneController.FRAME_WIDTH * 0.5f;
    private static readonly float ITEM_GAP = 130f;
    private static readonly int CARD_WIDTH = 100;
    private static readonly int CARD_HEIGHT = 150;

    private List<GarrisonItem> rewards;
    private System.Action<bool> callback;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        rewards = (List<GarrisonItem>)sceneParams ["rewards"];
        callback = (System.Action<bool>)sceneParams ["callback"];

        DialogFrame frame = DialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        // This scene is popped first; the caller's callback then pops the building info scene.
        UnityAction okCallback = delegate {
            SceneBack();
            callback(true);
        };
        frame.closeButton.onClick.AddListener(okCallback);
        frame.confirmButton.onClick.AddListener(okCallback);

        Text titleTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "驻守结束，你获得了以下物品：");
        titleTx.fontSize = 26;
        titleTx.color = UiUtils.ColorFromHex(0xFF330504);

        float itemY = 180;
        for (int i = 0; i < rewards.Count; i++) {
            GarrisonItem reward = rewards[i];
            // Items are centred as a row, e.g. three items sit at 170, 300 and 430.
            float itemX = FRAME_CENTER + (i - (rewards.Count - 1) * 0.5f) * ITEM_GAP;
            if (reward.item == GarrisonItem.GarrisonRewardItem.Card) {
                CardFrame.Builder()
                    .setController(this)
                    .setContainer(frame.gameObject)
                    .setX(itemX)
                    .setY(itemY)
                    .setWidth(CARD_WIDTH)
                    .setHeight(CARD_HEIGHT)
                    .setCard(reward.card)
                    .build();
            } else {
                // The two enums share item names but not numbers, so the item is matched by name;
                // names TileItem lacks (AtkHp, SpeedUp) fall back to the treasure box icon.
                TileItem tileItem;
                System.Enum.TryParse(reward.item.ToString(), out tileItem);
                GameObject itemObj = CommonQuestItemUtils.CreateQuestItem (tileItem, frame.gameObject, itemX, itemY);
                UiUtils.SetScale (itemObj, 0.6f);
            }
            Text amountTx = UiUtils.createNormalText (frame.gameObject, itemX + 40, itemY - 50, string.Format("×{0}", reward.amount));
            amountTx.fontSize = 24;
            amountTx.color = UiUtils.ColorFromHex(0xFF330504);
        }
        SoundManager.Instance.play (SoundEnum.TREASURE3);
    }
}
