/*
 * Runs the quest map scene, from loading the quest to walking the hero. Start reads the web
 * results queued for the scene and builds the map prefab. It then places treasures, building
 * areas, teleporters and mines, plus town, blacksmith and dungeon gate on the "main" map, and
 * registers each in the LomTmxHandler's event collections so a tap or an arrival can be traced
 * back to it. A tap in Update picks a destination tile; showPathTags draws the route and
 * createPathGo trims it to the stamina on hand. A tap on the end marker calls go, which walks the
 * trimmed path in legs of pathIntervalSize waypoints and reports each leg through sendToServer.
 * The returned QuestResult sets heroStatus via changeQuestStatus, and handleResult dispatches on
 * that status to scenes, handlers or teleports before the next leg. heroStatus is the shared state
 * that gates taps, button interactivity and leg hand-off; a stamina timer, task flag and bar,
 * notice button and a step-based user guide run beside it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UiExtension;

[CLSCompliant(false)]
public class QuestSceneController : BaseSceneController
{

    /// <summary>
    /// The map prefab is parented here and this panel is sized to the map in pixels. Its
    /// anchoredPosition is the scroll offset that Update compares between touch begin and end to
    /// tell a tap from a drag.
    /// </summary>
    public GameObject scrollPanel;

    /// <summary>
    /// Parent for map-bound sprites: treasures, teleporters, building areas, mines, path tags, the
    /// task flag, and the guide circle and glove while they point at map tiles.
    /// </summary>
    public Canvas containerCanvas;

    /// <summary>
    /// Parent for screen-fixed UI: the chat room, task bar items, the guide mask and dialog, and
    /// the guide circle and glove while they point at UI buttons.
    /// </summary>
    public Canvas uiCanvas;

    /// <summary>
    /// showPathTags moves this area onto the last waypoint of the shown route; a tap on it while
    /// heroStatus is Ready confirms the move.
    /// </summary>
    public GameObject destTouchArea;

    /// <summary>
    /// Update ignores any touch that does not overlap this area.
    /// </summary>
    public GameObject screenArea;

    public Button townButton;

    public Button cancelButton;

    /// <summary>
    /// Made visible and interactable only when the fetched notice info reports unread notices;
    /// displayNotice hides it again.
    /// </summary>
    public Button noticeSprite;

    public Text guildContribText;

    public Text cointText;

    public GameObject staminaBox;

    /// <summary>
    /// Shown (alpha 1) while stamina is below the stick's full value and hidden once it is full;
    /// the timer in Start toggles it.
    /// </summary>
    public Image staminaCountdownBox;

    public Text staminaCountdownText;

    public RechargeButton rechargeSprite;

    /// <summary>
    /// Deserialized in Start from the default web result. It is passed to QuestDao.go with every
    /// leg and stored as the dungeon gate's event data.
    /// </summary>
    private QuestTreasureData questData;

    private LomMap lomMap;

    private LomTmxHandler lomTmxHandler;

    private LomTMXLayer lomTMXLayer;

    private Player player;

    /// <summary>
    /// Scroll panel position captured at touch begin; a touch end counts as a tap only if the panel
    /// is still at exactly this position.
    /// </summary>
    private Vector2 touchDownPosition = new Vector2(-1, -1);

    /// <summary>
    /// Central state of the scene. Stopped accepts map taps, Ready means a route is shown and
    /// awaits confirmation, Started means moving or panning, and Waiting means a leg ended before
    /// the server answered. Every other value is an outcome set by changeQuestStatus and consumed
    /// by handleResult.
    /// </summary>
    private QuestHeroStatus heroStatus = QuestHeroStatus.Stopped;

    /// <summary>
    /// Full route from the hero to the destination, as drawn with path tags. initCancelButton and
    /// the failure branch of handleResult set it to pathGo so both lengths match.
    /// </summary>
    private MovePath pathShow;

    /// <summary>
    /// Prefix of pathShow that current stamina pays for, one stamina per step; this is the path the
    /// player actually walks.
    /// </summary>
    private MovePath pathGo;

    private LomTMXTile destTile;

    /// <summary>
    /// Number of waypoints walked per leg before the next server report; read from config at the
    /// start of Start.
    /// </summary>
    private int pathIntervalSize;

    /// <summary>
    /// Path tag objects in route order; OnPathWaypointStarted dequeues from the front as the hero
    /// passes them.
    /// </summary>
    private Queue<GameObject> pathTags = new Queue<GameObject>();

    /// <summary>
    /// Kept in questTiles order when built; removeTreasureSprite indexes it by the server's
    /// treasureIndex.
    /// </summary>
    private List<GameObject> treasureSprites = new List<GameObject>();

    /// <summary>
    /// Maps an event status to the handler that runs when the hero reaches, or taps while standing
    /// on, a tile registered with that status.
    /// </summary>
    private Dictionary<QuestHeroStatus, QuestResultHandler> resultHandlers = new Dictionary<QuestHeroStatus, QuestResultHandler>();

    /// <summary>
    /// Set when cancel is pressed mid-move; the stop is deferred to the end of the current leg,
    /// where ongoingCancel runs.
    /// </summary>
    private bool cancelOngoing;

    /// <summary>
    /// While true, waypoint starts neither advance the player's walk animation nor remove path
    /// tags.
    /// </summary>
    private bool handlingFailure;

    /// <summary>
    /// Latest server reply for a leg, read when the leg's last waypoint finishes.
    /// </summary>
    private QuestResult questResult;

    /// <summary>
    /// Set by UI button listeners so that the touch end reaching Update for the same press is
    /// swallowed instead of being read as a map tap.
    /// </summary>
    private bool isUiElementClick;

    private GameUserSession session;

    private SessionUser sessionUser;

    private UserProperties userProps;

    private CommonStick staminaStick;

    /// <summary>
    /// True once startUserGuideIfApplicable has built the guide; Update then routes touches through
    /// the guide mask.
    /// </summary>
    private bool userGuideStarted;

    private UserGuideGlove userGuideGlove;

    private UserGuideCircle userGuideCircle;

    private UserGuideMask userGuideMask;

    /// <summary>
    /// Current guide step; updateUserGuideStep increments it before acting, so each case describes
    /// the step just entered.
    /// </summary>
    private int userGuideStep;

    private BaseDialogFrame userGuideDialog;

    private Text userGuideText;

    /// <summary>
    /// The main story task; the first entry of its story scenes gives the task point used by the
    /// flag, the task bar and navigation.
    /// </summary>
    private QuestTask task;

    /// <summary>
    /// Null whenever no flag is shown on this map.
    /// </summary>
    private GameObject taskFlag;

    /// <summary>
    /// Rebuilt by refreshTaskBarItems; Main, when present, always comes before GuildDaily, which
    /// fixes the on-screen order.
    /// </summary>
    private List<TaskType> taskList = new List<TaskType>();

    private Dictionary<TaskItem, TaskType> taskBarItemMap = new Dictionary<TaskItem, TaskType>();

    private GuildDailyTask guildDailyTask;

    private UserNoticeInfo userNoticeInfo;

    private SmallChatRoom smallChatRoom;

    /// <summary>
    /// Ticks counted toward the next stamina gain; reset to 0 when stamina reaches full or the
    /// countdown box is hidden.
    /// </summary>
    private long staminaRecoverTime;

    /// <summary>
    /// Set once the scene is leaving through a teleport or return to town; Update then stops
    /// accepting map taps.
    /// </summary>
    private bool sceneQuited;

    void Start()
    {
        pathIntervalSize = ConfigDao.getInt(QuestConstants.PATH_INTERVAL_SIZE);
        // All three keys read below must be present in the popped results, since the Dictionary
        // indexer throws KeyNotFoundException on a missing key.
        Dictionary<string, string> webResults = LomSceneManager.popWebResults();
        string questDataJsonString = webResults[WebRQ.DEFAULT_KEY];
        questData = JsonConvert.DeserializeObject<QuestTreasureData>(questDataJsonString);

        string guildDailyTaskJsonString = webResults["guildDailyTask"];
        guildDailyTask = JsonConvert.DeserializeObject<LomResponse<GuildDailyTask>>(guildDailyTaskJsonString).data;

        session = GameUserSession.Instance;
        sessionUser = session.sessionUser;
        userProps = session.userProperties;
        task = QuestTaskDao.TASK;

        // A successful red envelope check stores its id in the session; any other status resets
        // the id to 0.
        string redEnvelopeResultJsonString = webResults["checkRedEnvelope"];
        LomResponse<int> jsonObject = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeResultJsonString);
        if (jsonObject.status == JsonRequestStatus.SUCCESS)
        {
            session.redEnvelopeId = jsonObject.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }

        // Order matters here. createMap sizes the scroll panel, and the handler and collision
        // layer must exist before any sprite placement, because every create method converts tiles
        // through lomTMXLayer and adds to lomTmxHandler's collections.
        createMap(questData.map);
        lomTmxHandler = new LomTmxHandler(questData.map, scrollPanel);
        lomTMXLayer = lomTmxHandler.getCollisionLayer();

        refreshTreasureSprites(questData);
        createBuildingAreas(questData.map.buildingAreas);
        createTeleporters(questData.map.teleporters);
        initCancelButton();

        createMine();
        // Runs after createMine and the other builders because MineHandler is given lomTmxHandler,
        // whose event collections are filled by then.
        initResultHandlers();

        // The town, blacksmith and dungeon gate exist only on the map tagged "main", the same tag
        // createMap loads from the "lom" prefab.
        if ("main".Equals(questData.map.tag))
        {
            createTown();
            createBlacksmith();
            createDungeonGate();
        }

        player = Player.Create(scrollPanel);

        // The hero sits at the quest's tile origin plus the hero offset; getCurrentTile subtracts
        // the same offset to map the hero back to a tile.
        float x = lomTMXLayer.getTileX(questData.col) + TmxConstant.HERO_OFFSET_X;
        float y = lomTMXLayer.getTileY(questData.row) + TmxConstant.HERO_OFFSET_Y;
        player.SetPosition(new Vector2(x, y));
        player.OffSetMap();
        player.stop();

        // The flag is created only for a started task; updateTaskFlag then places it or destroys
        // it when the task point lies on another map.
        if (task.status == UserTaskStatus.Started)
        {
            createTaskFlag();
            updateTaskFlag();
        }
        refreshTaskBarItems();

        createNoticeFrame();

        guildContribText.text = userProps.guildContrib.ToString();
        cointText.text = userProps.coin.ToString();

        int valueLimit = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
        // The stick's full value is the stamina limit from user vars; the timer below and
        // staminaEnough compare stamina against this limit.
        staminaStick = CommonStick.Create(staminaBox, 157, 30.2f, valueLimit, CommonStick.CommonStickType.CommmonStamina);
        UiUtils.SetScale(staminaStick.gameObject, 1f);
        UiUtils.SetScale(staminaStick.valueText.gameObject, 1.25f);
        staminaStick.setValueImmediately(userProps.stamina);

        MusicManager.Instance.stopMusic();
        MusicManager.Instance.playMusic(MusicEnum.BIRD5);

        // The chat room is also published to ChatRoomEngine; Update ignores touches over it and
        // changeHeroStatus toggles its open button.
        smallChatRoom = SmallChatRoom.Create(this, uiCanvas.gameObject);
        ChatRoomEngine.smallChatRoom = smallChatRoom;

        // Runs after the task bar and buttons exist, because later guide steps move the circle
        // onto a task item and the town button.
        startUserGuideIfApplicable();
        // Stamina regeneration tick. While stamina is below full, the counter advances and every
        // 60th tick adds 2 stamina, capped at full. Reaching full hides the countdown and resets
        // the counter; otherwise the text shows the remaining ticks.
        TimerHandler timerHandler = new TimerHandler((TimerHandler pTimerHandler, int seconds) =>
        {
            int fullStaminaValue = (int)staminaStick.getFullValue();
            if (userProps != null && userProps.stamina < fullStaminaValue)
            {
                if (UiUtils.GetAlpha(staminaCountdownBox.gameObject) == 0)
                {
                    UiUtils.SetAlpha(staminaCountdownBox.gameObject, 1f);
                }

                 staminaRecoverTime++;
                // Example: at 1 tick left is 59; at 60 ticks left is 60 and the counter is
                // non-zero, so stamina 97 with a full value of 100 becomes 99, and the next gain
                // caps it at 100.
                long left = 60 - (staminaRecoverTime % 60);
                if (left == 60 && staminaRecoverTime != 0)
                {
                    int temp = userProps.stamina + 2;
                    userProps.stamina = temp >= fullStaminaValue ? fullStaminaValue : temp;
                    staminaStick.setValueImmediately(userProps.stamina);
                    if(userProps.stamina == fullStaminaValue)
                    {
                        UiUtils.SetAlpha(staminaCountdownBox.gameObject, 0f);
                        staminaRecoverTime = 0;
                    }
                }
                staminaCountdownText.text = String.Format("00:{0}", left.ToString("d2"));
            }
            else if (UiUtils.GetAlpha(staminaCountdownBox.gameObject) == 1)
            {
                UiUtils.SetAlpha(staminaCountdownBox.gameObject, 0f);
                staminaRecoverTime = 0;
            }
            // Re-arms the handler so it fires again on the next interval.
            pTimerHandler.Reset();
        });

        RegisterUpdateHandler(timerHandler);

        // The town button asks for confirmation first; only a confirmed dialog calls BackToTown.
        townButton.onClick.AddListener(() =>
        {
            Confirm("回城确认", "确定要将你的英雄传送回城吗？", (confirmed) =>
            {
                if (confirmed)
                {
                    BackToTown();
                }
            });
        });
    }

    /// <summary>
    /// Fetches notice info asynchronously and stores it in the field that displayNotice and
    /// changeHeroStatus read. The button becomes interactable only after the response reports
    /// unread notices, though its click listener is attached at once.
    /// </summary>
    private void createNoticeFrame()
    {
        WebTransaction getUserNoticeInfoTransaction = NoticeDao.getUserNoticeInfo((UserNoticeInfo userNoticeInfo) =>
        {
            this.userNoticeInfo = userNoticeInfo;
            if (userNoticeInfo != null && userNoticeInfo.unreadSize > 0)
            {
                UiUtils.SetAlpha(noticeSprite.gameObject, 1);
                noticeSprite.interactable = true;
            }
        });
        LomWebHandler.handleWebTransaction(this, getUserNoticeInfoTransaction);
        noticeSprite.onClick.AddListener(() =>
        {
            displayNotice(userNoticeInfo);
        });
    }

    /// <summary>
    /// Loads the first listed notice, hides the notice button, and pushes the notice scene in
    /// simple mode. The callback handed to that scene re-checks unreadSize on the same info object
    /// and shows the button again if notices remain unread.
    /// </summary>
    private void displayNotice(UserNoticeInfo userNoticeInfo)
    {
        WebTransaction webTransaction = NoticeDao.get(userNoticeInfo.notices[0].id, (Notice noticeDetail) =>
        {
            UiUtils.SetAlpha(noticeSprite.gameObject, 0);
            noticeSprite.interactable = false;
            Dictionary<string, object> sceneData = new Dictionary<string, object>();
            sceneData.Add("index", 0);
            sceneData.Add("notice", noticeDetail);
            sceneData.Add("simpleMode", true);
            sceneData.Add("userNoticeInfo", userNoticeInfo);
            Action notifyCallback = () =>
            {
                if (userNoticeInfo.unreadSize > 0)
                {
                    UiUtils.SetAlpha(noticeSprite.gameObject, 1);
                    noticeSprite.interactable = true;
                }
            };
            sceneData.Add("callback", notifyCallback);
            LomSceneManager.pushScene(this, typeof(NoticeSceneController), sceneData);
        });
        LomWebHandler.handleWebTransaction(this, webTransaction);
    }

    /// <summary>
    /// Loads the map prefab for the map's tag ("main" uses the "lom" prefab). The map is anchored
    /// at the parent's top-left with its pivot at its own bottom-right, and both the map and the
    /// scroll panel are sized to the map's pixel size, so the scroll range matches the map.
    /// </summary>
    private void createMap(LomMap lomMap)
    {
        this.lomMap = lomMap;
        string mapCacheTag = lomMap.tag;
        string resourceTag;
        if (mapCacheTag.Equals("main"))
        {
            resourceTag = "lom";
        }
        else
        {
            resourceTag = mapCacheTag;
        }
        UnityEngine.Object prefab = Resources.Load("Prefabs/map/" + resourceTag);
        GameObject map = (GameObject)UnityEngine.Object.Instantiate(prefab);
        Tiled2Unity.TiledMap tiledMap = map.GetComponent<Tiled2Unity.TiledMap>();

        RectTransform rectTransform = map.AddComponent<RectTransform>();
        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(0, 1);
        rectTransform.pivot = new Vector2(1, 0);
        rectTransform.sizeDelta = new Vector2(tiledMap.MapWidthInPixels, tiledMap.MapHeightInPixels);

        RectTransform parentRectTransform = scrollPanel.GetComponent<RectTransform>();
        parentRectTransform.sizeDelta = new Vector2(tiledMap.MapWidthInPixels, tiledMap.MapHeightInPixels);

        Transform mapTransform = map.transform;
        // The anchored position is set only after parenting, so the zero position is taken
        // relative to the scroll panel.
        mapTransform.SetParent(scrollPanel.transform);

        rectTransform.anchoredPosition = new Vector3(0, 0);
    }

    /// <summary>
    /// Places one sprite per quest tile at the centre of its tile (tile origin plus half a tile).
    /// Each sprite is registered so a tap on it picks its tile, but no handler status is attached,
    /// so what happens there comes from the server result.
    /// </summary>
    private void refreshTreasureSprites(QuestTreasureData questTreasureData)
    {
        if (questTreasureData.questTiles != null)
        {
            foreach (QuestTile questTile in questTreasureData.questTiles)
            {
                LomTMXTile lomTMXTile = lomTMXLayer.getTMXTile(questTile.col, questTile.row);
                TileItem treasureTile = questTile.item;

                float x = lomTMXLayer.getTileX(questTile.col) + 0.5f * TmxConstant.TILE_WIDTH;
                float y = lomTMXLayer.getTileY(questTile.row) + 0.5f * TmxConstant.TILE_HEIGHT;

                GameObject treasureSprite = QuestItemUtils.CreateQuestTreasureItem(treasureTile, containerCanvas.gameObject, x, y);


                lomTmxHandler.EventObjectTileMapping.Add(treasureSprite, lomTMXTile);
                lomTmxHandler.EventTiles.Add(lomTMXTile);

                // The list order follows questTiles, which removeTreasureSprite relies on when it
                // indexes by treasureIndex.
                treasureSprites.Add(treasureSprite);
            }
        }
    }

    /// <summary>
    /// With a null list no Teleporter entry is added to EventIdObjectMapping, and pingTaskPoint
    /// indexes that entry directly when the task point is on another map.
    /// </summary>
    private void createTeleporters(List<Teleporter> teleporters)
    {
        if (teleporters == null)
        {
            return;
        }
        Dictionary<int, GameObject> teleportersMap = new Dictionary<int, GameObject>();
        lomTmxHandler.EventIdObjectMapping.Add(QuestHeroStatus.Teleporter, teleportersMap);
        foreach (Teleporter teleporter in teleporters)
        {
            int col = teleporter.x;
            int row = teleporter.y;

            float x = lomTMXLayer.getTileX(col);
            float y = lomTMXLayer.getTileY(row);

            UnityEngine.Object prefab = Resources.Load("Prefabs/quest/Teleporter");
            GameObject teleporterSprite = (GameObject)UnityEngine.Object.Instantiate(prefab);
            teleporterSprite.transform.SetParent(containerCanvas.transform);
            teleporterSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            teleporterSprite.GetComponentInChildren<Text>().text = teleporter.name;

            // The walkable tile is one column to the right of the sprite's origin tile;
            // navigateToTaskPoint uses the same +1 column when it routes to a teleporter.
            LomTMXTile lomTMXTile = lomTMXLayer.getTMXTile(col + 1, row);
            lomTmxHandler.EventObjectTileMapping.Add(teleporterSprite, lomTMXTile);
            lomTmxHandler.EventTiles.Add(lomTMXTile);

            // Keyed by teleporter id; Dictionary.Add throws ArgumentException on a repeated id.
            teleportersMap.Add(teleporter.id, teleporterSprite);
        }
    }

    /// <summary>
    /// Places building-area sprites and labels each with its owning guild's name, when it has one.
    /// Each area's tile is BuildingArea.X_OFFSET columns right of its origin and is registered with
    /// status BuildingArea and the area object, so handleCommonResult and same-tile taps route it
    /// to BuildingAreaHandler.
    /// </summary>
    private void createBuildingAreas(List<BuildingArea> buildingAreas)
    {
        if (buildingAreas == null)
        {
            return;
        }
        Dictionary<int, GameObject> buildingAreasMap = new Dictionary<int, GameObject>();
        lomTmxHandler.EventIdObjectMapping.Add(QuestHeroStatus.BuildingArea, buildingAreasMap);
        foreach (BuildingArea buildingArea in buildingAreas)
        {
            int col = buildingArea.x;
            int row = buildingArea.y;

            float x = lomTMXLayer.getTileX(col);
            float y = lomTMXLayer.getTileY(row);

            UnityEngine.Object prefab = Resources.Load("Prefabs/quest/BuildingArea");
            GameObject buildingAreaSprite = (GameObject)UnityEngine.Object.Instantiate(prefab);

            buildingAreaSprite.transform.SetParent(containerCanvas.transform);
            buildingAreaSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);

            Guild guild = buildingArea.guild;
            if (guild != null)
            {
                buildingAreaSprite.GetComponentInChildren<Text>().text = guild.name;
            }

            LomTMXTile lomTMXTile = lomTMXLayer.getTMXTile(col + BuildingArea.X_OFFSET, row);
            lomTmxHandler.EventObjectTileMapping.Add(buildingAreaSprite, lomTMXTile);
            lomTmxHandler.EventTiles.Add(lomTMXTile);
            lomTmxHandler.EventHandlerMapping.Add(lomTMXTile, QuestHeroStatus.BuildingArea);
            lomTmxHandler.EventDatas.Add(lomTMXTile, buildingArea);

            buildingAreasMap.Add(buildingArea.id, buildingAreaSprite);
        }
    }

    /// <summary>
    /// Places one sprite per mine from the prefab matching its type; PersonalDiamond reuses the
    /// Diamond prefab. The mine's owner name is written on its mark, and the mark gets a button
    /// that opens mine details.
    /// </summary>
    private void createMine()
    {

        Dictionary<int, GameObject> minesMap = new Dictionary<int, GameObject>();
        lomTmxHandler.EventIdObjectMapping.Add(QuestHeroStatus.Mine, minesMap);
        foreach (GameMine mine in questData.map.mines)
        {
            User mineOwner = mine.owner;
            MineType mineType = mine.type;

            float x = lomTMXLayer.getTileX(mine.col);
            float y = lomTMXLayer.getTileY(mine.row);

            GameObject questMineSprite = null;

            switch (mineType)
            {
                case MineType.Crystal:
                    questMineSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/MineCrystal"));
                    break;
                case MineType.Diamond:
                    questMineSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/MineDiamond"));
                    break;
                case MineType.Mineral:
                    questMineSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/MineMineral"));
                    break;
                case MineType.PersonalDiamond:
                    questMineSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/MineDiamond"));
                    break;
                case MineType.Wood:
                    questMineSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/MineWood"));
                    break;
            }

            questMineSprite.transform.SetParent(containerCanvas.transform);
            questMineSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);

            GameObject mineMark = questMineSprite.transform.Find("MineMark").gameObject;
            Text markText = mineMark.GetComponentInChildren<Text>();
            // Reads mine.owner.name, so every mine in the map data is expected to carry an owner.
            markText.text = mineOwner.name;

            Button markButton = mineMark.AddComponent<Button>();

            CreateMarkButton(markButton, mine, markText);

            // The interaction tile is shifted by per-type offsets from MineTypeAttributes, and it
            // carries status Mine with the GameMine as event data for MineHandler.
            MineTypeAttributes typeAttributes = MineTypeAttributes.For(mineType);
            LomTMXTile lomTMXTile = lomTMXLayer.getTMXTile(mine.col + typeAttributes.xOffset, mine.row + typeAttributes.yOffset);
            lomTmxHandler.EventObjectTileMapping.Add(questMineSprite, lomTMXTile);
            lomTmxHandler.EventTiles.Add(lomTMXTile);
            lomTmxHandler.EventHandlerMapping.Add(lomTMXTile, QuestHeroStatus.Mine);
            lomTmxHandler.EventDatas.Add(lomTMXTile, mine);
            minesMap.Add(mine.id, questMineSprite);
        }
    }

    /// <summary>
    /// Puts the blacksmith at a fixed tile on the hill layer canvas. Its interaction tile lies two
    /// columns to the right. A plain object is stored as event data so EventDatas has an entry for
    /// the tile, which handleCommonResult and same-tile taps read.
    /// </summary>
    private void createBlacksmith()
    {
        int col = 62;
        int row = 9;
        Canvas hillLayerCanvas = lomTmxHandler.getHillLayerCanvas();
        float x = lomTMXLayer.getTileX(col);
        float y = lomTMXLayer.getTileY(row);
        GameObject blacksmithSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/Blacksmith"), hillLayerCanvas.transform);
        blacksmithSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        LomTMXTile blacksmithLomTMXTile = lomTMXLayer.getTMXTile(col + 2, row);
        lomTmxHandler.EventObjectTileMapping.Add(blacksmithSprite, blacksmithLomTMXTile);
        lomTmxHandler.EventTiles.Add(blacksmithLomTMXTile);
        lomTmxHandler.EventHandlerMapping.Add(blacksmithLomTMXTile, QuestHeroStatus.Blacksmith);
        lomTmxHandler.EventDatas.Add(blacksmithLomTMXTile, new object());
    }

    /// <summary>
    /// Reuses the teleporter prefab at a fixed tile with a fixed label. The tile one column to the
    /// right carries status DungeonGate and the whole quest data as event data.
    /// </summary>
    private void createDungeonGate()
    {
        int col = 61;
        int row = 58;
        float x = lomTMXLayer.getTileX(col);
        float y = lomTMXLayer.getTileY(row);
        GameObject dungeonGateSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/Teleporter"));
        dungeonGateSprite.transform.SetParent(containerCanvas.transform);
        dungeonGateSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        dungeonGateSprite.GetComponentInChildren<Text>().text = "普罗托兰之门";
        LomTMXTile dungeonGateLomTMXTile = lomTMXLayer.getTMXTile(col + 1, row);
        lomTmxHandler.EventObjectTileMapping.Add(dungeonGateSprite, dungeonGateLomTMXTile);
        lomTmxHandler.EventTiles.Add(dungeonGateLomTMXTile);
        lomTmxHandler.EventHandlerMapping.Add(dungeonGateLomTMXTile, QuestHeroStatus.DungeonGate);
        lomTmxHandler.EventDatas.Add(dungeonGateLomTMXTile, questData);
    }

    /// <summary>
    /// The town tile is registered for tap selection only, with no handler status, so arriving
    /// there is resolved purely by the server's Home result.
    /// </summary>
    private void createTown()
    {
        Canvas hillLayerCanvas = lomTmxHandler.getHillLayerCanvas();
        float x = lomTMXLayer.getTileX(LomMap.TOWN_X);
        float y = lomTMXLayer.getTileY(LomMap.TOWN_Y);
        GameObject townSprite = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/town"));
        townSprite.transform.SetParent(hillLayerCanvas.transform);
        townSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        LomTMXTile townLomTMXTile = lomTMXLayer.getTMXTile(LomMap.TOWN_X + LomMap.TOWN_OFFSET_X, LomMap.TOWN_Y);
        lomTmxHandler.EventObjectTileMapping.Add(townSprite, townLomTMXTile);
        lomTmxHandler.EventTiles.Add(townLomTMXTile);
    }

    /// <summary>
    /// While Ready (route shown, not yet walking), cancel just clears the tags and returns to
    /// Stopped. While moving, it clears the tags and sets pathShow to pathGo so the final-waypoint
    /// check treats the route as complete, and it defers the actual stop to the end of the current
    /// leg through cancelOngoing.
    /// </summary>
    private void initCancelButton()
    {
        cancelButton.onClick.AddListener(() =>
        {
            isUiElementClick = true;
            if (heroStatus == QuestHeroStatus.Ready)
            {
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
                clearPathTages();
                changeHeroStatus(QuestHeroStatus.Stopped);
            }
            else
            {
                pathShow = pathGo;
                clearPathTages();
                cancelOngoing = true;
            }
            switchCancelButton(false);
        });
    }

    /// <summary>
    /// The mark button refetches the mine, copies the fresh data into the existing GameMine (which
    /// is also the tile's event data), relabels the owner, then opens the details scene.
    /// </summary>
    private void CreateMarkButton(Button markButton, GameMine mine, Text markText)
    {
        markButton.onClick.AddListener(() => {
            isUiElementClick = true;
            WebTransaction webTransaction = MineDao.getMine(mine.id, (GameMine updateMine) =>
            {
                mine.update(updateMine);
                markText.text = mine.owner.name;
                Dictionary<string, object> sceneData = new Dictionary<string, object>();
                sceneData.Add("mine", mine);
                LomSceneManager.pushScene(this, typeof(MineDetailsSceneController), sceneData);
            });
            LomWebHandler.handleWebTransaction(this, webTransaction);
        });
    }

    /// <summary>
    /// Only these four statuses have handlers. handleCommonResult indexes this map directly, while
    /// Update checks ContainsKey first, so a Task-status tile tapped in place does nothing.
    /// </summary>
    private void initResultHandlers()
    {
        BuildingAreaHandler buildingAreaHandler = new BuildingAreaHandler(this); 
        resultHandlers.Add(QuestHeroStatus.BuildingArea, buildingAreaHandler);

        MineHandler mineHandler = new MineHandler(this, lomTmxHandler);
        resultHandlers.Add(QuestHeroStatus.Mine, mineHandler);

        BlacksmithHandler blacksmithHandler = new BlacksmithHandler(this);
        resultHandlers.Add(QuestHeroStatus.Blacksmith, blacksmithHandler);

        DungeonGateHandler dungeonGateHandler = new DungeonGateHandler(this);
        resultHandlers.Add(QuestHeroStatus.DungeonGate, dungeonGateHandler);
    }

    /// <summary>
    /// Draws the route and returns the walkable part. Index 0 is the hero's own tile, so tags start
    /// at 1. An end tag goes on the last index, which also receives the touch area, and plain tags
    /// go on even indices below length-2, greyed past the stamina on hand. Example: 8 waypoints and
    /// stamina 3 give tags at 2 and 4 (grey, since 3 &lt; 4) and the end tag at 7.
    /// </summary>
    private MovePath showPathTags(LomTMXTile currentTile, LomTMXTile destTile)
    {
        pathShow = lomTmxHandler.findPath(currentTile, destTile);
        if(pathShow.GetLength() <= 1)
        {
            print("11");
        }
        UserProperties userFrontProperties = GameUserSession.Instance.userProperties;
        int existStamina = userFrontProperties.stamina;
        int pathLength = pathShow.GetLength();
        for (int i = 1; i < pathShow.GetLength(); i++)
        {
            bool isGrey = existStamina < i;
            GameObject pathTag = null;
            if (i == pathLength - 1)
            {
                pathTag = lomTmxHandler.createPathEndTag(containerCanvas.gameObject, pathShow, destTile);
                destTouchArea.GetComponent<RectTransform>().anchoredPosition = pathShow.GetWaypoint(i);
            } else if (i % 2 == 0 && i < pathLength - 2)
            {
                pathTag = lomTmxHandler.createPathTag(containerCanvas.gameObject, i, pathShow, isGrey);
            }

            if (pathTag != null)
            {
                pathTags.Enqueue(pathTag);
            }
        }
        // The trimmed path is built from the freshly assigned pathShow field, not from a separate
        // copy.
        return createPathGo(pathShow);
    }

    /// <summary>
    /// One stamina pays for one step. If stamina covers every step (length-1), the full route is
    /// copied; otherwise only the first stamina+1 waypoints are. Example: 8 waypoints with stamina
    /// 3 gives a 4-waypoint path (0..3); stamina 0 gives a single waypoint, which staminaEnough
    /// then rejects.
    /// </summary>
    private MovePath createPathGo(MovePath pathShow)
    {
        UserProperties userFrontProperties = GameUserSession.Instance.userProperties;
        int existStamina = userFrontProperties.stamina;
        int pathLength = pathShow.GetLength();
        if (existStamina >= pathLength - 1)
        {
            MovePath pathGo = new MovePath(pathLength);
            for (int i = 0; i < pathLength; i++)
            {
                Vector2 wayPoint = pathShow.GetWaypoint(i);
                pathGo.To(wayPoint);
            }
            return pathGo;
        }
        else
        {
            int actualLength = existStamina + 1;
            MovePath pathGo = new MovePath(actualLength);
            for (int i = 0; i < actualLength; i++)
            {
                Vector2 wayPoint = pathShow.GetWaypoint(i);
                pathGo.To(wayPoint);
            }
            return pathGo;
        }
    }

    /// <summary>
    /// Emptying the queue after destroying keeps OnPathWaypointStarted from dequeuing objects
    /// already handed to Destroy.
    /// </summary>
    private void clearPathTages()
    {
        foreach (GameObject pathTag in pathTags)
        {
            Destroy(pathTag);
        }
        pathTags.Clear();
    }

    /// <summary>
    /// A path needs at least two waypoints to move at all. Because pathGo is already trimmed, this
    /// fails in practice only at zero stamina or a zero-step route. Example: stamina 3 with 4
    /// waypoints gives 3 &lt;= 3, so the hero walks the partial route.
    /// </summary>
    private bool staminaEnough(MovePath path)
    {
        if (path.GetLength() < 2)
        {
            return false;
        }
        int stamina = session.userProperties.stamina;
        return path.GetLength() - 1 <= stamina;
    }

    /// <summary>
    /// Only the Image component is toggled; the GameObject and its click listener stay in place.
    /// </summary>
    private void switchCancelButton(bool isShow)
    {
        if (isShow)
        {
            cancelButton.GetComponent<Image>().enabled = true;
        }
        else
        {
            cancelButton.GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Deferred cancel, run at the end of a leg once its result is handled: it stops sound, the
    /// path modifier and the player, then returns to Stopped so taps are accepted again.
    /// </summary>
    private void ongoingCancel()
    {
        switchCancelButton(false);
        SoundManager.Instance.stop();
        player.ClearModifiers();
        playerStop();
        changeHeroStatus(QuestHeroStatus.Stopped);
        cancelOngoing = false;
    }

    private void playerStop()
    {
        player.stop();
    }

    /// <summary>
    /// Walks pathGo as a single PathModifier whose duration is 0.29 per waypoint (11 waypoints take
    /// 3.19). The listener splits the walk into legs of pathIntervalSize steps, reports each leg to
    /// the server, and hands each leg's reply to handleResult at the leg's end.
    /// </summary>
    private void go(List<LomTMXTile> pathTiles)
    {

        PathModifierListener listener = new PathModifierListener
        {
            OnPathStarted = (modifier) =>
            {
                SoundManager.Instance.play(SoundEnum.HORSE, true);
                player.start();
                // First leg target. Example with an interval of 5: 13 waypoints give target 5 and
                // flag 1 (more legs follow); 6 waypoints give target 5 = length-1, flag 0 (final
                // leg); 4 waypoints give target 3, flag 0.
                int goLength = pathGo.GetLength() > pathIntervalSize + 1 ? pathIntervalSize : pathGo.GetLength() - 1;
                int flag = goLength == pathGo.GetLength() - 1 ? 0 : 1;
                changeHeroStatus(QuestHeroStatus.Started);
                sendToServer(0, goLength, flag, pathTiles);
            },
            OnPathFinished = (modifier) =>
            {

            },
            OnPathWaypointStarted = (waypointIndex) =>
             {
                 // Waypoint i is the step from i to i+1, so the final waypoint index is excluded.
                 // Tags drop at even indices and at the last step, and the Count check covers a
                 // queue already emptied by cancel.
                 if (waypointIndex + 1 < pathGo.GetLength() && !handlingFailure)
                 {
                     player.onGoing(pathGo, waypointIndex);
                     if (waypointIndex % 2 == 0 || waypointIndex == pathGo.GetLength() - 2)
                     {
                         if (pathTags.Count > 0)
                         {
                             Destroy(pathTags.Dequeue());
                         }
                     }
                 }
             },
            OnPathWaypointFinished = (waypointIndex) =>
            {
                // A leg ends when the hero finishes a multiple of pathIntervalSize steps or the
                // route's last step. If the status is still Started, the reply has not arrived
                // yet, so the hero pauses in handleWait; any other status means the reply already
                // set the outcome.
                if ((waypointIndex + 1) % pathIntervalSize == 0 || waypointIndex == pathGo.GetLength() - 2)
                {
                    if (heroStatus == QuestHeroStatus.Started)
                    {
                        handleWait();
                    } else
                    {
                        // This is the index where the just-finished leg began; on failure the hero
                        // is put back there. Example: with an interval of 5 and waypoint 9 (or 6,
                        // the end of a shorter last leg), the start is 5.
                        int startTileIndex = waypointIndex - waypointIndex % pathIntervalSize;
                        Vector2 playerBack = pathGo.GetWaypoint(startTileIndex);
                        // The continuation runs the deferred cancel if one was requested.
                        // Otherwise it starts the next leg from the following waypoint. Example
                        // with an interval of 5 and 13 waypoints: finishing waypoint 4 sends 5 to
                        // 10 with flag 1, and finishing 9 sends 10 to 12 with flag 0. No request
                        // is sent after the route's last step.
                        handleResult(playerBack.x, playerBack.y, questResult, () =>
                        {
                            if (cancelOngoing)
                            {
                                ongoingCancel();
                            }
                            else
                            {
                                int actualStart = waypointIndex + 1;
                                int middleTarget = actualStart + pathIntervalSize >= pathGo.GetLength() ? pathGo.GetLength() - 1 : actualStart + pathIntervalSize;
                                int flag = middleTarget == pathGo.GetLength() - 1 ? 0 : 1;
                                if (waypointIndex != pathGo.GetLength() - 2 && heroStatus != QuestHeroStatus.Waiting)
                                {
                                    changeHeroStatus(QuestHeroStatus.Started);
                                    sendToServer(actualStart, middleTarget, flag, pathTiles);
                                }
                            }

                        });
                    }


                }
                // On the last step the walk ends. If pathGo covered the whole shown route, the
                // cancel button hides; if stamina cut it short, the hero is left Ready with the
                // cancel button still showing. A Waiting hero is skipped here because the late
                // reply path finishes it.
                if (waypointIndex == pathGo.GetLength() - 2 && heroStatus != QuestHeroStatus.Waiting)
                {
                    changeHeroStatus(QuestHeroStatus.Stopped);
                    playerStop();
                    SoundManager.Instance.stop();
                    if (pathGo.GetLength() == pathShow.GetLength())
                    {
                        switchCancelButton(false);
                    } else
                    {
                        changeHeroStatus(QuestHeroStatus.Ready);
                    }
                }
            }
        };

        player.RegisterModifier(new PathModifier(pathGo, listener, pathGo.GetLength() * 0.29f));
    }

    /// <summary>
    /// Sends the leg's target tile and the final-leg flag to the server; the two indices point into
    /// pathTiles. If the reply lands while still Started, it only records the outcome for the leg's
    /// end. If the hero is already Waiting, it closes the loading scene, applies the result with
    /// the hero put back on the leg's start tile, and stops there without continuing.
    /// </summary>
    private void sendToServer(int startTileIndex, int targetTileIndex, int endTargetFlag, List<LomTMXTile> pathTiles)
    {
        LomTMXTile targetTile = pathTiles[targetTileIndex];
        WebTransaction webTransaction = QuestDao.go(targetTile.Row, targetTile.Col, questData, endTargetFlag,
            (QuestResult questResult) =>
            {
                this.questResult = questResult;
                if (heroStatus == QuestHeroStatus.Started)
                {
                    changeQuestStatus(questResult);
                }
                else if (heroStatus == QuestHeroStatus.Waiting)
                {
                    handleCatchUp();
                    changeQuestStatus(questResult);
                    LomTMXTile playerBackTile = pathTiles[startTileIndex];
                    float x = lomTMXLayer.getTileX(playerBackTile.Col) + TmxConstant.HERO_OFFSET_X;
                    float y = lomTMXLayer.getTileY(playerBackTile.Row) + TmxConstant.HERO_OFFSET_Y;
                    handleResult(x, y, questResult, () => { });
                    changeHeroStatus(QuestHeroStatus.Stopped);
                }
            });
        LomWebHandler.handleQuestWebTransaction(this, webTransaction);
    }

    /// <summary>
    /// Entered when a leg ends before its reply. It pushes the loading scene and clears the
    /// player's modifiers, which halts the walk until sendToServer's reply arrives.
    /// </summary>
    private void handleWait()
    {
        changeHeroStatus(QuestHeroStatus.Waiting);
        switchCancelButton(false);
        LomSceneManager.pushScene(this, typeof(LoadingSceneController), true);
        player.ClearModifiers();
    }

    /// <summary>
    /// Pops the loading scene pushed by handleWait and drops the remaining path tags, since the
    /// walk does not resume after a late reply.
    /// </summary>
    private void handleCatchUp()
    {
        switchCancelButton(false);
        player.stop();
        clearPathTages();
        SoundManager.Instance.stop();
        LomSceneManager.sceneBack();
    }

    /// <summary>
    /// Applies a leg's outcome after syncing stamina to the server's value. Each branch either ends
    /// the walk or finishes by calling iCallback, which go uses to start the next leg. Scene-based
    /// outcomes pass iCallback on through the callback they give the pushed scene.
    /// </summary>
    private void handleResult(float playerBackX, float playerBackY, QuestResult questResult, Action iCallback)
    {
        staminaStick.setValue(questResult.stamina);
        GameUserSession.Instance.userProperties.stamina = questResult.stamina;

        // Failure or an expired session puts the hero back at the given position (the leg's
        // start), drops the rest of the route, and returns to Stopped.
        if (heroStatus == QuestHeroStatus.Failed || heroStatus == QuestHeroStatus.SessionExpired)
        {
            player.stop();
            SoundManager.Instance.stop();
            pathShow = pathGo;
            clearPathTages();
            player.ClearModifiers();
            player.SetPosition(new Vector2(playerBackX, playerBackY));
            if (heroStatus == QuestHeroStatus.SessionExpired)
            {
                SessionExpired();
            }
            changeHeroStatus(QuestHeroStatus.Stopped);
        }
        else if (heroStatus == QuestHeroStatus.Arrived)
        {
            iCallback();
            updateUserGuideStep();
        }
        else if (heroStatus == QuestHeroStatus.InvalidTreasure)
        {
            SoundManager.Instance.stop();
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("questResult", questResult);
            param.Add("isInvalidTreasure", true);
            Action<bool> callback = (obj) =>
            {
                refreshQuestResource();
                iCallback();
            };
            param.Add("callback", callback);
            LomSceneManager.pushScene(this, typeof(QuestTreasureSceneController), param);
        }
        else if (heroStatus == QuestHeroStatus.Treasure)
        {
            SoundManager.Instance.stop();
            receiveQuestTreasure(questResult);

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("questResult", questResult);
            param.Add("isInvalidTreasure", false);
            Action<bool> callback = (obj) =>
            {
                refreshQuestResource();
                GuildDailyTask updateGuildDailyTask = questResult.guildDailyTask;
                if (updateGuildDailyTask != null)
                {
                    guildDailyTask.update(updateGuildDailyTask);
                    if (updateGuildDailyTask.isFinished && taskList.Contains(TaskType.GuildDaily))
                    {
                        refreshTaskBarItems();
                    } else if(!updateGuildDailyTask.isFinished && !taskList.Contains(TaskType.GuildDaily)){
                        refreshTaskBarItems();
                    }
                    
                }
                iCallback();
                
            };
            param.Add("callback", callback);

            LomSceneManager.pushScene(this, typeof(QuestTreasureSceneController), param);
            removeTreasureSprite(questResult);
        }
        else if (heroStatus == QuestHeroStatus.Enemy)
        {
            SoundManager.Instance.stop();
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("questResult", questResult);
            Action<int> callback = (obj) =>
            {
                refreshQuestResource();
                MusicManager.Instance.playMusic(MusicEnum.BIRD5);
                iCallback();
            };
            param.Add("callback", callback);
            if (questResult.dialog.speaker == QuestDialogSpeaker.Me)
            {
                param.Add("id", GameUserSession.Instance.sessionUser.id);
            }
            else
            {
                param.Add("id", questResult.enemy.id);
            }
            LomSceneManager.pushScene(this, typeof(QuestEnemySceneController), param);
        }
        else if (heroStatus == QuestHeroStatus.Task)
        {
            SoundManager.Instance.stop();
            MusicManager.Instance.stopMusic();
            Dictionary<string, object> param = new Dictionary<string, object>();
            Action<bool> callback = (isOk) =>
            {
                refreshQuestResource();
                updateTaskFlag();
                refreshTaskBarItems();
                MusicManager.Instance.playMusic(MusicEnum.BIRD5);
                iCallback();
                updateUserGuideStep();
            };
            param.Add("callback", callback);
            LomSceneManager.pushScene(this, typeof(QuestTaskSceneController), param);
        }
        else if (heroStatus == QuestHeroStatus.Mine)
        {
            SoundManager.Instance.stop();
            handleCommonResult(iCallback);

        }
        else if (heroStatus == QuestHeroStatus.BuildingArea)
        {
            SoundManager.Instance.stop();
            handleCommonResult(iCallback);
        }
        else if (heroStatus == QuestHeroStatus.MineDespoil)
        {
            SoundManager.Instance.stop();
            Action<int> mineDespoilCallback = (obj) =>
            {
                refreshQuestResource();
                MusicManager.Instance.playMusic(MusicEnum.BIRD5);
                iCallback();
            };
            if (questResult.dialog.speaker == QuestDialogSpeaker.Me)
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("questResult", questResult);
                param.Add("dialogPartyInfo", session.partyInfoData[QuestMode.Main]);
                param.Add("callback", mineDespoilCallback);
                LomSceneManager.pushScene(this, typeof(QuestMineDespoilSceneController), param);
            }
            else
            {
                WebTransaction webTransaction = PartyDao.userPartiesWebTransaction(questResult.enemy.id, (PartyInfo partyInfo) =>
                {
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("questResult", questResult);
                    param.Add("dialogPartyInfo", partyInfo);
                    param.Add("callback", mineDespoilCallback);
                    LomSceneManager.pushScene(this, typeof(QuestMineDespoilSceneController), param);
                });
                LomWebHandler.handleWebTransaction(this, webTransaction);
            }
        }
        else if (heroStatus == QuestHeroStatus.Home)
        {
            SoundManager.Instance.stop();
            if (session.sessionUser.questStatus == QuestStatus.MineShipping)
            {
                WebTransaction webTransaction = MineDao.finishGather((LomResponse<UserMineStatus> response) =>
                {
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("response", response);
                    Action<bool> goToTownAction = (bool isOk) =>
                    {
                        if (isOk)
                        {
                            refreshQuestResource();
                            BackToTown();
                        }
                        else
                        {
                            iCallback();
                        }
                    };
                    param.Add("callback", goToTownAction);
                    LomSceneManager.pushScene(this, typeof(MineGatherFinishShippingSceneController), param);
                });
                LomWebHandler.handleWebTransaction(this, webTransaction);

            }
            else
            {
                BackToTown();
            }
        }
        else if (heroStatus == QuestHeroStatus.Blacksmith)
        {
            SoundManager.Instance.stop();
            handleCommonResult(iCallback);
        }
        else if (heroStatus == QuestHeroStatus.DungeonGate)
        {
            SoundManager.Instance.stop();
            handleCommonResult(iCallback);
        }
        else if (heroStatus == QuestHeroStatus.Teleporter)
        {
            SoundManager.Instance.stop();
            sceneQuited = true;
            DisableButtons();
            player.teleport(() =>
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                LomSceneManager.replaceScene(this, typeof(QuestSceneController), param);
            });
        }
    }

    /// <summary>
    /// Called after every result scene and handler. Horse sound restarts if the player is still
    /// moving, because most result branches stopped it, and the stamina limit is re-read in case it
    /// changed.
    /// </summary>
    public void refreshQuestResource()
    {
        cointText.text = userProps.coin.ToString();
        guildContribText.text = userProps.guildContrib.ToString();
        rechargeSprite.refreshDiamond();
        if (player.IsMoving)
        {
            SoundManager.Instance.play(SoundEnum.HORSE, true);
        }
        int valueLimit = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
        staminaStick.setFullValue(valueLimit);
        staminaStick.refreshValue();
    }

    /// <summary>
    /// Mirrors a treasure reward into local session totals so the UI updates without a refetch. The
    /// amount doubles when resourceDouble is set; resource items convert to guild contribution.
    /// Example: 3 Wood doubled is 6, giving 30 contribution; the same for Crystal gives 60. Card
    /// and unlisted items change nothing here.
    /// </summary>
    private void receiveQuestTreasure(QuestResult questResult)
    {
        TileItem item = questResult.treasureItem;
        int freeAmount = questResult.resourceDouble ? questResult.treasureItemAmount * 2 : questResult.treasureItemAmount;
        UserStoreroom storeroom = GameUserSession.Instance.userStoreroom;
        UserProperties userProperties = GameUserSession.Instance.userProperties;
        if (item.Equals(TileItem.Card))
        {
        }
        else if (item.Equals(TileItem.Stamina))
        {
            storeroom.stamina += freeAmount;
        }
        else if (item.Equals(TileItem.Ticket))
        {
            storeroom.ticket += freeAmount;
        }
        else if (item.Equals(TileItem.ContinuousWin))
        {
            storeroom.continuousWin += freeAmount;
        }
        else if (item.Equals(TileItem.GearMaterial))
        {
            storeroom.gearMaterial += freeAmount;
        }
        else if (item.Equals(TileItem.DungeonKey))
        {
            storeroom.dungeonKey += freeAmount;
        }
        else if (item.Equals(TileItem.InvisibilityPotion))
        {
            storeroom.invisibilityPotion += freeAmount;
        }
        else if (item.Equals(TileItem.CoinBag))
        {
            userProperties.coin += freeAmount;
        }
        else if (item.Equals(TileItem.SummonCharm))
        {
            userProperties.summonCharm += freeAmount;
        }
        else if (item.Equals(TileItem.SummonStone))
        {
            userProperties.summonStone += freeAmount;
        }
        else if (item.Equals(TileItem.Diamond))
        {
            userProperties.diamond += freeAmount; 
        }
        else if (item.Equals(TileItem.Wood))
        {
            userProperties.guildContrib += freeAmount * 5;
        }
        else if (item.Equals(TileItem.Mineral))
        {
            userProperties.guildContrib += freeAmount * 5;
        }
        else if (item.Equals(TileItem.Crystal))
        {
            userProperties.guildContrib += freeAmount * 10;
        }
        else if (item.Equals(TileItem.PileOfDiamond))
        {
            userProperties.guildContrib += freeAmount * 10;
        }
    }

    /// <summary>
    /// RemoveAt shifts every later sprite down one place, so treasureIndex is read as a position in
    /// the current list, not in the original questTiles order.
    /// </summary>
    private void removeTreasureSprite(QuestResult questResult)
    {
        GameObject treasureSprite = treasureSprites[questResult.treasureIndex];
        LomTMXTile treasureTile = lomTmxHandler.EventObjectTileMapping[treasureSprite];
        lomTmxHandler.EventObjectTileMapping.Remove(treasureSprite);
        lomTmxHandler.EventTiles.Remove(treasureTile);
        treasureSprites.RemoveAt(questResult.treasureIndex);
        Destroy(treasureSprite);
    }

    /// <summary>
    /// Both StaminaNotEnough and Failed become Failed. Mercamp leaves heroStatus unchanged, so it
    /// stays Started or Waiting.
    /// </summary>
    private void changeQuestStatus(QuestResult questResult)
    {
        switch (questResult.goStatus)
        {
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
                break;
        }
    }

    /// <summary>
    /// Resolves the handler from the tile the hero stands on, so that tile must have entries in
    /// EventHandlerMapping, resultHandlers and EventDatas; each dictionary indexer throws
    /// KeyNotFoundException otherwise.
    /// </summary>
    private void handleCommonResult(Action finishedCallback)
    {
        LomTMXTile lomTMXTile = getCurrentTile();
        QuestHeroStatus eventHandler = lomTmxHandler.EventHandlerMapping[lomTMXTile];
        QuestResultHandler resultHandler = resultHandlers[eventHandler];
        object eventData = lomTmxHandler.EventDatas[lomTMXTile];
        resultHandler.handle(eventData, () => {
            refreshQuestResource();
            finishedCallback();
        });
    }

    /// <summary>
    /// Rebuilds the task bar from scratch: a started main task comes first, then the guild daily
    /// task if the user has a guild and it is unfinished. Items stack down from the top-right
    /// corner, 85 units apart; with a camera height of 640 they sit at 524 and 439.
    /// </summary>
    private void refreshTaskBarItems()
    {
        taskList.Clear();
        if (task.status == UserTaskStatus.Started)
        {
            taskList.Add(TaskType.Main);
        }
        Guild guild = session.guild;
        if (guild != null && guildDailyTask != null && !guildDailyTask.isFinished)
        {
            taskList.Add(TaskType.GuildDaily);
        }

        float itemWidth = 220f;
        float itemHeight = 75f;
        float x = cameraWidth - itemWidth * 0.5f - 6;
        float y = cameraHeight - 116f;

        foreach (TaskItem taskItem in taskBarItemMap.Keys)
        {
            Destroy(taskItem.gameObject);
        }
        // Old items are destroyed and forgotten before new ones are made, so repeated refreshes
        // never leave stale buttons.
        taskBarItemMap.Clear();

        for (int i = 0; i < taskList.Count; i++)
        {
            TaskType taskType = taskList[i];
            TaskItem taskItem = TaskItem.Create(uiCanvas.gameObject, x, y - i * (itemHeight + 10f));
            if (taskType == TaskType.Main)
            {
                List<StoryScene> storyScenes = task.questStory.storyScenes;
                StoryScene storyScene = storyScenes[0];
                taskItem.text.text = storyScene.title;
            }
            else if (taskType == TaskType.GuildDaily)
            {
                taskItem.text.text = "公会日常任务";
            }
            // taskType is declared inside the loop, so each listener captures its own item's type.
            // Taps are ignored unless the hero is Stopped.
            taskItem.button.onClick.AddListener(() => {
                isUiElementClick = true;
                if (heroStatus != QuestHeroStatus.Stopped)
                {
                    return;
                }
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);
                if (taskType == TaskType.Main)
                {
                    navigateToTaskPoint();
                    if (userGuideStarted)
                    {
                        updateUserGuideStep();
                    }
                }
                else if (taskType == TaskType.GuildDaily)
                {
                    Dictionary<string, object> sceneData = new Dictionary<string, object>();
                    sceneData.Add("guildDailyTask", guildDailyTask);
                    LomSceneManager.pushScene(this, typeof(GuildDailyTaskSceneController), sceneData);
                }
            });
            taskBarItemMap.Add(taskItem, taskType);
        }
    }
    /// <summary>
    /// The flag carries a looping pulse: scale grows from 0.001 to 1.3 while alpha fades from 1 to
    /// 0, both over 1.8.
    /// </summary>
    private void createTaskFlag()
    {
        UnityEngine.Object prefab = Resources.Load("Prefabs/quest/TaskFlag");
        taskFlag = (GameObject)UnityEngine.Object.Instantiate(prefab);
        taskFlag.transform.SetParent(containerCanvas.transform);
        ModifyableBehaviou modifyableBehaviou = taskFlag.GetComponentInChildren<ModifyableBehaviou>();
        LoopModifier loopModifier = new LoopModifier(new ParallelModifier(null, new ScaleModifier(0.001f, 1.3f, 1.8f), new AlphaModifier(1, 0, 1.8f)));
        modifyableBehaviou.RegisterModifier(loopModifier);
    }

    /// <summary>
    /// Keeps the flag's existence and registration in line with the task. On this map, the flag is
    /// placed above its tile centre, offset by (+5, +60.5), and its tile is re-registered with
    /// status Task. Otherwise the flag and its registration are removed.
    /// </summary>
    private void updateTaskFlag()
    {
        if (task.status == UserTaskStatus.Started)
        {
            List<StoryScene> storyScenes = task.questStory.storyScenes;
            StoryScene storyScene = storyScenes[0];
            if (storyScene.map.id == lomMap.id)
            {
                // The flag is missing when the task was not started at load or its scene was on
                // another map.
                if (taskFlag == null)
                {
                    createTaskFlag();
                }
                float x = lomTMXLayer.getTileX(storyScene.x) + 0.5f * TmxConstant.TILE_WIDTH;
                float y = lomTMXLayer.getTileY(storyScene.y) + 0.5f * TmxConstant.TILE_HEIGHT;
                RectTransform taskFlagTransform = taskFlag.GetComponent<RectTransform>();
                taskFlagTransform.anchoredPosition = new Vector2(x + 5, y + 60.5f);

                LomTMXTile lomTMXTile = lomTMXLayer.getTMXTile(storyScene.x, storyScene.y);
                // The old tile entries go first, because re-adding the flag or its tile to the
                // dictionaries would throw on a duplicate key.
                if (lomTmxHandler.EventObjectTileMapping.ContainsKey(taskFlag))
                {
                    LomTMXTile taskFlagTile = lomTmxHandler.EventObjectTileMapping[taskFlag];
                    lomTmxHandler.EventObjectTileMapping.Remove(taskFlag);
                    lomTmxHandler.EventTiles.Remove(taskFlagTile);
                    lomTmxHandler.EventHandlerMapping.Remove(taskFlagTile);
                }
                lomTmxHandler.EventObjectTileMapping.Add(taskFlag, lomTMXTile);
                lomTmxHandler.EventTiles.Add(lomTMXTile);
                lomTmxHandler.EventHandlerMapping.Add(lomTMXTile, QuestHeroStatus.Task);
            } else
            {
                if(taskFlag != null)
                {
                    if (lomTmxHandler.EventObjectTileMapping.ContainsKey(taskFlag))
                    {
                        LomTMXTile taskFlagTile = lomTmxHandler.EventObjectTileMapping[taskFlag];
                        lomTmxHandler.EventObjectTileMapping.Remove(taskFlag);
                        lomTmxHandler.EventTiles.Remove(taskFlagTile);
                        lomTmxHandler.EventHandlerMapping.Remove(taskFlagTile);
                    }
                    Destroy(taskFlag);
                    taskFlag = null;
                }
            }
        }
        else
        {
            if (taskFlag != null)
            {
                if (lomTmxHandler.EventObjectTileMapping.ContainsKey(taskFlag))
                {
                    LomTMXTile taskFlagTile = lomTmxHandler.EventObjectTileMapping[taskFlag];
                    lomTmxHandler.EventObjectTileMapping.Remove(taskFlag);
                    lomTmxHandler.EventTiles.Remove(taskFlagTile);
                    lomTmxHandler.EventHandlerMapping.Remove(taskFlagTile);
                }
                Destroy(taskFlag);
                taskFlag = null;
            }
        }
    }

    /// <summary>
    /// Routes to the task point on this map, or else to the walkable tile beside the teleporter
    /// that leads to the task's map. The route is drawn and the camera pans toward it only when the
    /// hero is not already on that tile.
    /// </summary>
    private void navigateToTaskPoint()
    {
        LomTMXTile currentLomTile = getCurrentTile();
        List<StoryScene> storyScenes = task.questStory.storyScenes;
        StoryScene storyScene = storyScenes[0];
        LomMap map = storyScene.map;
        if (map.id == lomMap.id)
        {
            destTile = lomTMXLayer.getTMXTile(storyScene.x, storyScene.y);
        }
        else
        {
            Teleporter teleporter = TeleporterDao.getMapTeleporter(map, lomMap);
            destTile = lomTMXLayer.getTMXTile(teleporter.x + 1, teleporter.y);
        }

        if(currentLomTile.Col != destTile.Col || currentLomTile.Row != destTile.Row)
        {
            pathGo = showPathTags(currentLomTile, destTile);
            pingTaskPoint();
        }
    }

    /// <summary>
    /// Turns a point on the map into the scroll panel offset that brings it into view, clamped to
    /// the map edges. Example: a 2000-wide panel (half 1000) and x 300 give 1000 - 300 + 568 =
    /// 1268, which is clamped to 1000.
    /// </summary>
    public Vector2 GetMapPointPosition(Vector2 pointPosition)
    {
        RectTransform scrollPanelTransform = scrollPanel.GetComponent<RectTransform>();
        float halfScrollPanelWidth = scrollPanelTransform.sizeDelta.x * 0.5f;
        float halfScrollPanelHeight = scrollPanelTransform.sizeDelta.y * 0.5f;

        float realMapPointPositionX = halfScrollPanelWidth - pointPosition.x + 568f;
        float realMapPointPositionY = halfScrollPanelHeight - pointPosition.y + 320f;

        if (realMapPointPositionX > halfScrollPanelWidth)
        {
            realMapPointPositionX = halfScrollPanelWidth;
        }
        else if (realMapPointPositionX < 1136f - halfScrollPanelWidth)
        {
            realMapPointPositionX = 1136f - halfScrollPanelWidth;
        }

        if (realMapPointPositionY > halfScrollPanelHeight)
        {
            realMapPointPositionY = halfScrollPanelHeight;
        }
        else if (realMapPointPositionY < 640f - halfScrollPanelHeight)
        {
            realMapPointPositionY = 640f - halfScrollPanelHeight;
        }

        return new Vector2(realMapPointPositionX, realMapPointPositionY);
    }

    /// <summary>
    /// Pans the scroll panel to the task flag or to the teleporter toward the task's map. The hero
    /// is held Started while the pan runs, then becomes Ready with the cancel button shown. When
    /// the point is on this map, taskFlag must exist, since its transform is read.
    /// </summary>
    private void pingTaskPoint()
    {
        if (task.status == UserTaskStatus.Started)
        {
            RectTransform scrollPanelTransform = scrollPanel.GetComponent<RectTransform>();
            Vector2 startPosition = scrollPanelTransform.anchoredPosition;
            float startX = startPosition.x;
            float startY = startPosition.y;
            List<StoryScene> storyScenes = task.questStory.storyScenes;
            StoryScene storyScene = storyScenes[0];
            LomMap map = storyScene.map;
            float endX = 0;
            float endY = 0;
            if (map.id == lomMap.id)
            {
                RectTransform taskFlagTransform = taskFlag.GetComponent<RectTransform>();
                Vector2 realMapPointPosition = GetMapPointPosition(taskFlagTransform.anchoredPosition);
                endX = realMapPointPosition.x;
                endY = realMapPointPosition.y;
            }
            else
            {
                Teleporter teleporter = TeleporterDao.getMapTeleporter(map, lomMap);
                GameObject teleporterObject = lomTmxHandler.EventIdObjectMapping[QuestHeroStatus.Teleporter][teleporter.id];
                RectTransform teleporterTransform = teleporterObject.GetComponent<RectTransform>();
                Vector2 realMapPointPosition = GetMapPointPosition(teleporterTransform.anchoredPosition);

                endX = realMapPointPosition.x;
                endY = realMapPointPosition.y;
            }

            int distance = (int)Vector2.Distance(new Vector2(endX, endY), new Vector2(startX, startY));

            SoundManager.Instance.play(SoundEnum.PING, true);

            // distance / 210 is integer division, so the time is a whole number of at least 1. A
            // distance of 500 gives 2; a distance of 150 gives 0, which becomes 1.
            float destanceFactor = distance / 210;
            float movingTime = destanceFactor < 1 ? 1 : destanceFactor;

            MoveModifier moveModifier = new MoveModifier(new Vector2(startX, startY), new Vector2(endX, endY), movingTime);
            moveModifier.AddModifierListener(new ModifierListener
            {
                OnModifierStarted = (obj) =>
                {
                    changeHeroStatus(QuestHeroStatus.Started);
                },
                OnModifierFinished = (obj) =>
                {
                    SoundManager.Instance.stop();
                    changeHeroStatus(QuestHeroStatus.Ready);
                    switchCancelButton(true);
                }
            });
            scrollPanel.GetComponent<ModifyableBehaviou>().RegisterModifier(moveModifier);
        }
    }

    /// <summary>
    /// Stopped re-enables the chat, town and recharge buttons, and the notice button only while
    /// unread notices exist. Any other status makes all of them non-interactable. When another
    /// scene sits above this one, Stopped disables the components instead.
    /// </summary>
    public void changeHeroStatus(QuestHeroStatus heroStatus)
    {
        this.heroStatus = heroStatus;
        if(heroStatus == QuestHeroStatus.Stopped)
        {
            smallChatRoom.openButton.interactable = true;
            townButton.interactable = true;
            rechargeSprite.button.interactable = true;
            noticeSprite.interactable = userNoticeInfo != null && userNoticeInfo.unreadSize > 0;
            if (LomSceneManager.GetCurrentBreadcrumb().SceneType != typeof(QuestSceneController))
            {
                DisableButtons();
            }
        } else
        {
            smallChatRoom.openButton.interactable = false;
            townButton.interactable = false;
            rechargeSprite.button.interactable = false;
            noticeSprite.interactable = false;
        }
    }

    /// <summary>
    /// This sets the components' enabled flag, a separate switch from the interactable flag that
    /// changeHeroStatus toggles.
    /// </summary>
    private void DisableButtons()
    {
        smallChatRoom.openButton.enabled = false;
        townButton.enabled = false;
        rechargeSprite.button.enabled = false;
        noticeSprite.enabled = false;
    }

    void Update()
    {
        OnTimerUpdate();
        if (!this.enabled)
        {
            return;
        }
        // Only the first touch is used; a default-valued Touch is treated as no touch.
        Touch[] touches = InputHelper.GetTouches();
        if (touches != null && touches.Length>0)
        {
            Touch touch = touches[0];
            if (!touch.Equals(default(Touch)))
            {
                Vector3 touchPos = UnityEngine.Camera.main.ScreenToWorldPoint(touch.position);

                // With the guide on, a touch outside the guide circle is kept by the mask and
                // dropped. At steps 7 and 11 the circle covers a UI button (a task item, the town
                // button), so the touch is left to that button and not read as a map tap.
                if (userGuideStarted)
                {
                    if (isOverlap(touchPos, userGuideMask.TouchSprite))
                    {
                        userGuideMask.RaycastTarget(false);
                    }
                    else
                    {
                        userGuideMask.RaycastTarget(true);
                        return;
                    }

                    if (userGuideStep == 7 || userGuideStep == 11)
                    {
                        return;
                    }

                }

                if (!isOverlap(touchPos, screenArea))
                {
                    return;
                }

                if (isOverlap(touchPos, smallChatRoom.gameObject))
                {
                    return;
                }
                
                // A tap is a touch whose end finds the scroll panel where it was at the start; any
                // scrolling in between makes it a drag and it is ignored.
                if (touch.phase == TouchPhase.Began)
                {
                    RectTransform scrollPanelTransform = scrollPanel.GetComponent<RectTransform>();
                    touchDownPosition = scrollPanelTransform.anchoredPosition;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    if (isUiElementClick)
                    {
                        isUiElementClick = false;
                        return;
                    }
                    RectTransform scrollPanelTransform = scrollPanel.GetComponent<RectTransform>();
                    if (touchDownPosition == scrollPanelTransform.anchoredPosition)
                    {
                        if (heroStatus == QuestHeroStatus.Stopped && !sceneQuited)
                        {
                            // The destination is the last event object under the touch. Before
                            // guide step 7 it is forced to the guide circle's tile, and otherwise
                            // it falls back to the tile under the touch. Only road tiles are
                            // accepted.
                            destTile = null;
                            foreach (KeyValuePair<GameObject, LomTMXTile> entry in lomTmxHandler.EventObjectTileMapping)
                            {
                                GameObject target = entry.Key;
                                if (isOverlap(touchPos, target))
                                {
                                    destTile = entry.Value;
                                }
                            }

                            if (userGuideStarted && userGuideStep < 7)
                            {
                                destTile = lomTMXLayer.getTMXTile(userGuideCircle.TileX, userGuideCircle.TileY);
                            }

                            if (destTile == null)
                            {
                                destTile = lomTMXLayer.getTMXTileAt(touchPos);
                            }

                            if (destTile.Gid == TmxConstant.ROAD_GID)
                            {
                                LomTMXTile currentTile = getCurrentTile();
                                if (destTile != currentTile)
                                {
                                    pathGo = showPathTags(currentTile, destTile);
                                    changeHeroStatus(QuestHeroStatus.Ready);
                                    switchCancelButton(true);
                                } else
                                {
                                    // A tap on the hero's own tile runs that tile's handler
                                    // directly, without moving, when one is registered.
                                    if (lomTmxHandler.EventHandlerMapping.ContainsKey(destTile))
                                    {
                                        QuestHeroStatus eventHandler = lomTmxHandler.EventHandlerMapping[destTile];
                                        if (resultHandlers.ContainsKey(eventHandler))
                                        {
                                            QuestResultHandler resultHandler = resultHandlers[eventHandler];
                                            object eventData = lomTmxHandler.EventDatas[destTile];
                                            resultHandler.handle(eventData, () => { refreshQuestResource(); });
                                        }
                                    }
                                }
                            }
                        }
                        else if (heroStatus == QuestHeroStatus.Ready && isOverlap(touchPos, destTouchArea))
                        {

                            // A tap on the route's end marker while Ready starts the walk, or
                            // opens the stamina purchase when not even one step is affordable.
                            if (staminaEnough(pathGo))
                            {
                                go(lomTmxHandler.getPathTiles());
                            }
                            else
                            {
                                useStaminaBottle();
                            }

                        }

                        // Any tap that passed the drag check advances the guide, whichever branch
                        // above ran.
                        if (userGuideStarted)
                        {
                            updateUserGuideStep();
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Opens the stamina purchase scene. On success, local stamina is set to the limit and the
    /// route to the same destination is rebuilt and walked at once. Tags are cleared first because
    /// showPathTags enqueues a new set.
    /// </summary>
    public void useStaminaBottle()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("rechargeSprite", rechargeSprite);
        Action<bool> callback = (isOk) =>
        {
            if (isOk)
            {
                UserProperties userProperties = session.userProperties;
                int valueLimit = UserVarDao.getInt(QuestConstants.STAMINA_LIMIT);
                userProperties.stamina = valueLimit;
                staminaStick.setValue((int)staminaStick.getFullValue());
                rechargeSprite.refreshDiamond();
                clearPathTages();
                LomTMXTile lomTMXTile = getCurrentTile();
                pathGo = showPathTags(lomTMXTile, destTile);
                go(lomTmxHandler.getPathTiles());
            }
        };
        param.Add("callback", callback);
        LomSceneManager.pushScene(this, typeof(UseStaminaSceneController), param);
    }

    /// <summary>
    /// Inverse of the hero placement in Start: the hero offset is removed from the hero's anchored
    /// position before the tile lookup.
    /// </summary>
    private LomTMXTile getCurrentTile()
    {
        RectTransform heroTransform = player.GetComponent<RectTransform>();
        Vector2 heroPosition = heroTransform.anchoredPosition;
        Vector2 currentPosition = new Vector2(
            heroPosition.x - TmxConstant.HERO_OFFSET_X,
            heroPosition.y - TmxConstant.HERO_OFFSET_Y);
        LomTMXTile currentLomTMXTile = lomTMXLayer.getTMXTileAtLocal(currentPosition);
        return currentLomTMXTile;
    }

    /// <summary>
    /// Asks the server to send the hero home. Status 0 marks the scene as quitting, holds the hero
    /// Started so taps and buttons stay off, and leaves after the teleport effect; status 1 shows
    /// an alert; other statuses do nothing.
    /// </summary>
    private void BackToTown()
    {
        WebTransaction webTransaction = QuestDao.home((LomResponse<User> response) =>
        {
            int status = response.status;
            if (status == 0)
            {
                sceneQuited = true;
                changeHeroStatus(QuestHeroStatus.Started);
                player.teleport(() => SceneBack());
            }
            else if (status == 1)
            {
                Alert("资源运送途中，无法传送回城！");
            }

        });
        LomWebHandler.handleWebTransaction(this, webTransaction);
    }

    /// <summary>
    /// Leaving the scene also swaps the quest music back to the main background music.
    /// </summary>
    public override void SceneBack()
    {
        base.SceneBack();
        MusicManager.Instance.stopMusic();
        MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
    }

    public Player Player
    {
        get
        {
            return this.player;
        }
    }

    /// <summary>
    /// Builds the guide overlay for guide indexes up to 2, starting a fresh guide at step 1 and
    /// saving that step to the session user. Index 1 and index 2 start at their own fixed tiles;
    /// any other index up to 2 keeps tile (0, 0). The circle sits 22 below the hero offset, the
    /// glove is offset by (+72, -66.5), and the dialog is centred at the bottom of the screen.
    /// </summary>
    private void startUserGuideIfApplicable()
    {
        int userGuideIndex = sessionUser.userGuideIndex;
        userGuideStep = sessionUser.userGuideStep;
        //Only the first three are involved with the quest guide.
        if (userGuideIndex > 2)
        {
            return;
        }

        if (userGuideStep == 0)
        {
            userGuideStep = 1;
            sessionUser.userGuideStep = 1;
        }

        //Start process
        int startCol = 0;
        int startRow = 0;
        if (userGuideIndex == 1)
        {
            startCol = 53;
            startRow = 28;
        } else if (userGuideIndex == 2)
        {
            startCol = 43;
            startRow = 30;
        }

        float startX = lomTMXLayer.getTileX(startCol) + TmxConstant.HERO_OFFSET_X;
        float startY = lomTMXLayer.getTileY(startRow) + TmxConstant.HERO_OFFSET_Y - 22;

        userGuideCircle = UserGuideCircle.Create(containerCanvas.gameObject, startX, startY);
        userGuideCircle.TileX = startCol;
        userGuideCircle.TileY = startRow;
        UiUtils.SetSizeDelta(userGuideCircle.gameObject, new Vector2(125.4f, 113.4f));
        userGuideCircle.animationCircle(0.1f);

        userGuideMask = UserGuideMask.Create(uiCanvas.gameObject);
        userGuideMask.TouchSprite = userGuideCircle.gameObject;
        userGuideStarted = true;

        userGuideGlove = UserGuideGlove.Create(containerCanvas.gameObject, startX + 72, startY - 66.5f);

        float dialogWidth = 650;
        float dialogHeight = 125;
        userGuideDialog = BaseDialogFrame.Create(uiCanvas.gameObject, cameraCenterX, dialogHeight * 0.5f, dialogWidth, dialogHeight);
        userGuideText = UiUtils.createNormalText(userGuideDialog.gameObject, dialogWidth * 0.5f, dialogHeight * 0.5f, dialogWidth - 110, 30, string.Empty);
        userGuideText.horizontalOverflow = HorizontalWrapMode.Wrap;
        userGuideText.alignment = TextAnchor.MiddleLeft;
        userGuideText.color = UiUtils.ColorFromHex(0xFF330504);
        userGuideText.fontSize = 24;

        showUserGuideTips();
    }

    /// <summary>
    /// Advances the guide one step and sets up the step just entered. Steps 2 and 5 show a tip and
    /// bring the glove forward, 3, 6 and 9 hide the guide, and 4 moves the circle to a second fixed
    /// tile. 7 moves the circle onto the first task item, 8 moves it back to the map at destTile,
    /// and 11 moves it to the town button; any other step changes nothing.
    /// </summary>
    private void updateUserGuideStep()
    {
        if (sessionUser.userGuideIndex > 2)
        {
            return;
        }

        userGuideStep++;

        switch (userGuideStep)
        {
            case 1:
                //The first interaction, clicking the graph around the route. 
                break;
            case 2:
            case 5:
                showUserGuideTips();
                userGuideGlove.transform.SetAsLastSibling();
                break;

            case 3:
                UiUtils.SetAlpha(userGuideDialog.gameObject, 0f);
                UiUtils.SetAlpha(userGuideGlove.gameObject, 0f);
                UiUtils.SetAlpha(userGuideCircle.gameObject, 0f);
                break;
            case 4:
                int col = 43;
                int row = 30;

                float x = lomTMXLayer.getTileX(col) + TmxConstant.HERO_OFFSET_X;
                float y = lomTMXLayer.getTileY(row) + TmxConstant.HERO_OFFSET_Y - 22;

                userGuideCircle.TileX = col;
                userGuideCircle.TileY = row;
                UiUtils.SetPosition(userGuideCircle.gameObject, new Vector2(x, y));
                UiUtils.SetAlpha(userGuideDialog.gameObject, 1f);
                UiUtils.SetAlpha(userGuideGlove.gameObject, 1f);
                UiUtils.SetAlpha(userGuideCircle.gameObject, 1f);
                userGuideGlove.updateWithFingerPosition(x, y);
                showUserGuideTips();
                break;

            case 6:
                UiUtils.SetAlpha(userGuideDialog.gameObject, 0f);
                UiUtils.SetAlpha(userGuideGlove.gameObject, 0f);
                UiUtils.SetAlpha(userGuideCircle.gameObject, 0f);
                break;
            case 7:

                // Takes the first key of taskBarItemMap, and at least one task item must exist for
                // Current to be usable.
                Dictionary<TaskItem, TaskType>.KeyCollection taskItems = taskBarItemMap.Keys;
                Dictionary<TaskItem, TaskType>.KeyCollection.Enumerator enumerator = taskItems.GetEnumerator();
                enumerator.MoveNext();
                TaskItem taskItem = enumerator.Current;

                userGuideCircle.transform.SetParent(uiCanvas.transform);
                userGuideGlove.transform.SetParent(uiCanvas.transform);

                UiUtils.SetPosition(userGuideCircle.gameObject, taskItem.gameObject);
                Vector2 taskItemPosition = UiUtils.GetPosition(userGuideCircle.gameObject);

                userGuideGlove.updateWithFingerPosition(taskItemPosition.x, taskItemPosition.y);
                UiUtils.SetAlpha(userGuideDialog.gameObject, 1f);
                UiUtils.SetAlpha(userGuideGlove.gameObject, 1f);
                UiUtils.SetAlpha(userGuideCircle.gameObject, 1f);
                showUserGuideTips();
                break;
            case 8:
                userGuideCircle.transform.SetParent(containerCanvas.transform);
                userGuideGlove.transform.SetParent(containerCanvas.transform);
                userGuideGlove.transform.SetAsLastSibling();
                // destTile here is the tile that navigateToTaskPoint chose when the task item was
                // tapped at step 7.
                float x1 = lomTMXLayer.getTileX(destTile.Col) + TmxConstant.HERO_OFFSET_X;
                float y1 = lomTMXLayer.getTileY(destTile.Row) + TmxConstant.HERO_OFFSET_Y - 22;
                UiUtils.SetPosition(userGuideCircle.gameObject, new Vector2(x1, y1));
                Vector2 destPosition = UiUtils.GetPosition(userGuideCircle.gameObject);

                userGuideGlove.updateWithFingerPosition(destPosition.x, destPosition.y);
                showUserGuideTips();
                break;

            case 9:
                UiUtils.SetAlpha(userGuideDialog.gameObject, 0f);
                UiUtils.SetAlpha(userGuideGlove.gameObject, 0f);
                UiUtils.SetAlpha(userGuideCircle.gameObject, 0f);
                break;
            case 11:

                userGuideCircle.transform.SetParent(uiCanvas.transform);
                userGuideGlove.transform.SetParent(uiCanvas.transform);

                UiUtils.SetPosition(userGuideCircle.gameObject, townButton.gameObject);
                Vector2 townButtonPosition = UiUtils.GetPosition(userGuideCircle.gameObject);

                userGuideGlove.updateWithFingerPosition(townButtonPosition.x, townButtonPosition.y);
                UiUtils.SetAlpha(userGuideDialog.gameObject, 1f);
                UiUtils.SetAlpha(userGuideGlove.gameObject, 1f);
                UiUtils.SetAlpha(userGuideCircle.gameObject, 1f);
                showUserGuideTips();
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Shows the text for the current guide step. Steps without text return early, leaving whatever
    /// the dialog last showed.
    /// </summary>
    private void showUserGuideTips()
    {

        string guideString;

        switch (userGuideStep)
        {
            case 1:
                guideString = "点击目的地规划路线！";
                break;
            case 4:
                guideString = "再来一次，点击目的地规划路线！";
                break;
            case 2:
            case 5:
                guideString = "点击战马图标，开始移动！";
                break;
            case 7:
                guideString = "看来你已经能熟练操作了，点击任务框，自动规划到任务点的路线！";
                break;
            case 8:
                guideString = "点击战马图标，移动到任务点！";
                break;
            case 11:
                guideString = "任务完成，点击回城按钮！";
                break;
            default:
                return;

        }
        userGuideText.text = guideString;
    }
}
