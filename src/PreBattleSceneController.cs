/*
 * Shows the screen before a fight: each side's name, lead card, total attack and HP, and
 * combo-skill icons, with buttons to start the fight, retreat, view gear or change the party.
 * Start reads the scene params, fills the player and party fields through commonInit, then builds
 * the screen in init, then adds the battle button, then the user guide. For replay types
 * (CommonReplay, MineDespoil, GuildBattle) the battle result is already known: the totals are
 * summed from it and the fight starts by timer. For other types, startBattle asks the server for a
 * result. doStartBattle then opens the battle scene, and the callback from the params gets the
 * outcome code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CLSCompliant(false)]
public class PreBattleSceneController : BaseSceneController
{

  /// <summary>
  /// Layout in UI units. The card is drawn at its own half-size offset inside its frame, so
  /// CARD_CENTER_X = 170 and CARD_CENTER_Y = 255.
  /// </summary>
  public static readonly int GAP = 25;
  public static readonly int CARD_WIDTH = 340;
  public static readonly int CARD_HEIGHT = 510;
  public static readonly float CARD_CENTER_X = CARD_WIDTH * 0.5f;
  public static readonly float CARD_CENTER_Y = CARD_HEIGHT * 0.5f;

  public GameObject leftFrame;
  public GameObject rightFrame;

  public Text leftPlayerNameText;
  public Text rightPlayerNameText;

  public Text leftAtkText;
  public Text rightAtkText;
  public Text leftHpText;
  public Text rightHpText;

  public GameObject comboSkillBoxSpriteLeft;
  public GameObject comboSkillBoxSpriteRight;

  public Button leftGearButton;
  public Button rightGearButton;

  public Canvas canvas;
  public Canvas bgCanvas;

  /// <summary>
  /// Read from the "battleType" scene param. It decides the data source, which buttons exist, the
  /// music and which server call startBattle makes.
  /// </summary>
  private BattleType battleType;
  /// <summary>
  /// Set by CreateBattleButton; startUserGuideIfApplicable reads its position, so the button must
  /// exist before the guide starts.
  /// </summary>
  private Button battleButton;

  /// <summary>
  /// True only while the user guide is shown; Update checks it before it touches userGuideMask.
  /// </summary>
  private bool userGuideStarted;
  private UserGuideMask userGuideMask;

  /// <summary>
  /// Only leftPartyInfo is stored. The right-side totals are written to the labels once, in
  /// commonInit.
  /// </summary>
  private PartyInfo leftPartyInfo;
  private PartyInfo rightPartyInfo;

  private User leftPlayer;
  private User rightPlayer;

  private Party[] leftParties;
  private Party[] rightParties;

  /// <summary>
  /// Set only for the replay types; startBattle hands this stored result to doStartBattle without a
  /// server call.
  /// </summary>
  private BattleResult battleResult;

  /// <summary>
  /// Replaced on each updateLeftPartyInfo call, which destroys the old card first.
  /// </summary>
  private CardOutFrame leftCardSprite;
  /// <summary>
  /// Gets the outcome code after the battle, or 0 on a retreat. For replay types it can stay null,
  /// so every call checks for null.
  /// </summary>
  private Action<int> callback;

  /// <summary>
  /// Passed on to the battle scene, so the battle opens with the same child-scene setting as this
  /// scene.
  /// </summary>
  private bool isChildScene;

  private GameUserSession session;

  // Use this for initialization
  void Start()
  {
    session = GameUserSession.Instance;
    SceneBreadcrumb breadcrumb = LomSceneManager.GetCurrentBreadcrumb();
    // A child scene is drawn over the scene below it, so its canvases are raised to the loading
    // layer. Otherwise this scene makes its own main camera.
    isChildScene = breadcrumb.IsChildScene;
    if (isChildScene)
    {
      canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
      bgCanvas.sortingOrder = LayerUtils.LoadingLayerOrder;
    }
    else
    {
      Instantiate(Resources.Load("Prefabs/common/MainCamera"));
    }

    Dictionary<string, object> dict = LomSceneManager.popSceneParams();
    // Direct indexing throws if "battleType" is missing, so every caller must supply it.
    battleType = (BattleType)dict["battleType"];

    if (battleType == BattleType.CommonReplay || battleType == BattleType.MineDespoil || battleType == BattleType.GuildBattle)
    {
      BattleReplay replay = (BattleReplay)dict["battleReplay"];
      battleResult = replay.battleResult;

      // The local leftPartyInfo and rightPartyInfo hide the fields. commonInit copies them into
      // the fields. Totals add up each party: attacker parties with atk 100 and 150 show 250.
      PartyInfo leftPartyInfo = new PartyInfo();
      leftPartyInfo.parties = battleResult.attackerParties;
      foreach (var party in leftPartyInfo.parties)
      {
        leftPartyInfo.atk += party.atk;
        leftPartyInfo.hp += party.hp;
      }

      PartyInfo rightPartyInfo = new PartyInfo();
      rightPartyInfo.parties = battleResult.defenderParties;
      foreach (var party in rightPartyInfo.parties)
      {
        rightPartyInfo.atk += party.atk;
        rightPartyInfo.hp += party.hp;
      }

      // Optional here: a replay can be opened without a caller waiting for the result.
      if (dict.ContainsKey("callback"))
      {
        callback = (Action<int>)dict["callback"];
      }

      commonInit(replay.leftPlayer, leftPartyInfo, replay.rightPlayer, rightPartyInfo);
    }
    else
    {
      // The left side is always the session user. Only the name is copied into a new User, and the
      // party comes from the session's data for the current quest mode.
      User leftPlayer = new User();
      leftPlayer.name = GameUserSession.Instance.sessionUser.name;
      PartyInfo leftPartyInfo = GameUserSession.Instance.partyInfoData[session.sessionUser.questMode];

      User rightPlayer = (User)dict["rightPlayer"];
      PartyInfo rightPartyInfo = (PartyInfo)dict["rightPartyInfo"];
      // Required here: a missing "callback" key throws.
      callback = (Action<int>)dict["callback"];
      commonInit(leftPlayer, leftPartyInfo, rightPlayer, rightPartyInfo);
    }

    // The order matters: init reads the fields set by commonInit, and the guide needs the battle
    // button.
    init();
    CreateBattleButton();
    startUserGuideIfApplicable();
  }

  /// <summary>
  /// Stores both sides and draws the right side's lead card and both sides' totals. The left card
  /// and combo icons are drawn later, by updateLeftPartyInfo.
  /// </summary>
  private void commonInit(User leftPlayer, PartyInfo leftPartyInfo, User rightPlayer, PartyInfo rightPartyInfo)
  {
    this.leftPlayer = leftPlayer;
    this.leftPartyInfo = leftPartyInfo;
    leftParties = leftPartyInfo.parties;

    this.rightPlayer = rightPlayer;
    rightParties = rightPartyInfo.parties;

    // The lead card is the first card of the first party. An empty party list or party throws
    // here. The same card is also set as the right player's leader.
    Card rightCard = rightParties[0].partyCards[0];
    rightPlayer.leader = rightCard;
    CardOutFrame rightCardSprite = CardOutFrame.Create(this, rightFrame, CARD_CENTER_X, CARD_CENTER_Y, CARD_WIDTH, CARD_HEIGHT, rightCard);
    // As first sibling, the card is drawn first and so sits behind the other children of the
    // frame.
    rightCardSprite.transform.SetAsFirstSibling();

    leftAtkText.text = leftPartyInfo.atk.ToString();
    rightAtkText.text = rightPartyInfo.atk.ToString();

    leftHpText.text = leftPartyInfo.hp.ToString();
    rightHpText.text = rightPartyInfo.hp.ToString();
  }

  /// <summary>
  /// Builds the parts that depend on the battle type: background, names, right-side combo icons,
  /// gear, party and retreat buttons, auto-start and music. It ends by drawing the left side.
  /// </summary>
  private void init()
  {
    string img;
    if (battleType == BattleType.Arena)
    {
      img = "battle/battle_arena_backgroud";
    }
    else
    {
      img = "battle/battle_quest_backgroud";
    }

    ImageUtils.UIImageFromSprite(img, bgCanvas.gameObject, cameraCenterX, cameraCenterY);

    leftPlayerNameText.text = leftPlayer.name;
    rightPlayerNameText.text = rightPlayer.name;

    //combo skill box
    int y = 100;
    int x = 200;
    foreach (Party party in rightParties)
    {
      List<ComboSkill> comboSkills = party.comboSkills;
      int comboX = x;
      if (comboSkills != null)
      {
        foreach (ComboSkill skill in comboSkills)
        {
          LomImage.Create(this, comboSkillBoxSpriteRight, comboX, y, 43, 43, skill.icon, true);
          comboX -= 43 + 13;
        }
      }

      y -= 43 - 2;
      x -= 28;
    }

    // Gear viewing is offered only for live fights, not replays. The left button passes null, so
    // the player-info scene gets no "user" key.
    if (!(battleType == BattleType.GuildBattle || battleType == BattleType.MineDespoil || battleType == BattleType.CommonReplay))
    {
      leftGearButton.onClick.AddListener(() =>
      {
        viewPlayerGearInfo(null);
      });

      rightGearButton.onClick.AddListener(() =>
      {
        viewPlayerGearInfo(rightPlayer);
      });
    }

    // Replays have no retreat or gear buttons and start themselves.
    if (battleType == BattleType.GuildBattle || battleType == BattleType.MineDespoil || battleType == BattleType.CommonReplay)
    {
      autoStartBattle();
    }

    // In a dungeon the player may change the party before fighting. When the party scene returns,
    // its callback redraws the left side from the session.
    if (battleType == BattleType.Dungeon)
    {
      Button PartyButton = CreatePartyButton();
      PartyButton.onClick.AddListener(() =>
      {
        SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        System.Action<bool> openPartySceneCallback = (bool param) =>
        {
          updateLeftWithMyPartyInfo();
        };
        dict.Add("callback", openPartySceneCallback);
        LomSceneManager.pushScene(this, typeof(PartySceneController), dict, true);
      });
    }

    if (!(battleType == BattleType.GuildBattle || battleType == BattleType.MineDespoil || battleType == BattleType.CommonReplay))
    {
      Button retreatButton = CreateRetreatButton();
      retreatButton.onClick.AddListener(() =>
      {
        MusicManager.Instance.stopMusic();
        SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
      // These types return through SceneBack and report 0 to the caller. Other types, such as
      // Arena, leave the selected arena id in the scene params first, so the scene they return to
      // can read it.
      if (battleType == BattleType.Task || battleType == BattleType.Mine || battleType == BattleType.Quest || battleType == BattleType.Story || battleType == BattleType.Dungeon)
        {
          SceneBack();
          if (callback != null)
          {
            callback(0);
          }
        }
        else
        {
          LomSceneManager.pushSceneParams(new Dictionary<string, object>()
          {
            { "id", ArenaUtils.getSelectedArenaId() }
          });
          SceneBack();
        }
      });
    }

    MusicManager.Instance.stopMusic();
    // ArenaBattle is the default, so Arena, Mine and GuildBattle, and any type not listed, keep
    // it.
    MusicEnum musicEnum = MusicEnum.ArenaBattle;
    switch (battleType)
    {
      case BattleType.Quest:
      case BattleType.Task:
      case BattleType.Story:
      case BattleType.MineDespoil:
      case BattleType.CommonReplay:
        musicEnum = MusicEnum.QuestBattle;
        break;
      case BattleType.Dungeon:
        musicEnum = MusicEnum.DUNGEON_BATTLE;
        break;
    }
    MusicManager.Instance.playMusic(musicEnum);

    updateLeftPartyInfo();
  }

	/// <summary>
	/// Opens the player-info scene as a child. A null user leaves out the "user" key.
	/// </summary>
	private void viewPlayerGearInfo(User user)
	{
		SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		if (user != null) {
			dict.Add("user", user);
		}
		LomSceneManager.pushScene(this, typeof(PlayerInfoSceneController), dict, true);
	}

  /// <summary>
  /// Re-reads the left party from the session for the current quest mode, then redraws, so changes
  /// made in the party scene show up.
  /// </summary>
  private void updateLeftWithMyPartyInfo()
  {
    leftPartyInfo = GameUserSession.Instance.partyInfoData[GameUserSession.Instance.sessionUser.questMode];
    leftParties = leftPartyInfo.parties;
    updateLeftPartyInfo();
  }

  /// <summary>
  /// Redraws the left side from leftParties and leftPartyInfo: lead card, combo icons and totals.
  /// It is called at the end of init and after a party change.
  /// </summary>
  private void updateLeftPartyInfo()
  {
    // Stops at index 1, so the first child of the icon box stays. Only the icons added after it
    // are removed.
    for (int i = comboSkillBoxSpriteLeft.transform.childCount - 1; i > 0; i--)
    {
      Transform t = comboSkillBoxSpriteLeft.transform.GetChild(i);
      Destroy(t.gameObject);
    }

    // Null on the first call; later calls remove the previous card before making a new one.
    if (leftCardSprite != null)
      Destroy(leftCardSprite.gameObject);

    Card leftCard = leftParties[0].partyCards[0];
    leftCardSprite = CardOutFrame.Create(this, leftFrame, CARD_CENTER_X, CARD_CENTER_Y, CARD_WIDTH, CARD_HEIGHT, leftCard);
    leftCardSprite.transform.SetAsFirstSibling();

    //combo skill box
    int y = 100;
    int x = 200;
    foreach (Party party in leftParties)
    {
      List<ComboSkill> comboSkills = party.comboSkills;
      int comboX = x;
      if (comboSkills != null)
      {
        foreach (ComboSkill skill in comboSkills)
        {
          LomImage.Create(this, comboSkillBoxSpriteLeft, comboX, y, 43, 43, skill.icon);
          comboX -= 43 + 13;
        }
      }

      y -= 43 - 2;
      x -= 28;
    }

    leftAtkText.text = leftPartyInfo.atk.ToString();
    leftHpText.text = leftPartyInfo.hp.ToString();
  }

  /// <summary>
  /// For replay types only. The timer, made with 3 and registered on the base controller, calls
  /// startBattle. Update calls OnTimerUpdate every frame.
  /// </summary>
  private void autoStartBattle()
  {
    TimerHandler battleTimer = new TimerHandler(3, (handler, cnt) =>
    {
      startBattle();
    });
    RegisterUpdateHandler(battleTimer);
  }

  /// <summary>
  /// Opens the battle scene with the result. When the battle reports its status, callbackWrap
  /// closes this scene with SceneBack, then passes the status to the caller. Replacing rather than
  /// pushing means the battle takes this scene's place.
  /// </summary>
  private void doStartBattle(BattleResult battleResult, bool isReplaceScene)
  {
    Dictionary<string, object> dict = new Dictionary<string, object>();
    dict.Add("battleType", battleType);
    dict.Add("battleResult", battleResult);

    Action<int> callbackWrap = (int battleResultStatus) =>
    {
      SceneBack();
      if (callback != null)
      {
        callback(battleResultStatus);
      }
    };
    dict.Add("callback", callbackWrap);

    if (isReplaceScene)
    {
      LomSceneManager.replaceScene(this, typeof(BattleSceneController), dict, isChildScene);
    }
    else
    {
      LomSceneManager.pushScene(this, typeof(BattleSceneController), dict, isChildScene);
    }
  }

  /// <summary>
  /// Gets a battle result for the current type and hands it to doStartBattle. Only the listed types
  /// start a battle; any other type only plays the sound.
  /// </summary>
  private void startBattle()
  {
    SoundManager.Instance.play(SoundEnum.ARENA_ATTACK);

    if (battleType == BattleType.Arena)
    {//競技場

      WebTransaction transaction = ArenaDao.attack(rightPlayer.id, response =>
      {
        // Status 0 means the server ran the battle. The session's ticket count is then set from
        // the result; any other status shows an alert and starts no battle.
        if (response.status == 0)
        {
          BattleResult battleResult = response.data;
          doStartBattle(battleResult, true);

          UserStoreroom userStoreroom = session.userStoreroom;
          userStoreroom.ticket = battleResult.userTicket;
        }
        else
        {
          Alert("门票不足！");
        }
      });

      LomWebHandler.handleWebTransaction(this, transaction);
    }
    else if (battleType == BattleType.Quest)
    {//巡礼
      WebTransaction transaction = QuestDao.attack(rightPlayer.id, (BattleResult battleResult) =>
      {
        doStartBattle(battleResult, false);
      });

      LomWebHandler.handleWebTransaction(this, transaction);
    }
    else if (battleType == BattleType.Dungeon)
    {//地下城
      WebTransaction transaction = DungeonDao.attack(rightPlayer.id, (BattleResult battleResult) =>
      {
        doStartBattle(battleResult, false);
      });

      LomWebHandler.handleWebTransaction(this, transaction);
    }
    else if (battleType == BattleType.Task)
    {//姫様尋人 イベントクエスト
      WebTransaction transaction = QuestTaskDao.attack(rightPlayer.id, battleResult =>
      {
        doStartBattle(battleResult, true);
      });

      LomWebHandler.handleWebTransaction(this, transaction);
    }
    else if (battleType == BattleType.Mine)
    {//採掘
      // The mine attack takes no enemy id, unlike the other server calls.
      WebTransaction transaction = MineDao.attack(battleResult =>
      {
        doStartBattle(battleResult, true);
      });

      LomWebHandler.handleWebTransaction(this, transaction);
    }
    else if (battleType == BattleType.CommonReplay)
    {//戦闘リプレイデータを使用した公共イベントリプレイ
      doStartBattle(this.battleResult, false);
    }
    else if (battleType == BattleType.MineDespoil)
    {//巡礼任務で採掘アイテムを持ち逃げを試みる
      doStartBattle(this.battleResult, true);
    }
    else if (battleType == BattleType.GuildBattle)
    {
      doStartBattle(this.battleResult, true);
    }
  }

  /// <summary>
  /// The battle, retreat and party buttons are built the same way. Reparenting with SetParent keeps
  /// the world position and changes anchoredPosition, so the prefab's own position is saved and put
  /// back.
  /// </summary>
  private Button CreateBattleButton()
  {
    GameObject battleButtonObj = (GameObject)Instantiate(Resources.Load("Prefabs/prebattle/BattleButton"));
    RectTransform rect = battleButtonObj.GetComponent<RectTransform>();
    Vector2 origPos = rect.anchoredPosition;

    battleButtonObj.transform.SetParent(bgCanvas.transform);
    rect.anchoredPosition = origPos;

    battleButton = battleButtonObj.GetComponent<Button>();
    battleButton.onClick.AddListener(() =>
    {
      startBattle();
    });

    return battleButton;
  }

  private Button CreateRetreatButton()
  {
    GameObject buttonObj = (GameObject)Instantiate(Resources.Load("Prefabs/prebattle/RetreatButton"));
    RectTransform rect = buttonObj.GetComponent<RectTransform>();
    Vector2 origPos = rect.anchoredPosition;

    buttonObj.transform.SetParent(bgCanvas.transform);
    rect.anchoredPosition = origPos;

    Button button = buttonObj.GetComponent<Button>();
    return button;
  }

  private Button CreatePartyButton()
  {
    GameObject partyButtonObj = (GameObject)Instantiate(Resources.Load("Prefabs/prebattle/PartyButton"));
    RectTransform rect = partyButtonObj.GetComponent<RectTransform>();
    Vector2 origPos = rect.anchoredPosition;

    partyButtonObj.transform.SetParent(bgCanvas.transform);
    rect.anchoredPosition = origPos;

    Button button = partyButtonObj.GetComponent<Button>();
    return button;
  }

  // Update is called once per frame
  void Update()
  {
    // Runs the timers registered on the base controller, such as the replay auto-start timer.
    OnTimerUpdate();

    // While the guide is shown, the mask blocks touches except over the highlight circle. There it
    // stops catching raycasts, so the tap reaches the battle button below.
    if (userGuideStarted == true)
    {
      Touch[] touches = InputHelper.GetTouches();
      if (touches != null && touches.Length > 0)
      {
        Touch touch = touches[0];
        // A default Touch value is skipped, as it holds no real touch.
        if (!touch.Equals(new Touch()))
        {
          Vector3 touchWorldPoint = Camera.main.ScreenToWorldPoint(touch.position);
          if (isOverlap(touchWorldPoint, userGuideMask.TouchSprite))
          {
            userGuideMask.RaycastTarget(false);
          }
          else
          {
            userGuideMask.RaycastTarget(true);
          }
        }
      }
    }
  }

  /// <summary>
  /// Shows the guide only while the user's guide index is below 2. A dimming mask, a pulsing circle
  /// and a glove are placed relative to the battle button. With the button at (0, 0), the circle
  /// sits at (65, 66) and the glove at (102, -0.5).
  /// </summary>
  private void startUserGuideIfApplicable()
  {
    int userGuideIndex = session.sessionUser.userGuideIndex;

    userGuideStarted = userGuideIndex < 2;
    if (!userGuideStarted)
    {
      return;
    }

    const float circleXMove = 65;
    const float circleYMove = 66;
    const float handXMove = 30;
    const float handYMove = -66.5f;

    userGuideMask = UserGuideMask.Create(canvas.gameObject);
    Vector2 battleButtonPos = UiUtils.GetPosition(battleButton.gameObject);
    UserGuideCircle circle = UserGuideCircle.Create(canvas.gameObject, battleButtonPos.x + circleXMove, battleButtonPos.y + circleYMove);
    UiUtils.SetSizeDelta(circle.gameObject, new Vector2(125.4f, 113.4f));
    circle.animationCircle(0.1f);
    // Update tests touches against this circle to decide when to let them through.
    userGuideMask.TouchSprite = circle.gameObject;
    UserGuideGlove.Create(canvas.gameObject, battleButtonPos.x + handXMove + 72, battleButtonPos.y + circleYMove + handYMove);
  }


}
