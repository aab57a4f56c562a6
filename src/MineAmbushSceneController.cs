/*
 * Asks the player to set an ambush at a mine, which costs an invisibility potion. Start unpacks
 * the mine, recharge button and callback from the scene parameters, then lays out the description,
 * the potion cost and the party's food capacity. Pressing the ambush button runs ambush, which
 * either uses a stored potion or first opens a potion-purchase scene. It then runs doAmbush, which
 * starts the ambush on the server. The callback gets true once the success alert is dismissed, and
 * false if the dialog is closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineAmbushSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 600;
    private static readonly float FRAME_HEIGHT = 350;
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    private GameMine mine;
    private RechargeButton rechargeSprite;
    private System.Action<bool> callback;

    private GameUserSession session;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        this.mine = (GameMine)param["mine"];
        this.rechargeSprite = (RechargeButton)param["rechargeSprite"];
        this.callback = (System.Action<bool>)param["callback"];

        this.session = GameUserSession.Instance;

        BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);
        frame.closeButton.onClick.AddListener(() => {
            SceneBack();
            callback(false);
        });

        MineType type = mine.type;
        // Supplies the mine's display description and resource name used in the texts below.
        MineTypeAttributes mineAttr = MineTypeAttributes.For(type);

        // 标题
        Text headerText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 310, string.Format("在{0}埋伏", mineAttr.mineDesc));
        headerText.color = UiUtils.ColorFromHex(0xff330504);
        headerText.fontSize = 30;

        // 内容
        Text contentText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 255, 400, 30, string.Format("在{0}埋伏，打败经过的运送队伍，抢夺其运送的{1}!", mineAttr.mineDesc, mineAttr.mineName));
        contentText.color = UiUtils.ColorFromHex(0xff330504);
        contentText.fontSize = 24;
        contentText.horizontalOverflow = HorizontalWrapMode.Wrap;

        GameObject drugSprite = ImageUtils.UIImageFromSprite("common/common_invisibility_potion", frame.gameObject, 70, 180);
        UiUtils.SetScale(drugSprite, 0.4f);

        // The cost shown is always a single potion, matching the text beside it.
        Text drugValue = UiUtils.createNormalText(frame.gameObject, 125, 180, "1");
        drugValue.color = UiUtils.ColorFromHex(0xff330504);

        Text drugText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 180, "消耗1瓶隐形药水能让你埋伏12小时!");
        drugText.color = UiUtils.ColorFromHex(0xff330504);
        UiUtils.leftMiddleAlignText(drugText, 180);

        // 粮食
        GameObject foodSprite = ImageUtils.UIImageFromSprite("common/common_food_icon", frame.gameObject, 70, 120);

        int personLimit = UserVarDao.getInt(PartyConstants.FOOD_LIMIT);
        int useFood = session.partyInfoData[QuestMode.Main].food;
        // Spare capacity is the food limit minus what the main party uses, clamped at zero so the
        // message never shows negative workers. The amount carried is half of that, rounded down:
        // a limit of 30 with 21 used gives 9 workers and 4 units.
        int remainFood = personLimit - useFood;
        if (remainFood < 0)
        {
            remainFood = 0;
        }

        // Shows used over limit, not the remainder.
        Text foodValueText = UiUtils.createNormalText(frame.gameObject, 128, 120, string.Format("{0}/{1}", useFood.ToString(), personLimit.ToString()));
        foodValueText.color = UiUtils.ColorFromHex(0xff330504);

        Text foodText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 120, 400, 30, string.Format("你的队伍还可以容纳{0}个工人，他们最多可以为你运送{1}{2}!", remainFood, remainFood / 2, mineAttr.mineName));
        foodText.color = UiUtils.ColorFromHex(0xff330504);
        foodText.horizontalOverflow = HorizontalWrapMode.Wrap;
        UiUtils.leftMiddleAlignText(foodText, 180);

        // “埋伏”按钮
        Button ambushButton = UiUtils.createButton(frame.gameObject, FRAME_CENTER, 50, "埋伏");
        ambushButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
            this.ambush();
        });
    }

    private void ambush()
    {
        UserStoreroom store = session.userStoreroom;
        // The potion count lives in the session storeroom; a held potion is taken from it here,
        // before the server call.
        if (store.invisibilityPotion > 0)
        {
            store.invisibilityPotion--;
            this.doAmbush();
        }
        else
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("rechargeSprite", this.rechargeSprite);
            // Runs the ambush only if the purchase scene reports success; otherwise this dialog
            // stays open.
            System.Action<bool> backCallback = (bool isOk) =>
            {
                if (isOk)
                {
                    this.doAmbush();
                }
            };
            param.Add("callback", backCallback);

            LomSceneManager.pushScene(this, typeof(UseInviPotionSceneController), param, true);
        }
    }

    private void doAmbush()
    {
        // Status 0 shows a success alert whose dismissal closes the scene and reports true. Status
        // 1 means the server found no potion, and other values are errors; both leave the dialog
        // open.
        System.Action<int> transCallback = (int status) =>
        {
            if (status == 0)
            {
                Alert("埋伏成功！", () =>
                {
                    this.SceneBack();
                    this.callback(true);
                });
            }
            else if (status == 1)
            {
                this.Alert("隐形药水不足！");
            }
            else
            {
                this.Alert("出错了！");
            }
        };
        WebTransaction transaction = MineDao.startAmbush(transCallback);
        LomWebHandler.handleWebTransaction(this, transaction);
    }
}
