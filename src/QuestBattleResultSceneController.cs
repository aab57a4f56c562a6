/*
 * Shows the result of a quest or dungeon fight and, on a win, adds the rewards from the
 * BattleResult to the local session data. The winning branch adds coin and summon charm, then
 * draws an icon and adds an amount for the one reward item type. The losing branch shows a defeat
 * text and no reward amount. The confirm button closes this scene and reports win or loss to the
 * callback from the scene params.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CLSCompliant(false)]
public class QuestBattleResultSceneController : BaseSceneController
{

  public Canvas canvas;
  public GameObject frame;

  public Text optionResultText;
  public Text resultText;
  public Text coinText;
  public Text summonCharmText;
  public Text noRewardText;
  public Text rewardAmountText;

  public Button confirmButton;

  private BattleType battleType;
  private BattleResult battleResult;

  private Action<int> callback;

  // Use this for initialization
  void Start()
  {
    // The result is drawn over the battle scene, so the canvas takes the loading layer.
    canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

    Dictionary<string, object> dict = LomSceneManager.popSceneParams();
    battleType = (BattleType)dict["battleType"];
    battleResult = (BattleResult)dict["battleResult"];
    callback = (Action<int>)dict["callback"];

    if (battleType == BattleType.Dungeon)
    {
      //登板非表示にする
      MercenaryDao.mercenaryLeave();
    }

    // Session values are raised here by the amounts in the result, without a new server read.
    if (battleResult.isWinner)
    {//戦闘勝利
      UserProperties userProperty = GameUserSession.Instance.userProperties;
      UserStoreroom userStoreroom = GameUserSession.Instance.userStoreroom;
      userProperty.coin += battleResult.coin;
      userProperty.summonCharm += battleResult.summonCharm;

      coinText.text = battleResult.coin.ToString();
      summonCharmText.text = battleResult.summonCharm.ToString();

      TileItem reward = battleResult.reward;
      int rewardAmount = battleResult.rewardAmount;

      // Reward icons are placed from this base point inside the frame. Each item type uses its own
      // small offset and scale.
      const float frameX = 490f;
      const float frameY = 52f;
      GameObject rewardIcon;
      switch (reward)
      {
        case TileItem.Stamina:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_stamina", frame, frameX + 15, frameY - 8);
          UiUtils.SetScale(rewardIcon, 0.7f);
          userStoreroom.stamina += rewardAmount;
          break;
        case TileItem.Ticket:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_arena_ticket", frame, frameX, frameY);
          userStoreroom.ticket += rewardAmount;
          break;
        case TileItem.CoinBag:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_coin_bag", frame, frameX + 5, frameY);
          UiUtils.SetScale(rewardIcon, 0.7f);
          userProperty.coin += rewardAmount;
          // A coin bag's coins go into the coin total, and the label then shows one bag: 500 coins
          // show as "× 1".
          rewardAmount = 1;
          break;
        case TileItem.SummonStone:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_summon_stone_big", frame, frameX + 10, frameY);
          UiUtils.SetScale(rewardIcon, 0.5f);
          userProperty.summonStone += rewardAmount;
          break;
        case TileItem.SummonCharm:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_summon_charm_big", frame, frameX + 10, frameY);
          UiUtils.SetScale(rewardIcon, 0.8f);
          userProperty.summonCharm += rewardAmount;
          break;
        case TileItem.ContinuousWin:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_continuous_win", frame, frameX + 10, frameY);
          UiUtils.SetScale(rewardIcon, 0.6f);
          userStoreroom.continuousWin += rewardAmount;
          break;
        case TileItem.GearMaterial:
          rewardIcon = ImageUtils.UIImageFromSprite("gear/gearMaterial", frame, frameX + 10, frameY);
          UiUtils.SetScale(rewardIcon, 0.3f);
          userStoreroom.gearMaterial += rewardAmount;
          break;
        case TileItem.DungeonKey:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_dungeon_key", frame, frameX + 10, frameY);
          UiUtils.SetScale(rewardIcon, 0.75f);
          userStoreroom.dungeonKey += rewardAmount;
          break;
        case TileItem.InvisibilityPotion:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_invisibility_potion", frame, frameX + 10, frameY);
          UiUtils.SetScale(rewardIcon, 0.75f);
          userStoreroom.invisibilityPotion += rewardAmount;
          break;
        case TileItem.Diamond:
          rewardIcon = ImageUtils.UIImageFromSprite("common/common_diamond", frame, frameX + 10, frameY);
          userProperty.diamond += rewardAmount;
          break;
        // Cards and gear are only drawn; no session count changes for them.
        case TileItem.Card:
          Card reawrdCard = battleResult.card;
          CardFrame.Builder()
            .setController(this)
            .setContainer(frame)
            .setX(frameX + 10)
            .setY(frameY)
            .setWidth(50)
            .setHeight(75)
            .setCard(reawrdCard)
            .build();

          break;
        case TileItem.DungeonGear:
          Gear reawrdGear = battleResult.gear;
          GearSprite.Create(this, frame, frameX + 10, frameY, 75, reawrdGear, true);
          break;

      }

      // An item type with no case draws no icon, but the amount is still shown.
      rewardAmountText.text = string.Format("× {0}", rewardAmount);
    }
    else
    {//戦闘敗北
      optionResultText.text = "失败";
      resultText.text = "你被对手击败！";
      UiUtils.SetAlpha(noRewardText, 1f);
      UiUtils.SetAlpha(rewardAmountText, 0f);
    }

    confirmButton.onClick.AddListener(() =>
    {
      SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
      SceneBack();
      if (callback != null)
      {
        // The callback gets the BattleResult status constants here, not the 0/1 codes used by the
        // mine-despoil result scene.
        callback(battleResult.isWinner ? BattleResult.STATUS_WIN : BattleResult.STATUS_LOSE);
      }
    });
  }
}
