using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The town guide for the story task. A task not yet started is offered and accepted on the
/// server; a finished task shows its rewards (already added to the session by the town) and is
/// completed on the server. The quest map then plays the task's scenes in QuestTaskSceneController.
/// </summary>
[System.CLSCompliant(false)]
public class TaskGuideSceneController : BaseSceneController {

    public Canvas canvas;
    private static readonly float FRAME_WIDTH = 600f;
    private static readonly float FRAME_HEIGHT = 350f;
    private static readonly float FRAME_CENTER = TaskGuideSceneController.FRAME_WIDTH * 0.5f;
    private static readonly float ITEM_GAP = 130f;
    private static readonly int CARD_WIDTH = 100;
    private static readonly int CARD_HEIGHT = 150;

    private System.Action callback;
    private QuestTask task;

    private void Start() {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams ();
        callback = (System.Action)sceneParams ["callback"];
        task = QuestTaskDao.TASK;

        // No close button: the town reopens the guide while the task stays not started or
        // finished, so the guide is left only through its action.
        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject,
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, false);

        if (sceneParams.ContainsKey ("rewards")) {
            showFinishedTask (frame, (List<Reward>)sceneParams ["rewards"]);
        } else {
            showNewTask (frame);
        }
    }

    private void showNewTask(BaseDialogFrame frame) {
        Text titleTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "新任务");
        titleTx.fontSize = 30;
        titleTx.color = UiUtils.ColorFromHex(0xFF330504);
        // The task is presented by the title of its first story scene.
        Text descTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 200, 490, 30, task.questStory.storyScenes[0].title);
        descTx.fontSize = 24;
        descTx.color = UiUtils.ColorFromHex(0xFF330504);
        descTx.horizontalOverflow = HorizontalWrapMode.Wrap;

        Button acceptBtn = UiUtils.createButton (frame.gameObject, FRAME_CENTER, 50, "接受任务");
        acceptBtn.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            WebTransaction transaction = QuestTaskDao.accept((bool isServerOk) => {
                if (isServerOk) {
                    // Started shows the task flag and task bar on the quest map.
                    task.status = UserTaskStatus.Started;
                    SceneBack();
                    callback();
                } else {
                    Alert("出错了！");
                }
            });
            LomWebHandler.handleWebTransaction(this, transaction);
        });
    }

    private void showFinishedTask(BaseDialogFrame frame, List<Reward> rewards) {
        Text titleTx = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "任务完成！你获得了以下奖励：");
        titleTx.fontSize = 26;
        titleTx.color = UiUtils.ColorFromHex(0xFF330504);

        List<RewardItem> items = new List<RewardItem>();
        foreach (Reward reward in rewards) {
            items.AddRange(reward.rewardItems);
        }
        float itemY = 180;
        for (int i = 0; i < items.Count; i++) {
            RewardItem item = items[i];
            float itemX = FRAME_CENTER + (i - (items.Count - 1) * 0.5f) * ITEM_GAP;
            createRewardItem (frame.gameObject, item, itemX, itemY);
            Text amountTx = UiUtils.createNormalText (frame.gameObject, itemX + 40, itemY - 50, string.Format("×{0}", item.amount));
            amountTx.fontSize = 24;
            amountTx.color = UiUtils.ColorFromHex(0xFF330504);
        }

        Button okBtn = UiUtils.createButton (frame.gameObject, FRAME_CENTER, 50, "确定");
        okBtn.onClick.AddListener (() => {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            WebTransaction transaction = QuestTaskDao.complete(this, () => {
                // Marked locally, as QuestTaskSceneController marks Finished, so the town moves
                // on to its notices without another fetch.
                task.status = UserTaskStatus.End;
                SceneBack();
                callback();
            });
            LomWebHandler.handleWebTransaction(this, transaction);
        });
        SoundManager.Instance.play (SoundEnum.TREASURE3);
    }

    private void createRewardItem(GameObject container, RewardItem item, float x, float y) {
        RewardItem.ArenaRewardItemType type = item.type;
        if (type == RewardItem.ArenaRewardItemType.Card) {
            CardFrame.Builder()
                .setController(this)
                .setContainer(container)
                .setX(x)
                .setY(y)
                .setWidth(CARD_WIDTH)
                .setHeight(CARD_HEIGHT)
                .setCard(item.card)
                .build();
            return;
        }
        GameObject itemObj;
        if (type == RewardItem.ArenaRewardItemType.GuildContribution) {
            itemObj = CommonQuestItemUtils.CreateGuildContribCoin (container, x, y);
        } else {
            // Both ticket kinds show the arena ticket; the other item names match TileItem's.
            TileItem tileItem = TileItem.Ticket;
            if (type != RewardItem.ArenaRewardItemType.ArenaTicket) {
                System.Enum.TryParse(type.ToString(), out tileItem);
            }
            itemObj = CommonQuestItemUtils.CreateQuestItem (tileItem, container, x, y);
        }
        UiUtils.SetScale (itemObj, 0.6f);
    }
}
