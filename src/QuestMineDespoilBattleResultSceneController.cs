/*
 * Shows what happened when the player's convoy was ambushed on a mine run. A win and a loss get
 * different messages, and a loss that leaves nothing also sets the quest status back to Quest.
 * Either dialog button closes the scene and sends 0 for a win or 1 for a loss to the callback from
 * the scene params.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CLSCompliant(false)]
public class QuestMineDespoilBattleResultSceneController : BaseSceneController
{

  public Canvas canvas;

  private static readonly float FRAME_WIDTH = 600;
  private static readonly float FRAME_HEIGHT = 350;

  private BattleResult battleResult;
  private Action<int> callback;

  private GameUserSession session;

  void Start()
  {
    canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
    Dictionary<string, object> dict = LomSceneManager.popSceneParams();

    battleResult = (BattleResult)dict["battleResult"];

    callback = (Action<int>)dict["callback"];

    session = GameUserSession.Instance;

    //リギースをセット
    Card rigeeCard = session.partyInfoData[QuestMode.Main].parties[0].partyCards[0];

    string dialogContent = null;
    if (battleResult.isWinner)
    {
      dialogContent = "成功抵达住了敌人的埋伏！运送的资源亦安然无恙！";
    }
    else
    {
      int baseMight = battleResult.baseMight;
      int aliveMight = battleResult.aliveMight;
      // The message takes aliveMight as {0} and baseMight as {1}. A baseMight of 0 or less uses
      // the "all lost" text and sets the quest status back to Quest.
      if (baseMight > 0)
      {
        dialogContent = string.Format("你被埋伏的队伍击败了，丢失资源{0}，剩余{1}！", aliveMight, baseMight);
      }
      else
      {
        dialogContent = "你被埋伏的队伍击败了，运送的资源被洗劫一空！";
        session.sessionUser.questStatus = QuestStatus.Quest;
      }
    }

    HeroDialogFrame heroDialogFrame = HeroDialogFrame.Create(this, canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, rigeeCard, dialogContent);

    // Close and confirm share this action, so both report the same result.
    UnityAction onButtonClickAction = () =>
     {
       SceneBack();//QuestMineDespoilSceneControllerのpopsceneparamsに失敗した場合があるので暫定対処
       callback(battleResult.isWinner ? 0 : 1);
     };
    heroDialogFrame.closeButton.onClick.AddListener(onButtonClickAction);
    heroDialogFrame.confirmButton.onClick.AddListener(onButtonClickAction);
  }
}
