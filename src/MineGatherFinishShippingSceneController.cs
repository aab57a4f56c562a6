/*
 * Shows the result of a completed resource delivery, using a server response passed in by the
 * caller. Start picks the resource icon and reward multiplier from the mine type, prints the
 * delivered amount and, for guild mines, shows the guild contribution earned. It also applies the
 * gain to the session's user properties: guild contribution for most types, diamonds for personal
 * diamond mines. Both buttons close the scene and report true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineGatherFinishShippingSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 600;
    private static readonly float FRAME_HEIGHT = 350;
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    private static readonly string MSG1 = "资源运送完成！";
    /// <summary>
    /// The {0,2} item pads the reward to at least two characters, so 5 prints as " 5".
    /// </summary>
    private static readonly string MSG2 = "资源运送完成，获得{0,2}公会贡献币。";

    private System.Action<bool> callback;
    private LomResponse<UserMineStatus> response;

    private GameUserSession session;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        this.response = (LomResponse<UserMineStatus>)param["response"];
        this.callback = (System.Action<bool>)param["callback"];

        this.session = GameUserSession.Instance;

        BaseDialogFrame frame = UiUtils.createBaseDialogFrame(canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, true);
        frame.closeButton.onClick.AddListener(() =>
        {
            SceneBack();
            callback(true);
        });

        Button btn = UiUtils.createButton(frame.gameObject, FRAME_WIDTH * 0.5f, 55, "确定");
        btn.onClick.AddListener(() =>
        {
            SceneBack();
            callback(true);
        });

        float iconX = 300;
        float iconY = 150;

        UserMineStatus us = response.data;
        int amount = us.amount;
        // Reward starts as the delivered amount and is scaled by type below: crystal and diamond
        // times 10, wood and mineral times 5. For example, 7 crystal gives 70, while personal
        // diamonds keep the raw amount.
        int reward = amount;
        GameMine mine = us.currentMine;
        MineType type = mine.type;
        GameObject questItemSprite = null;
        switch (type)
        {
            case MineType.Crystal:
                questItemSprite = CommonQuestItemUtils.CreateQuestItem(TileItem.Crystal, frame.gameObject, iconX, iconY);
                reward *= 10;
                break;
            case MineType.Diamond:
                questItemSprite = CommonQuestItemUtils.CreateQuestItem(TileItem.PileOfDiamond, frame.gameObject, iconX, iconY);
                reward *= 10;
                break;
            case MineType.Wood:
                questItemSprite = CommonQuestItemUtils.CreateQuestItem(TileItem.Wood, frame.gameObject, iconX, iconY);
                reward *= 5;
                break;
            case MineType.Mineral:
                questItemSprite = CommonQuestItemUtils.CreateQuestItem(TileItem.Mineral, frame.gameObject, iconX, iconY);
                reward *= 5;
                break;
            case MineType.PersonalDiamond:
                questItemSprite = CommonQuestItemUtils.CreateQuestItem(TileItem.Diamond, frame.gameObject, iconX, iconY);
                break;
        }

        UserProperties userProps = session.userProperties;

        RectTransform itemRect = questItemSprite.GetComponent<RectTransform>();
        // Places the count to the right of the icon, at half the icon's scaled width plus a 50
        // gap; a width of 100 at scale 1 puts it at 400.
        float numberX = iconX + itemRect.sizeDelta.x * 0.5f * itemRect.localScale.x + 50;

        Text amountText = UiUtils.createNormalText(frame.gameObject, numberX, iconY, string.Format("×{0}", amount));
        amountText.color = UiUtils.ColorFromHex(0xff330504);
        amountText.fontSize = 28;

        // 提示信息
        string msg = type == MineType.PersonalDiamond ? MSG1 : string.Format(MSG2, reward);
        // Personal diamond deliveries get the plain message, since they earn no guild
        // contribution.
        Text infoText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER, 275, msg);
        infoText.color = UiUtils.ColorFromHex(0xff330504);
        infoText.fontSize = 24;

        if (type != MineType.PersonalDiamond)
        {
            // 公会贡献图标
            GameObject guildCoinSprite = ImageUtils.UIImageFromSprite("common/common_guild_contribution", frame.gameObject, FRAME_CENTER - 30, 240);

            // 公会贡献数量
            Text guildCoinText = UiUtils.createNormalText(frame.gameObject, FRAME_CENTER + 15, 240, string.Format("+{0}", reward));
            guildCoinText.color = UiUtils.ColorFromHex(0xff330504);
            guildCoinText.fontSize = 24;
            UiUtils.leftMiddleAlignText(guildCoinText, FRAME_CENTER + 5);

            // The session totals are updated here, when the dialog is built, not when a button is
            // pressed.
            userProps.guildContrib += reward;
        }
        else
        {
            userProps.diamond += amount;
        }
    }
}
