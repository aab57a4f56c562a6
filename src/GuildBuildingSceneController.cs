/*
 * Runs the guild town scene. It reads the town, garrison and red-envelope responses passed on by
 * the scene manager, then draws one tappable sprite and one hidden highlight sprite per building.
 * It adds build, join-war, town and quest buttons according to the player's rights and the town's
 * state. Update polls touches each frame: a press lights a building's highlight and a release
 * opens that building's menu. The sprite maps are keyed by building type, isGarrisoning blocks
 * most actions while an avatar is stationed, and isUiElementClick stops a button press from also
 * selecting the building beneath it.
 */
using UnityEngine;
using UnityEngine.UI;
using Pool;
using System.Collections.Generic;
using System.Collections;
using System;
using QSDK;
using Newtonsoft.Json;

[CLSCompliant(false)]
public class GuildBuildingSceneController : BaseSceneController
{
    /// <summary>
    /// Format for the war countdown label; the placeholder receives the text from
    /// DateUtils.formatRemainTime.
    /// </summary>
    private static readonly string WAR_COUNTDOWN_DF = "战争开始倒计时：{0}";

    public Canvas canvas;
    public Button quitAndStartQuestButton;
    public RechargeButton rechargeSprite;

    private GuildTown guildTown;
    private UserGarrisonInfo userGarrisonInfo;
    /// <summary>
    /// Building data by type, kept in step with guildTown.buildings so upgrade callbacks can find
    /// the record to change.
    /// </summary>
    private Dictionary<GuildBuildingType, Building> buildingMap = new Dictionary<GuildBuildingType, Building>();
    /// <summary>
    /// Clickable building sprite by type; Update hit-tests against these, and displayAvatar parents
    /// the avatar to one of them.
    /// </summary>
    private Dictionary<GuildBuildingType, GameObject> buildingSpriteMap = new Dictionary<GuildBuildingType, GameObject>();
    //关灯图片
    private Dictionary<GuildBuildingType, GameObject> buildingFcsSpriteMap = new Dictionary<GuildBuildingType, GameObject>();
    //驻守中
    private bool isGarrisoning = false;
    private GameUserSession session;

    /// <summary>
    /// Set by UI button listeners and cleared by the next touch release in Update, so that release
    /// does not also open a building menu.
    /// </summary>
    private bool isUiElementClick;
    private CardAvatar avatar;
    private SmallChatRoom smallChatRoom;
    void Start()
    {
        // The popped results must contain the default key, "data2" and "checkRedEnvelope"; a
        // missing key throws KeyNotFoundException.
        Dictionary<string, string> contents = LomSceneManager.popWebResults();
        string buildingJsonStr = contents[WebRQ.DEFAULT_KEY];

        string ugJsonStr = contents["data2"];

        guildTown = JsonConvert.DeserializeObject<LomResponse<GuildTown>>(buildingJsonStr).data;

        userGarrisonInfo = JsonConvert.DeserializeObject<LomResponse<UserGarrisonInfo>>(ugJsonStr).data;
        session = GameUserSession.Instance;

        string redEnvelopeStr = contents["checkRedEnvelope"];
        LomResponse<int> redEnvelope = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeStr);
        // Status 0 means the check succeeded and data holds the envelope id; any other status
        // resets the id to 0.
        if (redEnvelope.status == 0)
        {
            session.redEnvelopeId = redEnvelope.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }

        // init must run before displayAvatar, because the avatar looks up its building sprite in
        // buildingSpriteMap, which init fills.
        init();
        if (userGarrisonInfo.started)
        {
            isGarrisoning = true;
            displayAvatar(userGarrisonInfo.buildingType);
        }

