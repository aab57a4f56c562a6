/*
 * Reports the outcome of a mine battle through the main party's lead card, using a win or lose
 * message chosen from the battle result. The close and confirm buttons both send the matching win
 * or lose status code to the callback. Neither handler here calls SceneBack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class MineBattleResultSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 600;
    private static readonly float FRAME_HEIGHT = 350;
    private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

    private BattleResult battleResult;
    private System.Action<int> callback;

    void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> param = LomSceneManager.popSceneParams();
        this.battleResult = (BattleResult)param["battleResult"];
        this.callback = (System.Action<int>)param["callback"];

        // 英雄信息
        Card hero = GameUserSession.Instance.partyInfoData[QuestMode.Main].parties[0].partyCards[0];
        // 提示信息
        string msg = battleResult.isWinner ? "你已成功攻下此矿！" : "我们的力量还不够，加强卡牌再来试试吧！";

        // The hero is the first card of the first main-mode party, so that party and that card
        // must exist.
        HeroDialogFrame frame = HeroDialogFrame.Create(this, canvas.gameObject, 
            BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, hero, msg);

        frame.closeButton.onClick.AddListener(() => {
            callback(battleResult.isWinner ? BattleResult.STATUS_WIN : BattleResult.STATUS_LOSE);
        });
        frame.confirmButton.onClick.AddListener(() => {
            callback(battleResult.isWinner ? BattleResult.STATUS_WIN : BattleResult.STATUS_LOSE);
        });
    }
}
