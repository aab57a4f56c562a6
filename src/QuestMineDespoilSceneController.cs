/*
 * Shows the dialog line before a mine-despoil ambush, then plays that fight as a replay. The
 * battle result is already in the quest result. Either button wraps it in a BattleReplay and
 * pushes PreBattleSceneController with type MineDespoil, which sums the totals from the result and
 * starts the battle by itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CLSCompliant(false)]
public class QuestMineDespoilSceneController : BaseSceneController
{

  public Canvas canvas;

  private static readonly float FRAME_WIDTH = 600;
  private static readonly float FRAME_HEIGHT = 300;

  private QuestResult questResult;

  private PartyInfo dialogPartyInfo;

  private Action<int> callback;

  void Start()
  {
    canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

    Dictionary<string, object> dict = LomSceneManager.popSceneParams();
    questResult = (QuestResult)dict["questResult"];
    dialogPartyInfo = (PartyInfo)dict["dialogPartyInfo"];

    callback = (Action<int>)dict["callback"];

    Dialog dialog = questResult.dialog;
    User enemy = questResult.enemy;

    // The portrait is the first card of the first party in dialogPartyInfo. The speaker field only
    // picks the name.
    Card Card = dialogPartyInfo.parties[0].partyCards[0];

    string name;
    if (dialog.speaker == QuestDialogSpeaker.Me)
    {
      name = Card.name;
    }
    else
    {
      name = enemy.name;
    }

    HeroDialogFrame heroDialogFrame = HeroDialogFrame.Create(this, canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT, Card, name, dialog.content);

    // The left player is a new User holding just the session user's name. The caller's callback is
    // passed on unchanged, so it gets the battle's outcome code.
    var confirmAction = new UnityAction(() =>
    {
      BattleReplay battleReplay = new BattleReplay();
      battleReplay.battleResult = questResult.battleResult;
      User me = new User();
      me.name = GameUserSession.Instance.sessionUser.name;
      battleReplay.leftPlayer = me;
      battleReplay.rightPlayer = enemy;

      Dictionary<string, object> detailsDcit = new Dictionary<string, object>();
      detailsDcit.Add("battleReplay", battleReplay);
      detailsDcit.Add("battleType", BattleType.MineDespoil);
      detailsDcit.Add("callback", callback);

      LomSceneManager.pushScene(this, typeof(PreBattleSceneController), detailsDcit, true);
    });

    heroDialogFrame.confirmButton.onClick.AddListener(confirmAction);
    heroDialogFrame.closeButton.onClick.AddListener(confirmAction);
  }
}
