/*
 * Shows a dialog for one guild building: its title, description and image, plus effect and
 * garrison details for its type, read from config keys formatted with the building level. Start
 * pops the parameters pushed by the opening scene and then calls init, which builds every widget
 * and wires each button. Each server action gets a WebTransaction from a DAO and hands it to
 * LomWebHandler. The response status then picks either an alert or closing the scene. The opener's
 * Action<int> callback gets 0 on close or after a rate save, 1 after an upgrade, 2 after a
 * garrison starts and 3 after one stops. The marketplace tax rate lives in marketGuildRate between
 * the +/- clicks and the save.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[System.CLSCompliantAttribute (false)]
public class GuildBuildingInfoSceneController : BaseSceneController {

  /// <summary>
  /// Public field, so it must be set before Start runs; every widget is parented under it or under
  /// the frame built on it.
  /// </summary>
  public Canvas canvas;

  private static readonly float FRAME_WIDTH = 700f;
  private static readonly float FRAME_HEIGHT = 450f;
  /// <summary>
  /// Half the frame width (350), used as the x for most info texts.
  /// </summary>
  private static readonly float FRAME_CENTER = FRAME_WIDTH * 0.5f;

  /// <summary>
  /// Not used here; it is only passed on to UseCoinSceneController when the user lacks coins for
  /// the resource workshop purchase.
  /// </summary>
  private RechargeButton rechargeSprite;

  private GuildTown guildTown;
  private Building building;
  /// <summary>
  /// Receives the result code for the opener (0, 1, 2 or 3, as listed above); it is called once per
  /// outcome, before or after SceneBack depending on the action.
  /// </summary>
  private Action<int> callback;

  private GameUserSession session;
  private UserProperties userProps;

  private BaseDialogFrame frame;

  // 市场建筑选择的公会税率
  private int marketGuildRate;

  /// <summary>
  /// Reads the four parameters by key; the Dictionary indexer throws KeyNotFoundException if the
  /// opener left one out, and a wrong type throws on the cast.
  /// </summary>
  void Start () {
    canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

    // The parameters are popped, so they are consumed here and must be read in this single pass.
    Dictionary<string,object> param = LomSceneManager.popSceneParams();

    guildTown = (GuildTown)param["guildTown"];
    callback = (Action<int>)param["callback"];
    building = (Building)param["building"];
    rechargeSprite = (RechargeButton)param["rechargeSprite"];

    session = GameUserSession.Instance;
    userProps = session.userProperties;

    // init relies on every field assigned above, so it has to come last.
    init ();
  }

  private void init() {
    // The frame is centered on the camera, and all later coordinates are relative to it, with y
    // measured up from its bottom (FRAME_HEIGHT - 30 is near the top).
    frame = UiUtils.createBaseDialogFrame (canvas.gameObject, cameraCenterX, cameraCenterY,
      FRAME_WIDTH, FRAME_HEIGHT, true);

    GuildBuildingType buildingType = building.buildingType;
    GuildBuildingTypeAttributes buildingTypeAttributes = GuildBuildingTypeAttributes.For(buildingType);

    UserGarrisonInfo garrisonInfo = building.userGarrisonInfo;

    // Builds the title as the building name with its level in brackets, e.g. level 3 puts 3 inside
    // the brackets.
    string title = string.Format ("{0}（{1}级）", buildingTypeAttributes.buildingName, building.level);
    Text titleText = UiUtils.createNormalText (frame.gameObject, FRAME_WIDTH * 0.5f, FRAME_HEIGHT - 30, title);
    titleText.color = UiUtils.ColorFromHex (0xFF330504);
    titleText.fontSize = 28;
    titleText.fontStyle = FontStyle.Bold;

    // The garrison toggle appears only for members of this town's guild and only for buildings not
    // marked special. Its label and handler are chosen once from garrisonInfo.started, so they do
    // not change while the dialog stays open.
    if (session.IsInGuild (guildTown.guild) && !buildingTypeAttributes.isSpecial) {
      Button actionButton = CreateCommonBuyButton (frame.gameObject, FRAME_WIDTH * 0.5f, 65);
      string text;
      if (garrisonInfo.started) {
        text = "取消驻守";
        actionButton.onClick.AddListener (delegate {
          SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

          this.stopGarrison(buildingType);
        });
      } else {
        text = "驻守";
        actionButton.onClick.AddListener (delegate {
          SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

          this.startGarrison(buildingType);
        });
      }
      // The position (161, 58) is local to the button prefab, not to the frame.
      Text actionText = UiUtils.createNormalText (actionButton.gameObject, 161, 58, text);
      actionText.fontSize = 28;
      actionText.fontStyle = FontStyle.Bold;
    }

    int buildingMaxLevel = ConfigDao.getInt (GuildBuildingConstants.UPGRADE_MAX_LEVEL);

    // The upgrade button shows only to guild admins and only below the configured max level; e.g.
    // with a max of 10, a level-10 building gets no button.
    if (session.IsGuildAdmin (guildTown.guild) && building.level < buildingMaxLevel) {
      Button upgradeButton = UiUtils.createButton (frame.gameObject, FRAME_WIDTH - 130, 55, "升级");

      upgradeButton.onClick.AddListener (delegate {
        SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

        // garrisonInfo is captured when the dialog is built, so this block uses the state from
        // opening time.
        if (garrisonInfo.started) {
          Alert("驻守期间不能进行其他操作!");
          return;
        }

        // 升级需要支付资源
        Dictionary<string,object> param = new Dictionary<string, object>();
        param.Add("msg", "升级该建筑需要花费如下资源");
        // The cost pack is computed from the current level at click time and only displayed for
        // confirmation; the server decides the actual charge.
        param.Add("resourceCostPack", getUpgradeResourceCost(building));
        Action<bool> callback = delegate (bool confirmed) {
          if (confirmed) {
            this.upgrade (building.buildingType);
          }
        };
        param.Add("callback", callback);

        // GuildResourceUseSceneController shows the cost and calls back with true or false; only
        // true sends the upgrade request.
        LomSceneManager.pushScene (this, typeof (GuildResourceUseSceneController), param, true);
      });
    }

    // Closing reports code 0 first and then leaves, so the opener hears about it even when nothing
    // changed.
    frame.closeButton.onClick.AddListener (delegate {
      callback.Invoke(0);

      SceneBack();
    });

    Text introText = UiUtils.createNormalText (frame.gameObject, FRAME_WIDTH * 0.5f, FRAME_HEIGHT - 90, 600, 30, buildingTypeAttributes.buildingDesc);
    introText.fontSize = 28;
    introText.alignment = TextAnchor.UpperLeft;
    introText.horizontalOverflow = HorizontalWrapMode.Wrap;
    introText.color = UiUtils.ColorFromHex (0xFF330504);

    // The sprite path depends on the level as well as the type, so the image can differ between
    // levels.
    string buildingSprite = GuildBuildingUtils.getBuildingPath (buildingType, building.level);
    GameObject imageObject = ImageUtils.UIImageFromSprite (buildingSprite, frame.gameObject, 150, 220);
    UiUtils.SetScale (imageObject, 0.5f);

    // Each building type below adds its own rows; a type with no branch shows only the title,
    // description, image and the common buttons.
    if (buildingType == GuildBuildingType.Guardhouse) {
      // 镖局
      string effectCostKeyName = string.Format(GuildBuildingEffectConstants.GUARDHOUSE_EFFECT, building.level);
      int effectCost = ConfigDao.getInt(effectCostKeyName);
      Text guardhouseEffectText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, string.Format("防御力加成：{0}%", effectCost));
      guardhouseEffectText.fontSize = 28;
      guardhouseEffectText.color = UiUtils.ColorFromHex (0xFF330504);
      // Rows step down from FRAME_HEIGHT - 180 to - 230, and the "garrisoned" tag sits at - 260,
      // slightly further right.
      UiUtils.leftTopAlignText (guardhouseEffectText, 250, FRAME_HEIGHT - 180);

      string garrisonCostKeyName = string.Format(GuildBuildingGarrisonConstants.GUARDHOUSE_COIN, building.level);
      int garrisonCost = ConfigDao.getInt(garrisonCostKeyName);

      string garrisonText = string.Format("驻守：{0}金币/分钟", garrisonCost);
      Text guardhouseGarrisonText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, garrisonText);
      guardhouseGarrisonText.fontSize = 28;
      guardhouseGarrisonText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (guardhouseGarrisonText, 250, FRAME_HEIGHT - 230);

      if (garrisonInfo.started) {
        Text guardhouseGarrisonedText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "（驻守中）");
        guardhouseGarrisonedText.fontSize = 28;
        guardhouseGarrisonedText.color = UiUtils.ColorFromHex (0xFF186AF3);
        UiUtils.leftTopAlignText (guardhouseGarrisonedText, 310, FRAME_HEIGHT - 260);
      }
    } else if (buildingType == GuildBuildingType.MageGuild) {
      // 法师公会
      string effectCostKeyName = string.Format(GuildBuildingEffectConstants.MAGEGUILD_EFFECT, building.level);
      int effectCost = ConfigDao.getInt(effectCostKeyName);
      Text mageGuildEffectText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, string.Format("魔法加成：{0}%", effectCost));
      mageGuildEffectText.fontSize = 28;
      mageGuildEffectText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (mageGuildEffectText, 250, FRAME_HEIGHT - 180);

      string garrisonCostKeyName = string.Format(GuildBuildingGarrisonConstants.MAGEGUILD_STAMINA, building.level);
      int garrisonCost = ConfigDao.getInt(garrisonCostKeyName);

      // Here the config value is the number of hours per stamina bottle, e.g. 4 reads as one
      // bottle every 4 hours.
      string garrisonText = string.Format("驻守：1个精力瓶/{0}小时", garrisonCost);
      Text mageGuildGarrisonText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, garrisonText);
      mageGuildGarrisonText.fontSize = 28;
      mageGuildGarrisonText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (mageGuildGarrisonText, 250, FRAME_HEIGHT - 230);

      if (garrisonInfo.started) {
        Text mageGuildGarrisonedText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "（驻守中）");
        mageGuildGarrisonedText.fontSize = 28;
        mageGuildGarrisonedText.color = UiUtils.ColorFromHex (0xFF186AF3);
        UiUtils.leftTopAlignText (mageGuildGarrisonedText, 310, FRAME_HEIGHT - 260);
      }
    } else if (buildingType == GuildBuildingType.HonorHall) {
      // 荣誉大厅
      Text continousWinsText = UiUtils.createNormalText (frame.gameObject, 290, 232, "驻守：");
      continousWinsText.fontSize = 28;
      continousWinsText.color = UiUtils.ColorFromHex (0xFF330504);

      string garrisonCostKeyName = string.Format(GuildBuildingGarrisonConstants.HONORHALL_CONTINUOUSWIN, building.level);
      int garrisonCost = ConfigDao.getInt(garrisonCostKeyName);

      string garrisonText;
      // A positive value adds the extra-minutes clause; zero or less shows only the "countdown
      // stops" sentence.
      if (garrisonCost > 0) {
        garrisonText = string.Format("连胜道具开启后的倒计时停止并且每驻守1小时增加{0}分钟连胜时间！", garrisonCost);
      } else {
        garrisonText = "连胜道具开启后的倒计时停止！";
      }
      Text garrisonContinousWinsText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 210, 350, 30, garrisonText);
      garrisonContinousWinsText.horizontalOverflow = HorizontalWrapMode.Wrap;
      garrisonContinousWinsText.alignment = TextAnchor.UpperLeft;
      garrisonContinousWinsText.fontSize = 28;
      garrisonContinousWinsText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (garrisonContinousWinsText, 330, FRAME_HEIGHT - 235);

      if (garrisonInfo.started) {
        // Unlike the other garrisoned tags, this one is not passed through leftTopAlignText and
        // stays where createNormalText placed it.
        Text garrisonContinousWinsGarrisonedText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 265, "（驻守中）");
        garrisonContinousWinsGarrisonedText.fontSize = 28;
        garrisonContinousWinsGarrisonedText.color = UiUtils.ColorFromHex (0xFF186AF3);
      }
    } else if (buildingType == GuildBuildingType.BlessingPond) {
      // 祝福池
      Text blessingPondText = UiUtils.createNormalText (frame.gameObject, 290, 232, "驻守：");
      blessingPondText.fontSize = 28;
      blessingPondText.color = UiUtils.ColorFromHex (0xFF330504);

      string garrisonCostKeyName = string.Format(GuildBuildingGarrisonConstants.BLESSINGPOND_BUFF, building.level);
      int garrisonCost = ConfigDao.getInt(garrisonCostKeyName);

      // Only the percentage comes from config; the 15 minutes per hour is fixed in the string.
      string garrisonText = string.Format("提升队伍{0}%的攻击力及生命值，每驻守1小时获得15分钟有效时间！", garrisonCost);
      Text garrisonBlessingPondText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 210, 350, 30, garrisonText);
      garrisonBlessingPondText.horizontalOverflow = HorizontalWrapMode.Wrap;
      garrisonBlessingPondText.alignment = TextAnchor.UpperLeft;
      garrisonBlessingPondText.fontSize = 28;
      garrisonBlessingPondText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (garrisonBlessingPondText, 330, FRAME_HEIGHT - 235);

      if (garrisonInfo.started) {
        Text garrisonBlessingGarrisonedText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 265, "（驻守中）");
        garrisonBlessingGarrisonedText.fontSize = 28;
        garrisonBlessingGarrisonedText.color = UiUtils.ColorFromHex (0xFF186AF3);
      }
    } else if (buildingType == GuildBuildingType.AlchemyWorkshop) {
      // 炼金坊
      string effectCostKeyName = string.Format(GuildBuildingEffectConstants.ALCHEMYWORKSHOP_PRODUCTIONTIME, building.level);
      int effectCost = ConfigDao.getInt(effectCostKeyName);
      Text alchemyWorkshopEffectText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, string.Format("每次生产耗时：{0} 时", effectCost));
      alchemyWorkshopEffectText.fontSize = 28;
      alchemyWorkshopEffectText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (alchemyWorkshopEffectText, 250, FRAME_HEIGHT - 180);

      // This key is used as is, without the level, so the speed-up percent is the same at every
      // level.
      int garrisonCost = ConfigDao.getInt(GuildBuildingGarrisonConstants.ALCHEMYWORKSHOP_SPEEDUP_PERCENT);

      string garrisonText = string.Format("驻守：生产效率提高{0}%", garrisonCost);
      Text mageGuildGarrisonText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, garrisonText);
      mageGuildGarrisonText.fontSize = 28;
      mageGuildGarrisonText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (mageGuildGarrisonText, 250, FRAME_HEIGHT - 230);

      // The stock button needs guild membership and is blocked during a garrison, like the upgrade
      // button.
      if (session.IsInGuild(guildTown.guild)) {
        Button stockButton = UiUtils.createButton (frame.gameObject, 130, 55, "库存");
        stockButton.onClick.AddListener (delegate {
          SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

          if (garrisonInfo.started) {
            Alert("驻守期间不能进行其他操作!");
            return;
          }

          LomSceneManager.pushScene (this, typeof (AlchemyWorkshopStockSceneController), true);
        });
      }

      if (garrisonInfo.started) {
        Text alchemyWorkshopGarrisonedText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "（驻守中）");
        alchemyWorkshopGarrisonedText.fontSize = 28;
        alchemyWorkshopGarrisonedText.color = UiUtils.ColorFromHex (0xFF186AF3);
        UiUtils.leftTopAlignText (alchemyWorkshopGarrisonedText, 310, FRAME_HEIGHT - 260);
      }
    } else if (buildingType == GuildBuildingType.ResourceWorkshop) {
      // 资源精炼工坊
      int effectCost = ConfigDao.getInt(GuildBuildingEffectConstants.RESOURCEWORKSHOP_COST);

      string durationKeyName = string.Format(GuildBuildingEffectConstants.RESOURCEWORKSHOP_TIME, building.level);
      int duration = ConfigDao.getInt(durationKeyName);

      string text = string.Format("花费{0}金币，你的资源收集效率将会提升100%，有效时间{1}分钟！", effectCost, duration);
      Text resourceWorkshopText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 210, 350, 30, text);
      resourceWorkshopText.horizontalOverflow = HorizontalWrapMode.Wrap;
      resourceWorkshopText.alignment = TextAnchor.UpperLeft;
      resourceWorkshopText.fontSize = 28;
      resourceWorkshopText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (resourceWorkshopText, 330, FRAME_HEIGHT - 180);

      string rateKeyName = string.Format(GuildBuildingEffectConstants.RESOURCEWORKSHOP_RATE, building.level);
      int rate = ConfigDao.getInt(rateKeyName);

      // Multiplies before dividing so integer division drops only the final fraction; e.g. cost
      // 1000 and rate 15 give 150, while cost 99 and rate 10 give 9 (990 / 100).
      int guildCut = effectCost * rate / 100;
      string guildCutText = string.Format ("公会提成：{0}金币", guildCut);
      Text resourceWorkshopGuildText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 125, guildCutText);
      resourceWorkshopGuildText.color = UiUtils.ColorFromHex (0xFF186AF3);

      Button buyButton = CreateCommonBuyButton (frame.gameObject, FRAME_WIDTH * 0.5f, 65);
      buyButton.onClick.AddListener (delegate {
        SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

        // This overload of IsInGuild takes no guild argument, unlike the checks that pass
        // guildTown.guild.
        if (session.IsInGuild()) {
          resourceWorkshopBuy (effectCost, building.id);
        } else {
          Alert("你未加入公会！");
        }
      });
      Text buyText = UiUtils.createNormalText (buyButton.gameObject, 161, 58, "购买");
      buyText.fontSize = 28;
      buyText.fontStyle = FontStyle.Bold;
    } else if (buildingType == GuildBuildingType.Marketplace) {
      // 商会
      // Adjust building image
      UiUtils.SetScale (imageObject, 0.38f);
      Vector2 position = UiUtils.GetPosition (imageObject);
      UiUtils.SetPositionX (imageObject, position.x - 15);

      // createMarketplaceInfo casts building to Marketplace, which holds for this branch only if
      // the Building instance really is one.
      createMarketplaceInfo ();
    } else if (buildingType == GuildBuildingType.MysticPond) {
      // 神秘池
      string effectCostKeyName = string.Format(GuildBuildingEffectConstants.MYSTICPOND_EFFECT_INTERVAL, building.level);
      int hours = ConfigDao.getInt(effectCostKeyName);
      Text mysticPondEffectText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, string.Format("生产时间：{0} 时", hours));
      mysticPondEffectText.fontSize = 28;
      mysticPondEffectText.color = UiUtils.ColorFromHex (0xFF330504);
      UiUtils.leftTopAlignText (mysticPondEffectText, 250, FRAME_HEIGHT - 210);
    }
  }

  /// <summary>
  /// Loads the shared buy-button prefab, parents it to the container and sets its anchoredPosition
  /// after SetParent so the position is local to the container; returns the prefab's Button for the
  /// caller to add a listener and a label.
  /// </summary>
  private Button CreateCommonBuyButton (GameObject container, float x, float y) {
    GameObject buyButton = (GameObject)Instantiate (Resources.Load ("Prefabs/common/CommonBuyButton"));
    buyButton.transform.SetParent (container.transform);
    RectTransform rect = buyButton.GetComponent<RectTransform> ();
    rect.anchoredPosition = new Vector2 (x, y);

    Button button = buyButton.GetComponent<Button> ();

    return button;
  }

  /// <summary>
  /// Returns the four resource costs (wood, mineral, crystal, diamond) for upgrading from the
  /// current level. Each key is formatted with the enum member name from ToString and the level,
  /// e.g. the Guardhouse name and level 2.
  /// </summary>
  private GuildStoreroom getUpgradeResourceCost(Building building) {
    GuildStoreroom guildStoreroom = new GuildStoreroom ();

    // 计算升级需要资源
    GuildBuildingType buildingType = building.buildingType;
    string key = buildingType.ToString ();
    int level = building.level;

    string woodKey = string.Format (GuildBuildingConstants.UPGRADE_WOOD, key, level);
    string mineralKey = string.Format (GuildBuildingConstants.UPGRADE_MINERAL, key, level);
    string crystalKey = string.Format (GuildBuildingConstants.UPGRADE_CRYSTAL, key, level);
    string diamondKey = string.Format (GuildBuildingConstants.UPGRADE_DIAMOND, key, level);

    int wood = ConfigDao.getInt (woodKey);
    int mineral = ConfigDao.getInt (mineralKey);
    int crystal = ConfigDao.getInt (crystalKey);
    int diamond = ConfigDao.getInt (diamondKey);

    guildStoreroom.wood = wood;
    guildStoreroom.mineral = mineral;
    guildStoreroom.crystal = crystal;
    guildStoreroom.diamond = diamond;

    return guildStoreroom;
  }

  /// <summary>
  /// Status 0 closes the scene and then reports 1; status 1 (not allowed) and status 2 (guild
  /// resources too low) show alerts and keep the dialog open.
  /// </summary>
  private void upgrade(GuildBuildingType buildingType) {
    WebTransaction transaction = GuildBuildingDao.upgrade (buildingType, delegate(LomResponse<Building> response) {
      int status = response.status;

      if (status == 0) {
        // 升级成功
        SceneBack();
        // 通知
        callback.Invoke(1);
      } else if (status == 1) {
        // 权限不足
        Alert("只有会长才能升级！");
      } else if (status == 2) {
        // 公会资源不足
        Alert("公会资源不足！");
      }
    });

    LomWebHandler.handleWebTransaction (this, transaction);
  }

  /// <summary>
  /// On status 0 reports 2 and closes. Status 1 gets its own message ("win streak not active") only
  /// for HonorHall; every other non-zero status shows the generic error.
  /// </summary>
  private void startGarrison(GuildBuildingType guildBuildingType) {
    WebTransaction transaction = GarrisonDao.startGarrison (guildBuildingType, delegate(LomResponse<Building> response) {
      int status = response.status;

      if (status == 0) {
        // 驻守成功
        callback.Invoke(2);

        SceneBack();
      } else if (status == 1 && guildBuildingType == GuildBuildingType.HonorHall) {
        // 未开启连胜
        Alert("连胜未开启！");
      } else {
        // 异常
        Alert("出错！");
      }
    });

    LomWebHandler.handleWebTransaction (this, transaction);
  }

  /// <summary>
  /// On success the AlchemyWorkshop reports 3 and closes at once. Other types hide the frame with
  /// alpha 0 and push GarrisonRewardsSceneController with the returned reward list; when that scene
  /// calls back, whatever its flag, this dialog closes and reports 3.
  /// </summary>
  private void stopGarrison(GuildBuildingType guildBuildingType) {
    WebTransaction transaction = GarrisonDao.stopGarrison (guildBuildingType, delegate(LomResponse<List<GarrisonItem>> response) {
      int status = response.status;

      if (status == 0) {
        if (guildBuildingType == GuildBuildingType.AlchemyWorkshop) {
          callback.Invoke (3);
          SceneBack ();
        } else {
          UiUtils.SetAlpha (frame.gameObject, 0f);

          Dictionary<string,object> param = new Dictionary<string, object> ();
          param.Add ("rewards", response.data);
          // This local variable shadows the field, which is why the field is reached through
          // this.callback.
          Action<bool> callback = delegate (bool confirmed) {
            SceneBack ();
            this.callback.Invoke (3);
          };
          param.Add ("callback", callback);

          LomSceneManager.pushScene (this, typeof (GarrisonRewardsSceneController), param, true);
        }
      } else {
        // 异常
        Alert("出错！");
      }
    });

    LomWebHandler.handleWebTransaction (this, transaction);
  }

  /// <summary>
  /// Adds the marketplace rows: the system rate, and an editable guild rate with -/+ controls kept
  /// between 0 and the level's limit. A Save button appears for admins.
  /// </summary>
  private void createMarketplaceInfo() {
    Marketplace marketplace = (Marketplace)building;

    // 系统税率
    Text systemRateText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, string.Format("系统税率：{0}%", marketplace.systemRate));
    systemRateText.fontSize = 28;
    systemRateText.color = UiUtils.ColorFromHex (0xFF330504);
    UiUtils.leftTopAlignText (systemRateText, 250, FRAME_HEIGHT - 180);

    // 最大公会税率
    string guildRateKeyName = string.Format(GuildBuildingEffectConstants.MARKETPLACE_GUILD_RATE_LIMIT, building.level);
    // The upper bound for the +/- controls comes from config per level, while the starting value
    // is the marketplace's current rate.
    int guildRateLimit = ConfigDao.getInt(guildRateKeyName);
    marketGuildRate = marketplace.rate; // 当前商会建筑公会税率
    Text guildRateTitleText = UiUtils.createNormalText (frame.gameObject, FRAME_CENTER, 280, "公会税率：");
    guildRateTitleText.fontSize = 28;
    guildRateTitleText.color = UiUtils.ColorFromHex (0xFF330504);
    UiUtils.leftTopAlignText (guildRateTitleText, 250, FRAME_HEIGHT - 230);
    GameObject amountGridDialog = (GameObject)Instantiate (Resources.Load ("Prefabs/building/amountGrid"));
    amountGridDialog.transform.SetParent (frame.transform);
    amountGridDialog.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (485, FRAME_HEIGHT - 250);
    // The value sits between the - control at x 410 and the + control at x 560, right-aligned so
    // its width can grow leftward.
    Text guildRateText = UiUtils.createNormalText (frame.gameObject, 480f, FRAME_HEIGHT - 250, 100, 30, string.Format("{0}%", marketGuildRate));
    guildRateText.fontSize = 28;
    guildRateText.alignment = TextAnchor.MiddleRight;

    // -
    GameObject subtractBackground = ImageUtils.UIImageFromSprite ("common/common_item_grid", frame.gameObject, 410, FRAME_HEIGHT - 250);
    UiUtils.SetScale (subtractBackground, 0.25f);

    Text subtractText = UiUtils.createNormalText (frame.gameObject, 410, FRAME_HEIGHT - 250, "-");
    subtractText.fontStyle = FontStyle.Bold;
    subtractText.fontSize = 32;

    // A transparent 120x120 copy placed over the quarter-scale background gives a larger click
    // area; alpha 0 hides it, but the Image still catches clicks for the Button.
    GameObject subtractClickable = ImageUtils.UIImageFromSprite ("common/common_item_grid", frame.gameObject, 410, FRAME_HEIGHT - 250);
    UiUtils.SetAlpha (subtractClickable, 0f);
    subtractClickable.GetComponent<RectTransform> ().sizeDelta = new Vector2 (120, 120);
    Button subtractClickableButton = subtractClickable.AddComponent<Button> ();
    subtractClickableButton.onClick.AddListener (delegate {
      // Lower bound is 0; e.g. at 1 a click gives 0, and further clicks do nothing.
      if (marketGuildRate > 0) {
        marketGuildRate --;
        guildRateText.text = string.Format("{0}%", marketGuildRate);
      }
    });

    // +
    GameObject addBackground = ImageUtils.UIImageFromSprite ("common/common_item_grid", frame.gameObject, 560, FRAME_HEIGHT - 250);
    UiUtils.SetScale (addBackground, 0.25f);

    Text addText = UiUtils.createNormalText (frame.gameObject, 560, FRAME_HEIGHT - 250, "+");
    addText.fontStyle = FontStyle.Bold;
    addText.fontSize = 32;

    GameObject addClickable = ImageUtils.UIImageFromSprite ("common/common_item_grid", frame.gameObject, 560, FRAME_HEIGHT - 250);
    UiUtils.SetAlpha (addClickable, 0f);
    addClickable.GetComponent<RectTransform> ().sizeDelta = new Vector2 (120, 120);
    Button addClickableButton = addClickable.AddComponent<Button> ();
    addClickableButton.onClick.AddListener (delegate {
      // Upper bound is the level's limit; if the loaded rate already exceeds it, + does nothing
      // while - still lowers it.
      if (marketGuildRate < guildRateLimit) {
        marketGuildRate ++;
        guildRateText.text = string.Format("{0}%", marketGuildRate);
      }
    });

    // Anyone can move the value, but only admins get a button that sends it; otherwise the change
    // stays local and is lost on close.
    if (session.IsGuildAdmin(guildTown.guild)) {
      Button saveButton = UiUtils.createButton (frame.gameObject, FRAME_CENTER, 55, "保存");
      saveButton.onClick.AddListener (delegate {
        SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
        this.saveMarketplaceRate();
      });
    }
  }

  private void saveMarketplaceRate() {
    // Sends the current marketGuildRate. Status 1 means only the leader may change it, 2 means out
    // of range, 3 means one change per 24 hours, and any other non-zero status shows a generic
    // error.
    WebTransaction transaction = MarketplaceDao.saveTaxRate (marketGuildRate, delegate(LomResponse<int> response) {
      int status = response.status;

      if (status == 0) {
        // 保存成功
        SceneBack();
        callback.Invoke(0);
      } else if (status == 1) {
        Alert("只有会长才能修改！");
      } else if (status == 2) {
        Alert("范围错误！");
      } else if (status == 3) {
        Alert("每隔24小时可以调整一次！");
      } else {
        Alert("出错了！");
      }
    });

    LomWebHandler.handleWebTransaction (this, transaction);
  }

  /// <summary>
  /// If coins are short, pushes UseCoinSceneController with the shortfall and buys only when it
  /// answers true; e.g. cost 500 with 320 coins passes 180. Otherwise buys directly.
  /// </summary>
  private void resourceWorkshopBuy(int cost, int id) {
    if (userProps.coin < cost) {
      Dictionary<string,object> param = new Dictionary<string, object> ();
      param.Add ("coin", cost - userProps.coin);
      param.Add ("rechargeSprite", rechargeSprite);
      Action<bool> callback = delegate (bool isOk) {
        if (isOk) {
          this.doResourceWorkshopBuy (cost, id);
        }
      };
      param.Add ("callback", callback);
      LomSceneManager.pushScene (this, typeof (UseCoinSceneController), param, true);
    } else {
      doResourceWorkshopBuy (cost, id);
    }

  }

  /// <summary>
  /// Sends the purchase by building id. On status 0 it plays the coin sound, hides the frame,
  /// subtracts cost from the local coin count and closes after the alert is dismissed. Any non-zero
  /// status is reported as "not enough coins", and the local count is left unchanged.
  /// </summary>
  private void doResourceWorkshopBuy(int cost, int id) {
    WebTransaction transaction = ResourceWorkshopDao.buy (id, delegate(LomResponse<Building> lomResponse) {
      int status = lomResponse.status;

      if (status == 0) {
        SoundManager.Instance.play(SoundEnum.COIN);

        frame.gameObject.SetActive(false);

        // 购买成功
        userProps.coin = userProps.coin - cost;

        Alert("购买成功！", delegate(){
          SceneBack();
        });
      } else {
        Alert("金币不足！");
      }
    });

    LomWebHandler.handleWebTransaction (this, transaction);
  }
}
