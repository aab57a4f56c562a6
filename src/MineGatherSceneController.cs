/*
 * Dialog opened at a mine to start hauling its resource. Start reads the mine, the player's mine
 * status and a callback, then shows one of several messages: no stock yet, a haul already under
 * way, workers resting with a countdown, or the party's food use and spare worker capacity. Only
 * when spare capacity exists does the button become a shipping button. That button starts the haul
 * on the server and then opens the shipping-start scene; in every other case it just closes. The
 * close button reports false, and the other paths report true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineGatherSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 600;
    private static readonly float FRAME_HEIGHT = 350;
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    private GameMine mine;
    private UserMineStatus userMineStatus;
    private System.Action<bool> callback;

    private GameUserSession session;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        mine = (GameMine)param["mine"];
        userMineStatus = (UserMineStatus)param["userMineStatus"];
        callback = (System.Action<bool>)param["callback"];

        this.session = GameUserSession.Instance;

        BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);
        frame.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
            callback(false);
        });

        Button btn = UiUtils.createButton(frame.gameObject, FRAME_WIDTH * 0.5f, 55, "确定");
        // Default action for the button: close and report true. The shipping branch below replaces
        // it before it is attached.
        UnityAction btnClick = () =>
        {
            SceneBack();
            callback(true);
        };

        MineType type = mine.type;
        MineTypeAttributes mineAttr = MineTypeAttributes.For(type);

        // 标题
        Text headerText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 300, string.Format("{0}，存量{1}", mineAttr.mineDesc, mine.amount));
        headerText.fontSize = 30;
        headerText.color = UiUtils.ColorFromHex(0xff330504);

        // 矿场存量大于0
        if (mine.amount > 0)
        {
            // 运送中
            if (userMineStatus.started)
            {   
                // Checks run in order: stock first, then an active haul, then the rest timer, and
                // only then food. A haul already in progress blocks a new load, and the button
                // stays a plain close.
                Text warnText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 230, 460, 30, "你有正在运送中的资源，不能重新装载！");
                warnText.color = UiUtils.ColorFromHex(0xff330504);
                warnText.fontSize = 24;
                warnText.horizontalOverflow = HorizontalWrapMode.Wrap;
                warnText.alignment = TextAnchor.UpperCenter;
            }
            else if (userMineStatus.time > 0)
            {
                // A positive time means the workers are still resting, so it is shown as a
                // formatted remaining time.
                string remainTime = DateUtils.formatRemainTime(userMineStatus.time);
                Text warnText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 230, 420, 30, string.Format("工人们正在休息，距下次运送时间还有{0}！", remainTime));
                warnText.color = UiUtils.ColorFromHex(0xff330504);
                warnText.fontSize = 24;
                warnText.horizontalOverflow = HorizontalWrapMode.Wrap;
                warnText.alignment = TextAnchor.UpperCenter;
            }
            else
            {
                GameObject foodSprite = ImageUtils.UIImageFromSprite("common/common_food_icon", frame.gameObject, 105, 240);

                int personLimit = UserVarDao.getInt(PartyConstants.FOOD_LIMIT);
                int useFood = session.partyInfoData[QuestMode.Main].food;
                // Not clamped here; zero or a negative value falls through to the no-capacity
                // message below. With a limit of 30 and 21 used, 9 workers can carry 4 units, half
                // rounded down.
                int remainFood = personLimit - useFood;

                Text remainText = UiUtils.createNormalText(frame.gameObject, 163, 240, string.Format("{0}/{1}", useFood.ToString(), personLimit.ToString()));
                remainText.color = UiUtils.ColorFromHex(0xff330504);
                remainText.fontSize = 24;

                Text foodText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 240, 460, 30, string.Format("当前队伍共占用{0}人口!", useFood));
                foodText.color = UiUtils.ColorFromHex(0xff330504);
                foodText.fontSize = 24;
                foodText.horizontalOverflow = HorizontalWrapMode.Wrap;
                foodText.alignment = TextAnchor.UpperCenter;
                UiUtils.leftMiddleAlignText(foodText, 215);

                if (remainFood > 0)
                {
                    string msg = string.Format("你的队伍还可以容纳{0}个工人，他们最多可以为你运送{1}{2}!", remainFood, remainFood / 2, mineAttr.mineName);
                    Text warnText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 180, 460, 30, msg);
                    warnText.color = UiUtils.ColorFromHex(0xff330504);
                    warnText.fontSize = 24;
                    warnText.horizontalOverflow = HorizontalWrapMode.Wrap;
                    warnText.alignment = TextAnchor.UpperCenter;

                    // Relabels the existing button rather than creating another one.
                    btn.GetComponentInChildren<Text>().text = "运送";

                    btnClick = () => {
                        // After the server answers, the shipping-start scene gets the mine and the
                        // raw response. Its callback closes this dialog and reports true, whatever
                        // status it passes.
                        WebTransaction tran = MineDao.startGather((LomResponse<UserMineStatus> response) =>
                        {
                            Dictionary<string, object> backParam = new Dictionary<string, object>();
                            backParam.Add("mine", mine);
                            backParam.Add("response", response);
                            System.Action<int> backCallback = (int status) => {
                                SceneBack();
                                callback(true);
                            };
                            backParam.Add("callback", backCallback);
                            LomSceneManager.pushScene(this, typeof(MineGatherStartShippingSceneController), backParam, true);
                        });
                        LomWebHandler.handleWebTransaction(this, tran);
                    };
                }
                else
                {
                    Text warnText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 180, 460, 30, "当前队伍无法容纳足够的工人进行运送!");
                    warnText.color = UiUtils.ColorFromHex(0xff330504);
                    warnText.fontSize = 24;
                    warnText.horizontalOverflow = HorizontalWrapMode.Wrap;
                    warnText.alignment = TextAnchor.UpperCenter;
                }
            }
        }
        else
        {
            Text warnText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 230, 460, 30, "矿场的守卫说道：“大人，很抱歉，现在还没有生产出资源。请迟点再来吧！”");
            warnText.color = UiUtils.ColorFromHex(0xff330504);
            warnText.fontSize = 24;
            warnText.horizontalOverflow = HorizontalWrapMode.Wrap;
            warnText.alignment = TextAnchor.UpperCenter;
        }

        // Attached last because AddListener takes the delegate value at this point. Attaching it
        // earlier would keep the default close action even when the shipping branch reassigns it.
        btn.onClick.AddListener(btnClick);
    }
}
