/*
 * Shows the dialog line that comes before a quest fight, then opens the pre-battle scene. The
 * player's party comes in as JSON in the web results, and the quest result comes in the scene
 * params. Confirm or close fetches the enemy's parties from the server. It then pushes
 * PreBattleSceneController with the enemy, their party info, a battle type chosen by quest mode,
 * and a wrapped callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class QuestEnemySceneController : BaseSceneController
{
  public Canvas canvas;

  private static readonly float width = 600;
  private static readonly float height = 300;

  void Start()
  {
    canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
    Dictionary<string, string> webResults = LomSceneManager.popWebResults();
    string partyInfoData = webResults[WebRQ.DEFAULT_KEY];
    PartyInfo leftPartyInfo = PartyUtils.PartyInfoFromJson(partyInfoData);

    Dictionary<string, object> dict = LomSceneManager.popSceneParams();
    QuestResult questResult = (QuestResult)dict["questResult"];
    Action<int> callback = (Action<int>)dict["callback"];

    Dialog dialog = questResult.dialog;
    User enemy = questResult.enemy;

    // The player's lead card, the first card of the first party, is the portrait in every case.
    // Only the name changes with the speaker.
    Card leftCard = leftPartyInfo.parties[0].partyCards[0];

    string name;
    if (dialog.speaker == QuestDialogSpeaker.Me)
    {
      name = leftCard.name;
    }
    else
    {
      name = enemy.name;
    }
    HeroDialogFrame frame = HeroDialogFrame.Create(this, canvas.gameObject, cameraCenterX, cameraCenterY, width, height, leftCard, name, dialog.content);

    frame.confirmButton.onClick.AddListener(() =>
    {
      showBattleScene(enemy, callback);
    });

    frame.closeButton.onClick.AddListener(() =>
    {
      showBattleScene(enemy, callback);
    });
  }

  /// <summary>
  /// The pre-battle scene needs the enemy's party info, so it is fetched first. The scene push
  /// happens inside the response handler.
  /// </summary>
  private void showBattleScene(User enemy, Action<int> callback)
  {
    WebTransaction transaction = PartyDao.userPartiesWebTransaction(enemy.id, (PartyInfo partyInfo) =>
    {
      QuestMode questMode = GameUserSession.Instance.sessionUser.questMode;

      BattleType battleType;
      // The main quest mode fights as Quest, and the dungeon as Dungeon.
      if (questMode == QuestMode.Main)
      {
        battleType = BattleType.Quest;
      }
      else
      {
        battleType = BattleType.Dungeon;
      }


      Dictionary<string, object> dict = new Dictionary<string, object>();
      dict.Add("rightPlayer", enemy);
      dict.Add("rightPartyInfo", partyInfo);
      dict.Add("battleType", battleType);
      // Calls sceneBack before passing the result to this scene's callback, so one more scene is
      // closed on the way back up.
      Action<int> callbackWrap = (int obj) =>
      {
        LomSceneManager.sceneBack();
        callback(obj);
      };
      dict.Add("callback", callbackWrap);

      LomSceneManager.pushScene(this, typeof(PreBattleSceneController), dict, true);
    });

    LomWebHandler.handleWebTransaction(this, transaction);
  }

}
