/*
 * Runs one dungeon floor. Start reads the quest, red-envelope and card results left by the
 * previous web request, builds the tiled map with monster, mercenary camp, entrance and exit
 * markers, places the player, and starts a stamina regeneration timer. In Update, a first tap on a
 * road tile shows a path of tags, and a tap on the path end starts movement. Movement is cut into
 * segments of pathIntervalSize waypoints, and each segment is reported to the server. heroStatus
 * is the state that the waypoint callbacks and the server callback both read: it decides whether
 * the player waits on a loading scene or the result is shown at once. handleResult then handles
 * treasure, battles, arrival and the mercenary camp, and can replace the scene with another floor
 * or return to the quest.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Tiled2Unity;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class DungeonSceneController : BaseSceneController {
	/// <summary>
	/// Floor-number labels, indexed by questData.sceneNumber - 1, so only floors 1 to 6 have a
	/// label; any other sceneNumber makes createEntrance and createExit throw
	/// IndexOutOfRangeException.
	/// </summary>
	private static readonly string[] NUM_CH = { "一", "二", "三", "四", "五", "六" };

	public GameObject scrollPanel;
	public Canvas containerCanvas;
	public Canvas uiCanvas;
	public GameObject destTouchArea;
	public GameObject screenArea;

	public Button townButton;
	public Button cancelButton;
	public Button noticeSprite;
	public Text guildContribText;
	public Text cointText;

	public GameObject staminaBox;
	public Image staminaCountdownBox;
	public Text staminaCountdownText;

	public RechargeButton rechargeSprite;

	private DungeonQuestData questData;

	private LomMap lomMap;
	private LomTmxHandler lomTmxHandler;
	private LomTMXLayer lomTMXLayer;
	private Player player;
	private MovePath pathShow;
	private MovePath pathGo;
	private LomTMXTile destTile;
	/// <summary>
	/// Number of waypoints walked between two server reports, read from config in Start.
	/// </summary>
	private int pathIntervalSize;
	/// <summary>
	/// Scroll panel position recorded when a touch begins; Update treats a touch as a tap only if
	/// the panel has not moved by the time the touch ends, so drags never pick a tile.
	/// </summary>
	private Vector2 touchDownPosition = new Vector2(-1, -1);
	/// <summary>
	/// Set when cancel is pressed during movement; the player is only stopped at the next segment
	/// boundary, through ongoingCancel.
	/// </summary>
	private bool cancelOngoing;
	/// <summary>
	/// When true, waypoint starts neither animate the player nor remove path tags.
	/// </summary>
	private bool handlingFailure;
	/// <summary>
	/// Shared movement state, read by Update, the path callbacks in go and the server callback in
	/// sendToServer to decide what happens next.
	/// </summary>
	private QuestHeroStatus heroStatus = QuestHeroStatus.Stopped;
	/// <summary>
	/// Path tags in path order, so each Dequeue during movement removes the tag nearest the player.
	/// </summary>
	private Queue<GameObject> pathTags = new Queue<GameObject>();
	/// <summary>
	/// Monster sprites in the order of questData.roadTiles entries that carry DungeonNPC;
	/// questResult.treasureIndex indexes this list.
	/// </summary>
	private List<GameObject> treasureSprites = new List<GameObject>();
	/// <summary>
	/// Most recent server reply, stored by sendToServer and read at the next segment boundary.
	/// </summary>
	private QuestResult questResult;
	/// <summary>
	/// Handlers for tile events keyed by status; initResultHandlers registers Mercamp, and a lookup
	/// of any unregistered status throws KeyNotFoundException.
	/// </summary>
	private Dictionary<QuestHeroStatus, QuestResultHandler> resultHandlers = new Dictionary<QuestHeroStatus, QuestResultHandler>();
	/// <summary>
	/// Set by the cancel button so that Update ignores the touch end of the same press.
	/// </summary>
	private bool isUiElementClick;
	private GameUserSession session;
	private UserProperties userProps;
	private CommonStick staminaStick;
	private GameObject mapObject;
	private LomTMXTile entranceTile;
	private LomTMXTile exitTile;
	private UserNoticeInfo userNoticeInfo;
	private SmallChatRoom smallChatRoom;
	/// <summary>
	/// Ticks since stamina regeneration last started; every 60th tick grants stamina.
	/// </summary>
	private long staminaRecoverTime;
	/// <summary>
	/// Once set, Update no longer starts paths and BackToQuest goes straight back.
	/// </summary>
	private bool dungeonQuited;
	/// <summary>
	/// Set while teleporting to another floor, so Update no longer starts paths.
	/// </summary>
	private bool dungeonSwitch;

	// Use this for initialization
	private void Start() {
		// Must be read before any path starts, because go and its callbacks divide waypoint
		// indices by this value.
		pathIntervalSize = ConfigDao.getInt(QuestConstants.PATH_INTERVAL_SIZE);

		// 剧情
		Dictionary<string, string> webResults = LomSceneManager.popWebResults();
		// The web results must hold DEFAULT_KEY, "checkRedEnvelope", "data2" and "data3"; a
		// missing key makes the indexer throw KeyNotFoundException.
		string dungeonStroyRQ = webResults[WebRQ.DEFAULT_KEY];
		var dungeonStoryRS =
			JsonConvert.DeserializeObject<LomResponse<DungeonQuestData>>(dungeonStroyRQ);
		questData = dungeonStoryRS.data;

		session = GameUserSession.Instance;
		userProps = session.userProperties;

		string redEnvelopeIdRQ = webResults["checkRedEnvelope"];
		var redEnvelopeIdRS = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeIdRQ);
		// A non-zero status sets the red envelope id to 0.
		if (redEnvelopeIdRS.status == 0) {
			session.redEnvelopeId = redEnvelopeIdRS.data;
		} else {
			session.redEnvelopeId = 0;
		}

		string cardsRQ = webResults["data2"];
		CardUtils.initSessionCards(cardsRQ, session.sessionUser.questMode);

		string partyCrdsRQ = webResults["data3"];
		PartyUtils.initPartyCards(partyCrdsRQ, session.sessionUser.questMode);

		// 初始化地图
		createMap(questData.map);

		// The handler and its collision layer must exist before the marker methods below, which
		// convert columns and rows to positions and register tiles in the handler's event maps
		// that Update scans for taps.
		lomTmxHandler = new LomTmxHandler(questData.map, scrollPanel, true);
		lomTMXLayer = lomTmxHandler.getCollisionLayer();
		refreshTreasureSprites(questData);
		createMercamp();
		createEntrance();
		createExit();
		initCancelButton();
		initResultHandlers();
		townButton.onClick.AddListener(BackToQuest);

		// Player
		player = Player.Create(scrollPanel);
		// The player stands at its tile position plus the hero offset; getCurrentTile subtracts
		// the same offset to get the tile back.
		float playerX = lomTMXLayer.getTileX(questData.col) + TmxConstant.HERO_OFFSET_X;
		float playerY = lomTMXLayer.getTileY(questData.row) + TmxConstant.HERO_OFFSET_Y;
		player.SetPosition(new Vector2(playerX, playerY));
		player.OffSetMap();

		player.stop();

		createNoticeFrame();

		guildContribText.text = userProps.guildContrib.ToString();
		cointText.text = userProps.coin.ToString();
		int maxLimit = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
		// The bar maximum comes from STAMINA_LIMIT, and the timer below treats that maximum as
		// full stamina.
		staminaStick = CommonStick.Create(staminaBox, 157f, 30.2f, maxLimit, CommonStick.CommonStickType.CommmonStamina);
		UiUtils.SetScale(staminaStick.gameObject, 1f);
		UiUtils.SetScale(staminaStick.valueText.gameObject, 1.25f);
		staminaStick.setValueImmediately(userProps.stamina);
		MusicManager.Instance.stopMusic();
		MusicManager.Instance.playMusic(MusicEnum.DUNGEON_BG);

		smallChatRoom = SmallChatRoom.Create(this, uiCanvas.gameObject);
		ChatRoomEngine.smallChatRoom = smallChatRoom;

		//体力回复
		TimerHandler timerHandler = new TimerHandler(delegate (TimerHandler pTimerHandler, int seconds) {
			int fullValue = (int)staminaStick.getFullValue();
			if (userProps != null && userProps.stamina < fullValue) {
				if (UiUtils.GetAlpha(staminaCountdownBox.gameObject) == 0f) {
					UiUtils.SetAlpha(staminaCountdownBox.gameObject, 1f);
				}
				staminaRecoverTime++;
				long remain = 60 - (staminaRecoverTime % 60);
				if (remain == 60 && staminaRecoverTime != 0) {
					int tmpStamina = userProps.stamina + 2;
					userProps.stamina = tmpStamina >= fullValue ? fullValue : tmpStamina;
					staminaStick.setValueImmediately(userProps.stamina);
					if (userProps.stamina == fullValue) {
						UiUtils.SetAlpha(staminaCountdownBox.gameObject, 0f);
						staminaRecoverTime = 0;
					}
				}
				staminaCountdownText.text = string.Format("00:{0}", remain.ToString("d2"));
			} else {
				// At full stamina, the box is hidden and the counter reset only once, when the box
				// is still visible.
				if (UiUtils.GetAlpha(staminaCountdownBox.gameObject) == 1f) {
					UiUtils.SetAlpha(staminaCountdownBox.gameObject, 0f);
					staminaRecoverTime = 0;
				}
			}
			// Re-arms the handler so the callback runs again on the next tick.
			pTimerHandler.Reset();
		});
		RegisterUpdateHandler(timerHandler);
	}

	private void createNoticeFrame() {
		// The notice info arrives asynchronously; the badge becomes visible and clickable only
		// when there are unread notices.
		WebTransaction transaction = NoticeDao.getUserNoticeInfo(delegate (UserNoticeInfo pUserNoticeInfo) {
			userNoticeInfo = pUserNoticeInfo;
			if (pUserNoticeInfo != null && pUserNoticeInfo.unreadSize > 0) {
				UiUtils.SetAlpha(noticeSprite.gameObject, 1f);
				noticeSprite.interactable = true;
			}
		});
		LomWebHandler.handleWebTransaction(this, transaction);
		// Reads the field when clicked, so the click uses whatever info the request has stored.
		noticeSprite.onClick.AddListener(delegate () {
			displayNotice(userNoticeInfo);
		});
	}

	private void displayNotice(UserNoticeInfo userNoticeInfo) {
		// Fetches the first notice in the list, hides the badge, and pushes the notice scene in
		// simple mode.
		WebTransaction transaction = NoticeDao.get(userNoticeInfo.notices[0].id,
			delegate (Notice noticeDetail) {
				UiUtils.SetAlpha(noticeSprite.gameObject, 0f);
				noticeSprite.interactable = false;
				Dictionary<string, object> args = new Dictionary<string, object>();
				args.Add("index", 0);
				args.Add("notice", noticeDetail);
				args.Add("simpleMode", true);
				args.Add("userNoticeInfo", userNoticeInfo);
				// Runs when the notice scene calls back and shows the badge again if unreadSize is
				// still above zero at that time.
				Action action = delegate {
					if (userNoticeInfo.unreadSize > 0) {
						UiUtils.SetAlpha(noticeSprite.gameObject, 1f);
						noticeSprite.interactable = true;
					}
				};
				args.Add("callback", action);
				LomSceneManager.pushScene(this, typeof(NoticeSceneController), args, true);
			}
		);
		LomWebHandler.handleWebTransaction(this, transaction);
	}

	private void createMap(LomMap lomMap) {
		this.lomMap = lomMap;
		string tag = lomMap.tag;
		string mapPath = tag;
		// The map prefab is loaded by the map's tag from Prefabs/map.
		this.mapObject = Instantiate(Resources.Load("Prefabs/map/" + mapPath)) as GameObject;

		TiledMap tiledMap = this.mapObject.GetComponent<TiledMap>();
		RectTransform mapRt = this.mapObject.AddComponent<RectTransform>();
		mapRt.anchorMin = new Vector2(0f, 1f);
		mapRt.anchorMax = new Vector2(0f, 1f);
		mapRt.pivot = new Vector2(1f, 0f);
		// The map is anchored to the panel's top-left and sized to its pixel dimensions, and the
		// scroll panel gets the same size so scrolling can reach every tile.
		mapRt.sizeDelta = new Vector2(tiledMap.MapWidthInPixels, tiledMap.MapHeightInPixels);

		RectTransform containerRt = this.scrollPanel.GetComponent<RectTransform>();
		containerRt.sizeDelta = new Vector2(tiledMap.MapWidthInPixels, tiledMap.MapHeightInPixels);
		Transform t = mapObject.transform;
		t.SetParent(this.scrollPanel.transform);
		mapRt.anchoredPosition = new Vector3(0f, 0f);
	}

	/**
	 // 重置宝箱精灵
	 * */
	private void refreshTreasureSprites(DungeonQuestData questTreasureData) {
		foreach (QuestTile questTreasure in questTreasureData.roadTiles) {
			LomTMXTile lomTmxTile = lomTMXLayer.getTMXTile(questTreasure.col, questTreasure.row);
			TileItem treasureItem = questTreasure.item;
			// Only DungeonNPC tiles get a sprite; adding half a tile to the tile origin centres
			// the Monster prefab in its tile.
			if (treasureItem == TileItem.DungeonNPC) {
				float treasureX = lomTMXLayer.getTileX(questTreasure.col) + (0.5f * TmxConstant.TILE_WIDTH);
				float treasureY = lomTMXLayer.getTileY(questTreasure.row) + (0.5f * TmxConstant.TILE_HEIGHT);
				GameObject treasureObj = Instantiate(Resources.Load("Prefabs/dungeon/Monster")) as GameObject;
				treasureObj.transform.SetParent(containerCanvas.transform);
				RectTransform rt = treasureObj.GetComponent<RectTransform>();
				rt.anchoredPosition = new Vector2(treasureX, treasureY);

				// Registers the sprite for tap hit-testing in Update; removeTreasureSprite undoes
				// both entries.
				lomTmxHandler.EventObjectTileMapping.Add(treasureObj, lomTmxTile);
				lomTmxHandler.EventTiles.Add(lomTmxTile);
				treasureSprites.Add(treasureObj);
			}
		}
	}

	private void createMercamp() {
		LomTMXTile mercampTile = DungeonUtils.findMercenaryCamp(lomTmxHandler);
		int mercampCol = mercampTile.Col;
		int mercampRow = mercampTile.Row;
		float mercampX = lomTMXLayer.getTileX(mercampCol);
		float mercampY = lomTMXLayer.getTileY(mercampRow);
		GameObject mercampObj = Instantiate(Resources.Load("Prefabs/dungeon/MercampSprite")) as GameObject;
		mercampObj.transform.SetParent(containerCanvas.transform);
		mercampObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(mercampX, mercampY);

		// The event tile is one column right of the camp tile, and tapping the sprite targets that
		// tile.
		LomTMXTile curLomTmxTile = lomTMXLayer.getTMXTile(mercampCol + 1, mercampRow);
		lomTmxHandler.EventObjectTileMapping.Add(mercampObj, curLomTmxTile);
		lomTmxHandler.EventTiles.Add(curLomTmxTile);
		// Tying the tile to Mercamp with an empty data object lets handleCommonResult and Update
		// dispatch to the MercampHandler when the player stands there.
		lomTmxHandler.EventHandlerMapping.Add(curLomTmxTile, QuestHeroStatus.Mercamp);
		lomTmxHandler.EventDatas.Add(curLomTmxTile, new object());
	}

	private void createEntrance() {
		// This local shadows the entranceTile field; the field is set below to the tile three
		// columns to the right.
		LomTMXTile entranceTile = DungeonUtils.findFirstStronghold(lomTmxHandler);
		int col = entranceTile.Col;
		int row = entranceTile.Row;

		float sX = lomTMXLayer.getTileX(col);
		float sY = lomTMXLayer.getTileY(row);

		GameObject entranceSprite = Instantiate(Resources.Load("Prefabs/dungeon/DungeonEntrance")) as GameObject;
		entranceSprite.transform.SetParent(this.containerCanvas.transform);
		entranceSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(sX, sY);
		Text dName = entranceSprite.GetComponentInChildren<Text>();
		dName.text = string.Format("地牢{0}层入口", NUM_CH[questData.sceneNumber - 1]);

		// The walkable event tile is three columns right of the stronghold; handleResult compares
		// server targets against this tile.
		LomTMXTile myEntranceTile = lomTMXLayer.getTMXTile(col + 3, row);
		this.entranceTile = myEntranceTile;
		lomTmxHandler.EventObjectTileMapping.Add(entranceSprite, myEntranceTile);
		lomTmxHandler.EventTiles.Add(myEntranceTile);
	}

	private void createExit() {
		// This local shadows the exitTile field; the field gets the tile three columns to the
		// right.
		LomTMXTile exitTile = DungeonUtils.findLastStronghold(lomTmxHandler);
		int col = exitTile.Col;
		int row = exitTile.Row;
		float eX = lomTMXLayer.getTileX(col);
		float eY = lomTMXLayer.getTileY(row);
		GameObject exitSprite = Instantiate(Resources.Load("Prefabs/dungeon/DungeonEntrance")) as GameObject;
		exitSprite.transform.SetParent(this.containerCanvas.transform);
		exitSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(eX, eY);
		Text dName = exitSprite.GetComponentInChildren<Text>();
		dName.text = string.Format("地牢{0}层据点", NUM_CH[questData.sceneNumber - 1]);

		// The exit event tile is offset three columns, as the entrance is; a battle won here ends
		// the floor.
		LomTMXTile myExitTile = lomTMXLayer.getTMXTile(col + 3, row);
		this.exitTile = myExitTile;
		lomTmxHandler.EventObjectTileMapping.Add(exitSprite, myExitTile);
		lomTmxHandler.EventTiles.Add(myExitTile);
	}

	private void initCancelButton() {
		// In Ready, the tags are cleared and the player goes back to Stopped. During movement,
		// pathShow is set to pathGo, and the actual stop waits for the next segment boundary
		// through cancelOngoing. The button is hidden in both cases.
		cancelButton.onClick.AddListener(delegate {
			isUiElementClick = true;
			if (heroStatus == QuestHeroStatus.Ready) {
				SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
				clearPathTages();
				this.changeHeroStatus(QuestHeroStatus.Stopped);
			} else {
				pathShow = pathGo;
				clearPathTages();
				cancelOngoing = true;
			}
			switchCancelButton(false);
		});
	}

	private void initResultHandlers() {
		MercampHandler mercampHandler = new MercampHandler(this);
		resultHandlers.Add(QuestHeroStatus.Mercamp, mercampHandler);
	}

	private MovePath showPathTags(LomTMXTile currentTile, LomTMXTile destTile) {
		// Stores the full path in pathShow; the walked path is trimmed from it by createPathGo.
		pathShow = lomTmxHandler.findPath(currentTile, destTile);
		if (pathShow.GetLength() <= 1) {
			print("11");
		}
		UserProperties prop = GameUserSession.Instance.userProperties;
		int stamina = prop.stamina;

		int length = pathShow.GetLength();

		// Tags start at index 1 because index 0 is the player's own tile. Example with length 7:
		// tags at 2 and 4, the end tag at 6; index 5 gets none because it is odd and not below
		// length - 2.
		for (int index = 1; index < pathShow.GetLength(); index++) {
			// Marks tags beyond the current stamina, one stamina per step.
			bool units = (stamina < index);
			GameObject go = null;
			if (index == length - 1) {
				// 最后一个点是宝箱
				go = lomTmxHandler.createPathEndTag(containerCanvas.gameObject, pathShow, destTile);
				// Moves the touch area onto the path end, so that a second tap there starts
				// movement.
				destTouchArea.GetComponent<RectTransform>().anchoredPosition = pathShow.GetWaypoint(index);
			} else if (index % 2 == 0 && index < length - 2) {
				go = lomTmxHandler.createPathTag(containerCanvas.gameObject, index, pathShow, units);
			}
			if (go != null) {
				pathTags.Enqueue(go);
			}
		}
		return createPathGo(pathShow);
	}

	/// <summary>
	/// Each step costs one stamina. Example: a 7-point path needs 6; with stamina 4 the walked path
	/// holds points 0 to 4. With stamina 0 it holds only the start point.
	/// </summary>
	private MovePath createPathGo(MovePath pathShow) {
		UserProperties prop = GameUserSession.Instance.userProperties;
		int stamina = prop.stamina;
		int length = pathShow.GetLength();

		// 体力足够或者体力大于等于路径
		if (stamina >= (length - 1)) {
			MovePath pathGo = new MovePath(length);
			for (int index = 0; index < length; index++) {
				Vector2 waypoint = pathShow.GetWaypoint(index);
				pathGo.To(waypoint);
			}
			return pathGo;
		} else {
			// 体力不足
			MovePath pathGo = new MovePath(stamina + 1);
			for (int index = 0; index <= stamina; index++) {
				Vector2 waypoint = pathShow.GetWaypoint(index);
				pathGo.To(waypoint);
			}
			return pathGo;
		}
	}

	private void clearPathTages() {
		foreach (GameObject go in this.pathTags) {
			Destroy(go);
		}
		pathTags.Clear();
	}

	private bool staminaEnough(MovePath path) {
		// A path of fewer than two points has no step to walk.
		if (path.GetLength() < 2) {
			return false;
		}
		int stamina = session.userProperties.stamina;
		bool enough = (path.GetLength() - 1) <= stamina;
		return enough;
	}

	private void switchCancelButton(bool isShow) {
		if (isShow) {
			cancelButton.GetComponent<Image>().enabled = true;
		} else {
			cancelButton.GetComponent<Image>().enabled = false;
		}
	}

	/// <summary>
	/// Runs at a segment boundary after cancel was pressed: stops the movement and sound, returns
	/// to Stopped and clears the flag.
	/// </summary>
	private void ongoingCancel() {
		switchCancelButton(false);
		SoundManager.Instance.stop();
		player.ClearModifiers();
		playerStop();
		changeHeroStatus(QuestHeroStatus.Stopped);
		cancelOngoing = false;
	}

	private void playerStop() {
		player.stop();
	}

	private void go(List<LomTMXTile> pathTiles) {
		// pathTiles must be indexed like pathGo waypoints, because sendToServer maps a waypoint
		// index to a tile through it.
		PathModifierListener modifierListener = new PathModifierListener {
			OnPathStarted = delegate (IModifier modifier) {
				SoundManager.Instance.play(SoundEnum.HORSE, true);
				player.start();

				// The first segment ends at pathIntervalSize, or at the last waypoint if the path
				// is shorter. Example with interval 3: length 8 gives endIndex 3, flag 1; length 4
				// gives endIndex 3, flag 0.
				int endIndex = pathGo.GetLength() > pathIntervalSize + 1 ? pathIntervalSize : pathGo.GetLength() - 1;
				int endTargetFlag = (endIndex == pathGo.GetLength() - 1) ? 0 : 1;
				changeHeroStatus(QuestHeroStatus.Started);
				sendToServer(0, endIndex, endTargetFlag, pathTiles);
			},
			OnPathFinished = delegate (IModifier modifier) {
			},
			OnPathWaypointStarted = delegate (int waypointIndex) {
				// Removes the oldest tag at even waypoints and at the second-to-last one, matching
				// the even-index tags and end tag made in showPathTags.
				if (waypointIndex + 1 < pathGo.GetLength()) {
					if (!handlingFailure) {
						player.onGoing(pathGo, waypointIndex);
						if (waypointIndex % 2 == 0 || waypointIndex == pathGo.GetLength() - 2) {
							if (pathTags.Count > 0) {
								Destroy(pathTags.Dequeue());
							}
						}
					}
				}
			},
			OnPathWaypointFinished = delegate (int waypointIndex) {
				// A segment boundary is every pathIntervalSize-th waypoint or the second-to-last
				// one. If the status is still Started, the server has not answered, so the player
				// waits.
				if ((waypointIndex + 1) % pathIntervalSize == 0 || waypointIndex == pathGo.GetLength() - 2) {
					if (heroStatus == QuestHeroStatus.Started) {
						handleWait();
					} else {
						// Otherwise the reply has already set a result status, and the player is
						// sent back to the segment's first waypoint. Example: interval 3,
						// waypointIndex 5 gives lastIndex 3.
						int lastIndex = waypointIndex > pathIntervalSize - 1 ? waypointIndex - (pathIntervalSize - 1) : 0;
						Vector2 lastHeroPoint = pathGo.GetWaypoint(lastIndex);
						handleResult(lastHeroPoint.x, lastHeroPoint.y, questResult, delegate () {
							if (cancelOngoing) {
								ongoingCancel();
							} else {
								// The next segment runs from the following waypoint to at most
								// pathIntervalSize further. Example: interval 3, length 10,
								// waypoint 2 gives the range 3 to 6, flag 1.
								int startTileIndex = waypointIndex + 1;
								int endTargetTileIndex = (startTileIndex + pathIntervalSize >= pathGo.GetLength())
									? (pathGo.GetLength() - 1)
									: (startTileIndex + pathIntervalSize);
								// 0为继续，1为结束
								int endTargetFlag  = (endTargetTileIndex == pathGo.GetLength() - 1) ? 0 : 1;

								// No new segment starts at the path end or while waiting on the
								// server.
								if (waypointIndex != pathGo.GetLength() - 2 && heroStatus != QuestHeroStatus.Waiting) {
									// 通用表现回调OK，可以开始下一段路径了
									changeHeroStatus(QuestHeroStatus.Started);
									sendToServer(startTileIndex, endTargetTileIndex, endTargetFlag, pathTiles);
								}
							}
						});
					}
				}
				// The walk ends one waypoint before the last. If stamina cut the path short, the
				// status becomes Ready, so another tap on the end can continue or offer a stamina
				// bottle.
				if (waypointIndex == pathGo.GetLength() - 2 && heroStatus != QuestHeroStatus.Waiting) {
					changeHeroStatus(QuestHeroStatus.Stopped);
					playerStop();
					SoundManager.Instance.stop();
					if (pathGo.GetLength() == pathShow.GetLength()) {
						// 战斗了，无需重设路径
						switchCancelButton(false);
					} else {
						// 设置可做： 继续
						changeHeroStatus(QuestHeroStatus.Ready);
					}
				}
			}
		};
		PathModifier path = new PathModifier(pathGo, modifierListener, pathGo.GetLength() * 0.29f);
		player.RegisterModifier(path);
	}

	private void sendToServer(int startTileIndex, int targetTileIndex, int endTargetFlag, List<LomTMXTile> pathTiles) {
		// The server receives the segment's target tile; the reply carries the tile back as
		// targetTile for the entrance and exit checks.
		LomTMXTile targetTile = pathTiles[targetTileIndex];
		WebTransaction transaction = DungeonDao.go(targetTile.Row, targetTile.Col, endTargetFlag,
			delegate (QuestResult questResult) {
				questResult.targetTile = targetTile;
				this.questResult = questResult;

				// If the player is still walking, only the status is set, and the boundary in
				// OnPathWaypointFinished handles the result.
				if (heroStatus == QuestHeroStatus.Started) {
					// 通用表现未开始
					changeQuestStatus(questResult);
				} else {
					// If the player already stopped and waits, the loading scene is closed and the
					// result is shown here, with the player placed back on the segment start tile,
					// and the status ends as Stopped. Any other status only stores the reply.
					if (heroStatus == QuestHeroStatus.Waiting) {
						// 通用表现返回OK
						handleCatchUp();
						changeQuestStatus(questResult);

						// 上一格坐标
						LomTMXTile lastTile = pathTiles[startTileIndex];
						float playerBackX = lomTMXLayer.getTileX(lastTile.Col) + TmxConstant.HERO_OFFSET_X;
						float playerBackY = lomTMXLayer.getTileY(lastTile.Row) + TmxConstant.HERO_OFFSET_Y;
						handleResult(playerBackX, playerBackY, questResult, delegate () { });
						changeHeroStatus(QuestHeroStatus.Stopped);
					}
				}
			});
		LomWebHandler.handleQuestWebTransaction(this, transaction);
	}

	private void handleWait() {
		// Clearing the modifiers freezes the player at the boundary while the loading scene covers
		// the map, until sendToServer calls handleCatchUp.
		changeHeroStatus(QuestHeroStatus.Waiting);
		switchCancelButton(false);
		LomSceneManager.pushScene(this, typeof(LoadingSceneController), true);
		player.ClearModifiers();
	}

	private void handleCatchUp() {
		switchCancelButton(false);
		player.stop();
		clearPathTages();
		SoundManager.Instance.stop();
		// Pops the loading scene pushed by handleWait.
		LomSceneManager.sceneBack();
	}

	private void handleResult(float playerBackX, float playerBackY, QuestResult questResult, Action iCallback) {
		// Stamina is always taken from the server reply first, whatever the result.
		staminaStick.setValue(questResult.stamina);
		GameUserSession.Instance.userProperties.stamina = questResult.stamina;
		// On failure or an expired session, the player snaps back to the given point, the rest of
		// the path is dropped, and the status ends as Stopped.
		if (heroStatus == QuestHeroStatus.Failed || heroStatus == QuestHeroStatus.SessionExpired) {
			player.stop();
			SoundManager.Instance.stop();
			pathShow = pathGo;
			clearPathTages();
			player.ClearModifiers();
			player.SetPosition(new Vector2(playerBackX, playerBackY));
			if (heroStatus == QuestHeroStatus.SessionExpired) {
				SessionExpired();
			}
			changeHeroStatus(QuestHeroStatus.Stopped);
		} else if (heroStatus == QuestHeroStatus.Arrived) {
			// The callback runs first, so a following segment can already be sent before the
			// checks for entrance and exit.
			iCallback();

			if (entranceTile == questResult.targetTile || exitTile == questResult.targetTile) {
				SoundManager.Instance.stop();

				// The floor 1 entrance only shows an alert; any other entrance or exit teleports
				// the player and reloads this scene.
				if (questData.sceneNumber == 1 && entranceTile == questResult.targetTile) {
					// 一楼入口提示
					Alert("这个据点已废弃！");
				} else {
					dungeonSwitch = true;
					DisableButtons();
					player.teleport(delegate () {
						LomSceneManager.replaceScene(this, typeof(DungeonSceneController), new Dictionary<string, object>());
					});
				}
			}
		} else if (heroStatus == QuestHeroStatus.InvalidTreasure) {
			SoundManager.Instance.stop();
			Dictionary<string, object> sceneArgs = new Dictionary<string, object>();
			sceneArgs.Add("questResult", questResult);
			sceneArgs.Add("isInvalidTreasure", true);
			// An invalid treasure shows the treasure scene without crediting anything; the walk
			// continues after it closes.
			Action<bool> callback = delegate (bool obj) {
				refreshQuestResource();
				iCallback();
			};
			sceneArgs.Add("callback", callback);

			LomSceneManager.pushScene(this, typeof(QuestTreasureSceneController), sceneArgs, true);
		} else if (heroStatus == QuestHeroStatus.Treasure) {
			SoundManager.Instance.stop();
			// Rewards are credited locally before the treasure scene shows, and the sprite is
			// removed at once.
			receiveQuestTreasure(questResult);
			Dictionary<string, object> sceneArgs = new Dictionary<string, object>();
			sceneArgs.Add("questResult", questResult);
			sceneArgs.Add("isInvalidTreasure", false);
			Action<bool> callback = delegate (bool obj) {
				refreshQuestResource();
				iCallback();
			};
			sceneArgs.Add("callback", callback);
			LomSceneManager.pushScene(this, typeof(QuestTreasureSceneController), sceneArgs, true);
			removeTreasureSprite(questResult);
		} else if (heroStatus == QuestHeroStatus.Enemy) {
			SoundManager.Instance.stop();
			Dictionary<string, object> sceneArgs = new Dictionary<string, object>();
			sceneArgs.Add("questResult", questResult);
			Action<int> callback = delegate (int param) {
				refreshQuestResource();

				MusicManager.Instance.playMusic(MusicEnum.DUNGEON_BG);

				iCallback();

				// After a win, the exit tile on floor 6 ends the dungeon; an exit on another floor
				// loads the next floor; any other tile loses its monster sprite.
				if (param == BattleResult.STATUS_WIN) {
					if (exitTile == questResult.targetTile) {
						if (questData.sceneNumber == 6) {
							// 最后一层了，跳转回主线剧情
							dungeonQuited = true;
							BackToQuest();
						} else {
							dungeonSwitch = true;
							DisableButtons();
							player.teleport(delegate () {
								LomSceneManager.replaceScene(this, typeof(DungeonSceneController), new Dictionary<string, object>());
							});
						}
					} else {
						removeTreasureSprite(questResult);
					}
				}
			};
			sceneArgs.Add("callback", callback);

			// The scene id is the player's own id when the dialog speaker is the player, and the
			// enemy's id otherwise.
			if (questResult.dialog.speaker == QuestDialogSpeaker.Me) {
				sceneArgs.Add("id", GameUserSession.Instance.sessionUser.id);
			} else {
				sceneArgs.Add("id", questResult.enemy.id);
			}

			LomSceneManager.pushScene(this, typeof(QuestEnemySceneController), sceneArgs, true);
		} else if (heroStatus == QuestHeroStatus.Mercamp) {
			// Statuses without a branch here, such as Story or Task, never call iCallback, so no
			// following segment is sent.
			handleCommonResult(iCallback);
		}
	}

	private void refreshQuestResource() {
		cointText.text = userProps.coin.ToString();
		guildContribText.text = userProps.guildContrib.ToString();
		rechargeSprite.refreshDiamond();

		// Restarts the horse sound if the player is still moving after a scene closed.
		if (player.IsMoving) {
			SoundManager.Instance.play(SoundEnum.HORSE, true);
		}

		//体力回复
		int maxLimit = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
		staminaStick.setFullValue(maxLimit);
		staminaStick.refreshValue();
	}

	private void receiveQuestTreasure(QuestResult questResult) {
		TileItem treasureItem = questResult.treasureItem;
		// Example: a treasure of 3 with resourceDouble gives 6; as Wood that adds 30 guild
		// contribution, as Crystal 60.
		int itemAmount = questResult.resourceDouble ? questResult.treasureItemAmount * 2 : questResult.treasureItemAmount;
		UserStoreroom userStoreroom = GameUserSession.Instance.userStoreroom;
		UserProperties userProperties = GameUserSession.Instance.userProperties;
		// Cards are not counted here; they are left to the card data loaded elsewhere.
		if (treasureItem == TileItem.Card) {
			//ignore
		} else if (treasureItem == TileItem.Stamina) {
			userStoreroom.stamina += itemAmount;
		} else if (treasureItem == TileItem.Ticket) {
			userStoreroom.ticket += itemAmount;
		} else if (treasureItem == TileItem.ContinuousWin) {
			userStoreroom.continuousWin += itemAmount;
		} else if (treasureItem == TileItem.GearMaterial) {
			userStoreroom.gearMaterial += itemAmount;
		} else if (treasureItem == TileItem.DungeonKey) {
			userStoreroom.dungeonKey += itemAmount;
		} else if (treasureItem == TileItem.InvisibilityPotion) {
			userStoreroom.invisibilityPotion += itemAmount;
		} else if (treasureItem == TileItem.CoinBag) {
			userProperties.coin += itemAmount;
		} else if (treasureItem == TileItem.SummonCharm) {
			userProperties.summonCharm += itemAmount;
		} else if (treasureItem == TileItem.SummonStone) {
			userProperties.summonStone += itemAmount;
		} else if (treasureItem == TileItem.Diamond) {
			userProperties.diamond += itemAmount;
		} else if (treasureItem == TileItem.Wood) {
			userProperties.guildContrib += itemAmount * 5;
		} else if (treasureItem == TileItem.Mineral) {
			userProperties.guildContrib += itemAmount * 5;
		} else if (treasureItem == TileItem.Crystal) {
			userProperties.guildContrib += itemAmount * 10;
		} else if (treasureItem == TileItem.PileOfDiamond) {
			userProperties.guildContrib += itemAmount * 10;
		}
	}

	private void removeTreasureSprite(QuestResult questResult) {
		// treasureIndex refers to the current list, and RemoveAt shifts every later sprite down by
		// one.
		GameObject treasureSprite = treasureSprites[questResult.treasureIndex];
		LomTMXTile tmxTile = lomTmxHandler.EventObjectTileMapping[treasureSprite];
		lomTmxHandler.EventObjectTileMapping.Remove(treasureSprite);
		lomTmxHandler.EventTiles.Remove(tmxTile);
		treasureSprites.RemoveAt(questResult.treasureIndex);
		Destroy(treasureSprite);
	}

	private void changeQuestStatus(QuestResult questResult) {
		QuestGoStatus goStatus = questResult.goStatus;
		// Both StaminaNotEnough and Failed become Failed; an unknown value leaves the status
		// unchanged.
		switch (goStatus) {
			case QuestGoStatus.Arrived:
				changeHeroStatus(QuestHeroStatus.Arrived);
				break;
			case QuestGoStatus.Treasure:
				changeHeroStatus(QuestHeroStatus.Treasure);
				break;
			case QuestGoStatus.InvalidTreasure:
				changeHeroStatus(QuestHeroStatus.InvalidTreasure);
				break;
			case QuestGoStatus.Story:
				changeHeroStatus(QuestHeroStatus.Story);
				break;
			case QuestGoStatus.Enemy:
				changeHeroStatus(QuestHeroStatus.Enemy);
				break;
			case QuestGoStatus.Task:
				changeHeroStatus(QuestHeroStatus.Task);
				break;
			case QuestGoStatus.Mine:
				changeHeroStatus(QuestHeroStatus.Mine);
				break;
			case QuestGoStatus.Blacksmith:
				changeHeroStatus(QuestHeroStatus.Blacksmith);
				break;
			case QuestGoStatus.DungeonGate:
				changeHeroStatus(QuestHeroStatus.DungeonGate);
				break;
			case QuestGoStatus.BuildingArea:
				changeHeroStatus(QuestHeroStatus.BuildingArea);
				break;
			case QuestGoStatus.MineDespoil:
				changeHeroStatus(QuestHeroStatus.MineDespoil);
				break;
			case QuestGoStatus.Home:
				changeHeroStatus(QuestHeroStatus.Home);
				break;
			case QuestGoStatus.Teleporter:
				changeHeroStatus(QuestHeroStatus.Teleporter);
				break;
			case QuestGoStatus.SessionExpired:
				changeHeroStatus(QuestHeroStatus.SessionExpired);
				break;
			case QuestGoStatus.StaminaNotEnough:
				changeHeroStatus(QuestHeroStatus.Failed);
				break;
			case QuestGoStatus.Failed:
				changeHeroStatus(QuestHeroStatus.Failed);
				break;
			case QuestGoStatus.Mercamp:
				changeHeroStatus(QuestHeroStatus.Mercamp);
				break;
			default:
				break;
		}
	}

	private void handleCommonResult(Action finishedCallback) {
		// The current tile must be in EventHandlerMapping and its status registered in
		// resultHandlers, or the lookups throw KeyNotFoundException.
		LomTMXTile currentTile = getCurrentTile();
		QuestHeroStatus questHeroStatus = lomTmxHandler.EventHandlerMapping[currentTile];
		QuestResultHandler questResultHandler = resultHandlers[questHeroStatus];
		object handlerData = lomTmxHandler.EventDatas[currentTile];

		Action callback = delegate () {
			refreshQuestResource();
			finishedCallback();
		};
		questResultHandler.handle(handlerData, callback);
	}

	public void changeHeroStatus(QuestHeroStatus heroStatus) {
		this.heroStatus = heroStatus;
		// Stopped enables the top buttons again, but when another scene is on top of this one,
		// DisableButtons runs so they stay off.
		if (heroStatus == QuestHeroStatus.Stopped) {
			smallChatRoom.openButton.interactable = true;
			townButton.interactable = true;
			rechargeSprite.button.interactable = true;
			noticeSprite.interactable = userNoticeInfo != null && userNoticeInfo.unreadSize > 0;
			if (LomSceneManager.GetCurrentBreadcrumb().SceneType != typeof(DungeonSceneController)) {
				DisableButtons();
			}
		} else {
			smallChatRoom.openButton.interactable = false;
			townButton.interactable = false;
			rechargeSprite.button.interactable = false;
			noticeSprite.interactable = false;
		}
	}

	/// <summary>
	/// Disables the components themselves rather than setting interactable, so changeHeroStatus no
	/// longer brings them back.
	/// </summary>
	private void DisableButtons()
	{
		smallChatRoom.openButton.enabled = false;
		townButton.enabled = false;
		rechargeSprite.button.enabled = false;
		noticeSprite.enabled = false;
	}

	// Update is called once per frame
	void Update() {
		// The timer runs before the enabled check, so stamina keeps regenerating while touch
		// handling is off.
		OnTimerUpdate();

		if (enabled == false) {
			return;
		}

		//touch move
		Touch[] touches = InputHelper.GetTouches();
		if (touches != null && touches.Length > 0) {
			// Only the first touch is used; touches outside screenArea or over the chat room are
			// ignored.
			Touch touch = touches[0];
			if (!touch.Equals(default(Touch))) {
				Vector3 worldPoint = Camera.main.ScreenToWorldPoint(touch.position);
				if (!isOverlap(worldPoint, screenArea)) {
					return;
				}
				if (isOverlap(worldPoint, smallChatRoom.gameObject)) {
					return;
				}

				if (touch.phase == TouchPhase.Began) {
					RectTransform containerRt = this.scrollPanel.GetComponent<RectTransform>();
					this.touchDownPosition = containerRt.anchoredPosition;
				} else if (touch.phase == TouchPhase.Ended) {
					if (isUiElementClick) {
						isUiElementClick = false;
						return;
					}
					RectTransform containerRt = this.scrollPanel.GetComponent<RectTransform>();
					if (touchDownPosition == containerRt.anchoredPosition) {
						if (heroStatus == QuestHeroStatus.Stopped && !dungeonQuited && !dungeonSwitch) {
							destTile = null;
							//extends tiles
							foreach (KeyValuePair<GameObject, LomTMXTile> kv in lomTmxHandler.EventObjectTileMapping) {
								GameObject obj = kv.Key;
								if (isOverlap(worldPoint, obj)) {
									destTile = kv.Value;
								}
							}
							//normal
							if (destTile == null) {
								destTile = lomTMXLayer.getTMXTileAt(worldPoint);
							}

							// Only road tiles react. A new tile shows the path and enters Ready;
							// the current tile runs its event handler, if it has one.
							if (destTile.Gid == TmxConstant.ROAD_GID) {
								LomTMXTile currentTile = getCurrentTile();
								if (destTile != currentTile) {
									pathGo = showPathTags(currentTile, destTile);
									changeHeroStatus(QuestHeroStatus.Ready);
									switchCancelButton(true);
								} else {
									if (lomTmxHandler.EventHandlerMapping.ContainsKey(destTile)) {
										// 从Mapping中取相应的事件处理器
										QuestHeroStatus questHeroStatus = lomTmxHandler.EventHandlerMapping[destTile];
										QuestResultHandler questResultHandler = resultHandlers[questHeroStatus];
										object handlerData = lomTmxHandler.EventDatas[destTile];
										questResultHandler.handle(handlerData, delegate () {
											refreshQuestResource();
										});
									}
								}
							}
						} else {
							// In Ready, a tap on the path end starts the walk when stamina covers
							// it, otherwise it offers a stamina bottle.
							if (heroStatus == QuestHeroStatus.Ready && isOverlap(worldPoint, destTouchArea)) {
								if (staminaEnough(pathGo)) {
									go(lomTmxHandler.getPathTiles());
								} else {
									useStaminaBottle();
								}
							}
						}
					}
				}
			}
		}
	}

	public void useStaminaBottle() {
		Dictionary<string, object> args = new Dictionary<string, object>();
		args.Add("rechargeSprite", rechargeSprite);
		// On success stamina is set to the limit, and the path to the stored destTile is rebuilt
		// from the current tile and walked at once.
		Action<bool> callback = delegate (bool isOk) {
			if (isOk) {
				UserProperties up = session.userProperties;
				int maxLimit = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
				up.stamina = maxLimit;
				staminaStick.setValue((int)staminaStick.getFullValue());
				rechargeSprite.refreshDiamond();
				clearPathTages();
				LomTMXTile currentTile = getCurrentTile();
				pathGo = showPathTags(currentTile, destTile);
				go(lomTmxHandler.getPathTiles());
			}
		};
		args.Add("callback", callback);
		LomSceneManager.pushScene(this, typeof(UseStaminaSceneController), args, true);
	}

	private LomTMXTile getCurrentTile() {
		RectTransform heroRt = player.GetComponent<RectTransform>();
		Vector2 heroPoint = heroRt.anchoredPosition;
		// Undoes the hero offset added in Start, so the tile found is the one the player stands
		// on.
		Vector2 currentPoint = new Vector2(heroPoint.x - TmxConstant.HERO_OFFSET_X, heroPoint.y - TmxConstant.HERO_OFFSET_Y);
		LomTMXTile currentTile = lomTMXLayer.getTMXTileAtLocal(currentPoint);
		return currentTile;
	}

	public void BackToQuest() {
		// After the dungeon is left, the quest mode goes back to Main and the scene pops.
		if (dungeonQuited) {
			session.sessionUser.questMode = QuestMode.Main;

			MusicManager.Instance.stopMusic();

			SceneBack();
		} else if (heroStatus == QuestHeroStatus.Stopped) {
			// Only a stopped player can leave. After the server confirms, the player teleports and
			// BackToQuest runs again, this time taking the first branch.
			Confirm("确定要回城吗？", "回城后当前的地牢探险进度将会丢失", delegate (bool confirmed) {
				if (confirmed) {
					WebTransaction transaction = DungeonDao.quit(delegate (bool isServerOk) {
						if (isServerOk) {
							dungeonQuited = true;
							DisableButtons();
							player.teleport(delegate () {
								BackToQuest();
							});
						}
					});
					LomWebHandler.handleWebTransaction(this, transaction);
				}
			});
		}
	}
}