        // Only a Home status is changed to Guild; other quest states are left as they are.
        if (session.sessionUser.questStatus == QuestStatus.Home)
        {
            session.sessionUser.questStatus = QuestStatus.Guild;
        }
    }

    /// <summary>
    /// Builds the scene's UI: the town button for members, the quest button when the town has a
    /// special building, one sprite pair per building, the build and join-war buttons, the chat
    /// room and the red-envelope button.
    /// </summary>
    private void init()
    {
        if (session.IsInGuild(guildTown.guild))
        {
            CreateTownButton();
        }

        // isRuinsScene becomes true once the number of buildings reaches the enum's value count
        // minus 2 (with a special building) or minus 3 (without); for an enum of 10 values that is
        // 8 or 7. When true, no build button is created.
        bool isRuinsScene = false;
        if (guildTown.specialBuildingType != GuildBuildingType.NotSet)
        {
            UiUtils.SetAlpha(quitAndStartQuestButton.gameObject, 1);
            quitAndStartQuestButton.onClick.AddListener(delegate
            {
                isUiElementClick = true;
                quitAndStartQuest();
            }
            );

            isRuinsScene = guildTown.buildings.Count >= Enum.GetValues(typeof(GuildBuildingType)).Length - 2;
        }
        else {
            isRuinsScene = guildTown.buildings.Count >= Enum.GetValues(typeof(GuildBuildingType)).Length - 3;
        }


        foreach (Building building in guildTown.buildings)
        {
            initGuildBuilding(building);
            // Add throws ArgumentException if two buildings share a type, so each type may appear
            // only once in the list.
            buildingMap.Add(building.buildingType, building);
        }

        // Offset from the top of the camera for the stacked right-side buttons; each placed button
        // raises it by 80, so the first sits at cameraHeight - 130 and the next at cameraHeight -
        // 210.
        int buildButtonY = 130;
        if (session.IsGuildAdmin(guildTown.guild) && !isRuinsScene)
        {
            Button buildButton = UiUtils.createALBButton(canvas.gameObject,
                GuildBuildingSceneController.cameraWidth - 150, GuildBuildingSceneController.cameraHeight - buildButtonY, "建造");
            buildButtonY += 80;
            buildButton.onClick.AddListener(delegate
            {
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

                isUiElementClick = true;
                if (isGarrisoning)
                {
                    Alert("驻守期间不能进行其他操作!");
                    return;
                }

                Dictionary<string, object> parameters = new Dictionary<string, object>();

                // The build scene receives the live list, so it sees every building that exists at
                // the moment it opens.
                parameters.Add("buildings", guildTown.buildings);

                // Invoked by the build scene with the chosen type. The new level-1 building is
                // added to both the list and buildingMap before its sprite is created, and Add
                // throws if that type is already present.
                Action<GuildBuildingType> callback = delegate (GuildBuildingType buildingType)
                {
                    Building building = new Building();
                    building.buildingType = buildingType;
                    building.level = 1;
                    guildTown.buildings.Add(building);
                    buildingMap.Add(buildingType, building);

                    createGuildBuilding(building);

                    //自增长最新建造层级到boding上面.
                    buildButton.transform.SetAsLastSibling();

                };

                parameters.Add("callback", callback);

                LomSceneManager.pushScene(this, typeof(GuildBuildingBuildSceneController), parameters, true);

            }
            );
        }

        smallChatRoom = SmallChatRoom.Create(this, canvas.gameObject);
        // Registered globally so chat messages reach this scene's room; displayWarBattle destroys
        // it when the war screen opens.
        ChatRoomEngine.smallChatRoom = smallChatRoom;

        GuildTownWarInfo warInfo = this.guildTown.warInfo;
        if (warInfo != null)
        {
            showWarInfo(warInfo);
            // A join button is offered only while the guild's participation is pending.
            if (warInfo.participantStatus == GuildTownWarInfo.ParticipantStatus.Pendding)
            {
                // The join button takes the build button's slot when there is none; otherwise
                // buildButtonY was already raised, so it sits below the build button.
                Button joinButton = UiUtils.createALBButton(canvas.gameObject,
                GuildBuildingSceneController.cameraWidth - 150, GuildBuildingSceneController.cameraHeight - buildButtonY, "参战");
                joinButton.onClick.AddListener(delegate
                {
                    isUiElementClick = true;
                    WebTransaction transaction = WarDao.join(warInfo.warId,
                        delegate (LomResponse<War> response)
                        {
                            int status = response.status;
                            if (status == 0)
                            {
                                Alert("参战成功！");
                                // On success the button is hidden and disabled rather than
                                // destroyed, and the local war info is marked Joined.
                                UiUtils.SetAlpha(joinButton.gameObject, 0);
                                joinButton.interactable = false;
                                warInfo.participantStatus = GuildTownWarInfo.ParticipantStatus.Joined;
                            }
                            else if (status == 1)
                            {
                                Alert("此请求已失效！");
                            }
                            else
                            {
                                Alert("错误！");
                            }
                        }
                        );
                    LomWebHandler.handleWebTransaction(this, transaction);
                }
            );
                // Raised again so that any later button would stack below the join button.
                buildButtonY += 80;
            }
        }

        // Loads the red-envelope prefab, parents it to the canvas at a fixed position and hands it
        // the recharge button reference.
        GameObject redEnvelopeObject = (GameObject)Instantiate(Resources.Load("Prefabs/common/RedEnvelopeButton"));
        RedEnvelopeButton redEnvelopeButton = redEnvelopeObject.GetComponent<RedEnvelopeButton>();
        redEnvelopeObject.transform.SetParent(canvas.transform);
        UiUtils.SetPosition(redEnvelopeObject, new Vector2(418.5f, 229.5f));
        redEnvelopeButton.rechargebutton = rechargeSprite;
    }

    /// <summary>
    /// With time remaining, shows a red countdown at the top of the screen and ticks it down
    /// through a timer handler; with no time left it opens the war screen at once.
    /// </summary>
    private void showWarInfo(GuildTownWarInfo warInfo)
    {
        //公会发起者的等待倒计时.
        //宣战状态.
        //处于战争匹配状态.
        if (warInfo.time > 0)
        {

            String countdownStr = String.Format(WAR_COUNTDOWN_DF, DateUtils.formatRemainTime((int)warInfo.time));
            Text countdownText = UiUtils.createNormalText(this.canvas.gameObject, cameraCenterX, cameraHeight - 20, countdownStr);
            countdownText.fontSize = 26;
            countdownText.color = Color.red;
            UiUtils.leftMiddleAlignText(countdownText, cameraCenterX - 150);

            // Each tick subtracts the elapsed seconds and resets the handler while time stays
            // positive; for example, 65 seconds left and a 1-second tick give 64 and a new label.
            // At zero or below, the label is cleared, the handler is not reset, and the war screen
            // opens.
            TimerHandler handler = new TimerHandler(delegate (TimerHandler pTimerHandler, int seconds)
            {
                warInfo.time = warInfo.time - seconds;
                if (warInfo.time > 0)
                {
                    countdownStr = String.Format(WAR_COUNTDOWN_DF, DateUtils.formatRemainTime((int)warInfo.time));
                    countdownText.text = countdownStr;
                    UiUtils.leftMiddleAlignText(countdownText, cameraCenterX - 150);
                    pTimerHandler.Reset();
                }
                else
                {
                    countdownText.text = String.Empty;
                    displayWarBattle(warInfo.warId);
                }

            }
            );
            RegisterUpdateHandler(handler);


        }
        else
        {
            displayWarBattle(warInfo.warId);
        }

    }

    /// <summary>
    /// Fetches the war by id and, on status 0, pushes the war scene; any other status leaves the
    /// player in this scene with nothing new shown.
    /// </summary>
    private void displayWarBattle(int warId)
    {

        if (this.smallChatRoom != null)
        {
            Destroy(smallChatRoom);
        }



        WebTransaction transaction = WarDao.get(warId, delegate (LomResponse<War> response )
        {
                    if (response.status == 0)
                    {
                        Dictionary<string, object> contents = new Dictionary<string, object>();
                        // The war scene reports back through this callback: true goes back out of
                        // this scene, while false fetches the war again and reopens it.
                        Action<bool> callback = delegate (bool param) {
                            if (param) {
                                this.SceneBack ();
                            } else {
                                this.displayWarBattle (warId);
                            }
                        };
                        contents.Add ("callback", callback);
                        contents.Add ("war", response.data);
                        LomSceneManager.pushScene (this, typeof(WarSceneController), contents,true);
                    }
        } );
        LomWebHandler.handleWebTransaction (this, transaction);
    }

    /// <summary>
    /// Reads only the first touch each frame. An empty default touch, or one over the chat room, is
    /// ignored so that chat input does not reach the buildings.
    /// </summary>
    void Update()
    {
        OnTimerUpdate();
        Touch[] touches = InputHelper.GetTouches();
        if (touches != null && touches.Length > 0)
        {
            Touch touch = touches[0];
            if (!touch.Equals(new Touch()))
            {
                Vector2 pos = touch.position;
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
                if(smallChatRoom != null && isOverlap(worldPos, smallChatRoom.gameObject))
                {
                    return;
                }
                if (touch.phase == TouchPhase.Began)
                {
                    // On press, the first building under the touch shows its highlight sprite;
                    // break stops overlapping buildings from lighting together.
                    foreach (KeyValuePair<GuildBuildingType, GameObject> kv in buildingSpriteMap)
                    {
                        GuildBuildingType buildingType = kv.Key;
                        GameObject buildingSprite = kv.Value;
                        if (isOverlap(worldPos, buildingSprite))
                        {
                            GameObject fcsSprite = buildingFcsSpriteMap[buildingType];
                            UiUtils.SetAlpha(fcsSprite, 1);
                            break;
                        }
                    }

                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    // On release every highlight is hidden first, whether or not a menu opens.
                    foreach (GameObject fcsSprite in buildingFcsSpriteMap.Values)
                    {
                        UiUtils.SetAlpha(fcsSprite, 0);
                    }

                    //解决触发ui界面时,仍然触发下面的场景建筑.
                    if (isUiElementClick)
                    {
                        isUiElementClick = false;
                        return;
                    }

                    // Only the first building whose sprite overlaps the release point opens its
                    // menu; when sprites overlap, the dictionary's enumeration order decides which
                    // one.
                    foreach (KeyValuePair<GuildBuildingType, GameObject> kv in buildingSpriteMap)
                    {
                        GuildBuildingType buildingType = kv.Key;
                        GameObject buildingSprite = kv.Value;
                        if (isOverlap(worldPos, buildingSprite))
                        {
                            triggerMenu(buildingType);
                            break;
                        }
                    }

                }

            }
        }

    }

    /// <summary>
    /// Checks the garrison and war guards, then fetches the building and pushes the matching info
    /// scene with a callback that applies the result here.
    /// </summary>
    private void triggerMenu(GuildBuildingType guildBuildingType)
    {
        // While garrisoning, only the garrisoned building's menu may open.
        if (isGarrisoning && userGarrisonInfo.buildingType != guildBuildingType)
        {
            Alert("驻守期间不能进行其他操作!");
            return;
        }

        GuildTownWarInfo warInfo = guildTown.warInfo;

        GuildBuildingTypeAttributes attribs = GuildBuildingTypeAttributes.For(guildBuildingType);
        // During a war, buildings marked special in their type attributes are locked.
        if (warInfo != null && attribs.isSpecial)
        {
            Alert("公会正处于战争中，暂时无法使用!");
            return;
        }
        // Result codes from the info scenes: 1 upgrade, 2 garrison started, 3 garrison cancelled;
        // any other value does nothing.
        Action<int> guildBuildingInfoCallback = delegate (int param)
        {
            if (param == 1)
            { //升级
                Building sBuilding = buildingMap[guildBuildingType];
                int maxLevel = ConfigDao.getInt(GuildBuildingConstants.UPGRADE_MAX_LEVEL);

                // The level rises by one but is capped at the configured maximum; with a maximum
                // of 5, level 3 becomes 4 and level 5 stays 5. The sprite is then rebuilt for the
                // new level.
                int level = sBuilding.level >= maxLevel ? maxLevel : sBuilding.level + 1;
                sBuilding.level = level;

                createGuildBuilding(sBuilding);

            }
            else if (param == 2)
            { //驻守成功
                userGarrisonInfo.started = true;
                userGarrisonInfo.buildingType = guildBuildingType;
                isGarrisoning = true;

                displayAvatar(guildBuildingType);
            }
            else if (param == 3)
            { //取消驻守
                userGarrisonInfo.started = false;
                isGarrisoning = false;

                hideAvatar();
            }
        };

        if (guildBuildingType == GuildBuildingType.Marketplace)
        {
            WebTransaction transaction = MarketplaceDao.getMarketplace(delegate (Building building)
            {
                // The cast expects the marketplace call to return a Marketplace instance; any
                // other Building type throws InvalidCastException.
                Marketplace marketplace = (Marketplace)building;
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                parameters.Add("guildTown", this.guildTown);
                parameters.Add("marketplace", marketplace);
                parameters.Add("rechargeSprite", rechargeSprite);
                parameters.Add("callback", guildBuildingInfoCallback);
                

                LomSceneManager.pushScene(this, typeof(MarketplaceSceneController), parameters, true);
            }
            );
            LomWebHandler.handleWebTransaction(this, transaction);

        }
        else
        {
            // 进入建筑编辑界面.
            Action<Building> guildBuildingInfoCb = delegate (Building building)
            {
                // A null building is treated as an expired session.
                if (building == null)
                {
                    SessionExpired();
                }
                else
                {

                    Dictionary<string, object> parameters = new Dictionary<string, object>();

                    parameters.Add("guildTown", this.guildTown);
                    parameters.Add("building", building);
                    parameters.Add("rechargeSprite", rechargeSprite);
                    parameters.Add("callback", guildBuildingInfoCallback);

                    LomSceneManager.pushScene(this, typeof(GuildBuildingInfoSceneController), parameters,true);
                }

            };
		
            WebTransaction transaction = guildBuildingType == GuildBuildingType.Marketplace ? MarketplaceDao.getMarketplace(guildBuildingInfoCb) : GuildBuildingDao.getBuildingByType(guildBuildingType, guildBuildingInfoCb);
            LomWebHandler.handleWebTransaction(this, transaction);
        }
    }

    private void hideAvatar()
    {
        if (avatar != null)
        {
            Destroy(avatar.gameObject);
        }
    }

    /// <summary>
    /// Places the first card of the first party in the main quest mode at the centre of the
    /// building sprite, using half the sprite's size as the local position. It throws if that
    /// building has no sprite or the party is empty.
    /// </summary>
    private void displayAvatar(GuildBuildingType guildBuildingType)
    {

        GameObject mainBuilding = buildingSpriteMap[guildBuildingType];
        PartyInfo session_partyinfo = session.partyInfoData[QuestMode.Main];
        var parties = session_partyinfo.parties;
        var card = parties[0].partyCards[0];
        RectTransform mainBuilding_rect = mainBuilding.GetComponent<RectTransform>();
        Vector2 sizeDelta = mainBuilding_rect.sizeDelta;
        avatar = CardAvatar.Create(this, mainBuilding, sizeDelta.x * 0.5f, sizeDelta.y * 0.5f, 50, 50, card);

    }

    /// <summary>
    /// Members get a town button, anchored near the top-left, that calls backToTown.
    /// </summary>
    private void CreateTownButton()
    {
        GameObject townButton = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/quest/TownButton"));
        townButton.transform.SetParent(canvas.transform);

        RectTransform rootRect = townButton.GetComponent<RectTransform>();
        rootRect.anchoredPosition = new Vector2(60, 590);

        Button entryButton = townButton.GetComponent<Button>();
        entryButton.onClick.AddListener(delegate
        {
            this.backToTown();
        }
        );
    }

    //返回城镇探索界面
    private void backToTown()
    {
        if (isGarrisoning)
        {
            Alert("驻守期间不能进行其他操作!");
            return;
        }

        // On status 0 the breadcrumb stack is rewritten before going back, and the quest status
        // becomes Home; any other status leaves everything unchanged.
        WebTransaction transaction = QuestDao.home(delegate (LomResponse<User> response)
        {
            int status = response.status;
            if (status == 0)
            {
                //修改一下历史记录，让前三个界面返回时都返回
                //地图界面
                Stack<SceneBreadcrumb> sceneStack = LomSceneManager.Breadcrumbs;
                // Stack.ToArray lists items from top to bottom, so index 1 is the scene beneath
                // the current one; the stack must hold at least two crumbs.
                SceneBreadcrumb stack2 = sceneStack.ToArray()[1];
                if (stack2.SceneType == (typeof(QuestSceneController)))
                {
                    //从副本过去的情况

                    //三块stack移除
                    sceneStack.Pop();
                    // After the two pops, the guild and building crumbs are pushed in that order,
                    // so the building crumb ends on top.
                    sceneStack.Pop();

                    //重新添加公会内层级
                    SceneBreadcrumb guildCrumb = new SceneBreadcrumb(typeof(GuildSceneController), false);
                    SceneBreadcrumb buildingCrumb = new SceneBreadcrumb(typeof(GuildBuildingSceneController), false);
                    sceneStack.Push(guildCrumb);
                    sceneStack.Push(buildingCrumb);

                    //返回到地图界面
                    SceneBack();


                }
                else if (stack2.SceneType == (typeof(GuildSceneController)))
                {
                    //从公会界面过去的情况
                    SceneBack();
                }
                // Set after either branch, and also when the scene beneath matches neither type.
                session.sessionUser.questStatus = QuestStatus.Home;


            }
        }
        );
        LomWebHandler.handleWebTransaction(this, transaction);
    }

    /// <summary>
    /// Blocked while garrisoning; otherwise it starts a quest on the server and, in the callback,
    /// adjusts the breadcrumbs and sets the quest status to Quest.
    /// </summary>
    private void quitAndStartQuest()
    {
        if (isGarrisoning)
        {
            Alert("驻守期间不能进行其他操作!");
            return;
        }

        WebTransaction transaction = GuildBuildingDao.startQuest(delegate () {
            //修改一下历史记录，让前三个界面返回时都返回
            //地图界面
            Stack<SceneBreadcrumb> sceneStack = LomSceneManager.Breadcrumbs;
            SceneBreadcrumb stack2 = sceneStack.ToArray()[1];
            // Arriving from the quest scene needs only a plain SceneBack; arriving from the guild
            // scene first replaces two crumbs with quest and building crumbs.
            if (stack2.SceneType == (typeof(QuestSceneController)))
            {
                //从副本过去的情况
                //返回到地图界面
                SceneBack();
            }
            else if (stack2.SceneType == (typeof(GuildSceneController)))
            {
                //三块stack移除
                sceneStack.Pop();
                sceneStack.Pop();

                //重新添加公会内层级
                SceneBreadcrumb guildCrumb = new SceneBreadcrumb(typeof(QuestSceneController), false);
                SceneBreadcrumb buildingCrumb = new SceneBreadcrumb(typeof(GuildBuildingSceneController), false);
                sceneStack.Push(guildCrumb);
                sceneStack.Push(buildingCrumb);

                //返回到地图界面
                SceneBack();
            }

            session.sessionUser.questStatus = QuestStatus.Quest;
        });

        LomWebHandler.handleWebTransaction(this, transaction);
    }

    /// <summary>
    /// Rebuilds a building's sprite pair for new and upgraded buildings; the old map entries are
    /// removed first so the Adds below don't throw on a duplicate key.
    /// </summary>
    private void createGuildBuilding(Building building)
    {
        SoundManager.Instance.play(SoundEnum.BUILDING);
        GuildBuildingType buildingType = building.buildingType;
        if (buildingSpriteMap.ContainsKey(buildingType))
        {
            GameObject old = buildingSpriteMap[buildingType];
            Destroy(old);
            buildingSpriteMap.Remove(buildingType);
            buildingFcsSpriteMap.Remove(buildingType);
        }


        GuildBuildingTypeAttributes attribs = GuildBuildingTypeAttributes.For(buildingType);

        String buidingPath = GuildBuildingUtils.getBuildingPath(buildingType, building.level);
        GameObject buildingSprite = createBuildingSprite(buidingPath, attribs);
        // The new sprite starts invisible and gets an alpha modifier from 0 to 1, so it appears
        // gradually.
        UiUtils.SetAlpha(buildingSprite, 0);

        buildingSpriteMap.Add(buildingType, buildingSprite);

        AlphaModifier  lightMp1 = new AlphaModifier(0, 1, 1);
        buildingSprite.AddComponent<ModifyableBehaviou>().RegisterModifier(lightMp1);

        //亮显效果
        String fcsPath = GuildBuildingUtils.getBuildingFcsPath(buildingType, building.level);
        GameObject fcsSprite = ImageUtils.UIALBImageFromSprite(fcsPath, canvas.gameObject, attribs.x, attribs.y);
        UiUtils.SetAlpha(fcsSprite, 0);
        buildingFcsSpriteMap.Add(buildingType, fcsSprite);

        //显示0.5s的亮显效果.
        AlphaModifier fcsMp1 = new AlphaModifier(0, 1, 1);
        DelayModifier fcsMp1Delay = new DelayModifier(0.5f);
        AlphaModifier fcsMp1Fade = new AlphaModifier(1, 0, 0.5f);

        SequenceModifier fcsMp1Seq = new SequenceModifier(null, null, fcsMp1, fcsMp1Delay, fcsMp1Fade);

        fcsSprite.AddComponent<ModifyableBehaviou>().RegisterModifier(fcsMp1Seq);
    }

    /// <summary>
    /// Creates a building's sprite pair at scene start, with no sound or animation; the building
    /// sprite is visible at once and the highlight stays hidden until touched.
    /// </summary>
    private void initGuildBuilding(Building building)
    {
        GuildBuildingType buildingType = building.buildingType;
        String buidingPath = GuildBuildingUtils.getBuildingPath(buildingType, building.level);
        GuildBuildingTypeAttributes attribs = GuildBuildingTypeAttributes.For(buildingType);
        GameObject buildingSprite = createBuildingSprite(buidingPath, attribs);

        buildingSpriteMap.Add(buildingType, buildingSprite);

        String fcsPath = GuildBuildingUtils.getBuildingFcsPath(buildingType, building.level);
        GameObject fcsSprite = ImageUtils.UIALBImageFromSprite(fcsPath, canvas.gameObject, attribs.x, attribs.y);
        UiUtils.SetAlpha(fcsSprite, 0);
        buildingFcsSpriteMap.Add(buildingType, fcsSprite);

    }

    private GameObject createBuildingSprite(string buidingPath, GuildBuildingTypeAttributes typeAttribs)
    {
        GameObject buildingSprite = ImageUtils.UIALBImageFromSprite(buidingPath, canvas.gameObject, typeAttribs.x, typeAttribs.y);

        RectTransform rect = buildingSprite.GetComponent<RectTransform>();
        Vector2 sizeDelta = rect.sizeDelta;
        // The collider takes the RectTransform's size, and an offset of half that size moves the
        // box from being centred on the origin to spanning the rect; a 200 by 100 sprite gets
        // offset (100, 50).
        BoxCollider2D boxCollider = buildingSprite.AddComponent<BoxCollider2D>();
        boxCollider.size = sizeDelta;
        //移动collider的位置.
        boxCollider.offset = new Vector2(sizeDelta.x * 0.5f, sizeDelta.y * 0.5f);

        return buildingSprite;
    }





}
