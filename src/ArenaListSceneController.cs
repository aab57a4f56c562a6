/*
 * Lists the available arenas in a scroll zone and opens the chosen one. Start fills the salary,
 * HP, attack and ticket labels from the session. It reads the arena list and the red-envelope
 * check from web results handed over by the previous scene, then builds one clickable row per
 * arena. The selection lives in selectedArenaId and selectedArena: row buttons update it along
 * with the highlight bar and top reward card, and the enter button reads it. A small chat room is
 * created last and registered with ChatRoomEngine.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 经典竞技场 场景控制器
/// </summary>
[CLSCompliant(false)]
public class ArenaListSceneController : BaseSceneController {
    public Canvas canvas;

    // 薪资
    public Text salaryText;
    // 血量
    public Text hpText;
    // 攻击力
    public Text atkText;
    // 竞技场入场券
    public Text ticketText;

    // 竞技场滚动区域
    public ScrollZone scrollZone;

    // 选中竞技场柱
    public GameObject selectedBarObject;

    // 进入竞技场按钮
    public Button enterButton;

    // 顶部卡牌chest frame
    public GameObject listFrame;

    // 卡片图框game对象 (顶部展示选中竞技场的段排数最高卡牌)
    private GameObject cardFrameObject;

    // 选中的竞技场id
    private int selectedArenaId;

    // 选中的竞技场对象
    private Arena selectedArena;

    // 小聊天室
    private SmallChatRoom smallChatRoom;

    // 开始
    void Start() {
        GameUserSession session = GameUserSession.Instance;

        SessionUser sessionUser = session.sessionUser;
        // Party stats come from the entry for the user's current questMode.
        PartyInfo partyInfo = session.partyInfoData[sessionUser.questMode];

        // 薪资
        this.salaryText.text = sessionUser.salary.ToString();
        // 血量
        this.hpText.text = partyInfo.hp.ToString();
        // 攻击力
        this.atkText.text = partyInfo.atk.ToString();
        // 券
        this.ticketText.text = session.userStoreroom.ticket.ToString();

        // Both results are read by key: WebRQ.DEFAULT_KEY holds the arena list JSON and
        // "checkRedEnvelope" holds the red-envelope response. Either key missing throws a
        // KeyNotFoundException.
        Dictionary<string, string> jsons = LomSceneManager.popWebResults();
        // 竞技场列表json对象
        string arenaJson = jsons[WebRQ.DEFAULT_KEY];
        // 反序列化竞技场数据
        List<Arena> arenaDataList = JsonConvert.DeserializeObject<List<Arena>>(arenaJson);

        // 红包 (竞技场场景 请求获取红包时候 同样判断是否有红包)
        string checkRedEnvelopeJson = jsons["checkRedEnvelope"];

        // 反序列化响应
        LomResponse<int> checkRedEnvelopeResponse = JsonConvert.DeserializeObject<LomResponse<int>>(checkRedEnvelopeJson);
        // 请求成功
        if (checkRedEnvelopeResponse.status == 0) {
            // 当前红包编号
            session.redEnvelopeId = checkRedEnvelopeResponse.data;
        } else {
            // Any non-zero status sets the stored red-envelope id to 0 instead of keeping a
            // previous value.
            session.redEnvelopeId = 0;
        }

        // 保存选中条目位置
        Vector3 initPositionBar = this.selectedBarObject.transform.position;

        // 设置滚动区局部组件的访问上下文
        scrollZone.init(this);

        // ------------ 滚动区条目框 尺寸设置 ------------
        // 设置竞技场行宽度
        float rowWidth = 550;
        // 设置竞技场行高度
        float rowHeight = 64f;
        // 构建 所有竞技场 单元格 并添加到滚动区
        for (int i = 0; i < arenaDataList.Count; i++) {
            // 竞技场条目行
            GameObject arenaRowObject = new GameObject("arenaRow" + i);
            RectTransform rowRectTransform = arenaRowObject.AddComponent<RectTransform>();
            rowRectTransform.sizeDelta = new Vector2(rowWidth, rowHeight);

            // 竞技场数据对象
            Arena arena = arenaDataList[i];

            // 默认选中列表中的第一个竞技场
            if (i == 0) {
                // alpha(1f)
                this.UiUtils.SetAlpha(selectedBarObject, 1f);

                // 刷新 顶部卡牌
                refreshArenaTopCard(arena);
                // 设置选中竞技场信息
                this.selectedArenaId = arena.id;
                // refreshArenaTopCard does nothing when arena.id equals selectedArenaId, so it
                // must run before the id is stored here. If the first arena's id equals the
                // field's starting value 0, no card is built.
                this.selectedArena = arena;
            }

            // 构建文本 [名称]
            GameObject nameTextObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/text/normalText"));
            nameTextObject.transform.SetParent(arenaRowObject.transform);
            Text nameText = nameTextObject.GetComponent<Text>();
            nameText.text = arena.name.ToString();
            RectTransform nameRectTransform = nameText.GetComponent<RectTransform>();
            // Row children use row-local coordinates: the name at x 90, the remaining time at x
            // 350 and the rank type at x 500, all at half the 64 row height (32).
            nameRectTransform.anchoredPosition = new Vector2(90f, rowHeight * 0.5f);

            // 构建文本 [状态] (正常, 进行中, 结束)
            GameObject statusTextObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/text/normalText"));
            statusTextObject.transform.SetParent(arenaRowObject.transform);
            Text statusText = statusTextObject.GetComponent<Text>();
            statusText.text = arena.remainTime.ToString();
            RectTransform statusRectTransform = statusText.GetComponent<RectTransform>();
            statusRectTransform.anchoredPosition = new Vector2(350, rowHeight * 0.5f);

            // 构建文本 [排名类型]
            GameObject rankTypeTextObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/text/normalText"));
            rankTypeTextObject.transform.SetParent(arenaRowObject.transform);
            Text rankTypeText = rankTypeTextObject.GetComponent<Text>();
            // 默认 排名类型 个人
            rankTypeText.text = "个人";
            // 判断是否为 公会竞技场时
            if (arena.guildArena) {
                rankTypeText.text = "公会";
            }
            RectTransform rankTypeRectTransform = rankTypeText.GetComponent<RectTransform>();
            rankTypeRectTransform.anchoredPosition = new Vector2(500f, rowHeight * 0.5f);

            // 构建 <选中条目 用透明按钮>
            GameObject transparentButtonObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/transparentButton"));
            transparentButtonObject.transform.SetParent(arenaRowObject.transform);
            RectTransform transparentButtonZone = transparentButtonObject.GetComponent<RectTransform>();
            // Centred at x 279 (half of 550, plus 4) and y 32 within the row.
            transparentButtonZone.anchoredPosition = new Vector2(rowWidth * 0.5f + 4f, rowHeight * 0.5f);
            Button transparentButton = transparentButtonObject.GetComponent<Button>();

            // 监听 <选中条目 用透明按钮> 的点击事件
            transparentButton.onClick.AddListener(delegate () {
                // 选中条目背景位置计算增量 选中词条的Y坐标+条目行的高度
                Vector3 positionDelta = new Vector3(0f, rowRectTransform.anchoredPosition.y + rowHeight, 0f);
                // 设置选中条目背景位置
                this.selectedBarObject.transform.position = initPositionBar + positionDelta;

                // 刷新 顶部卡牌
                refreshArenaTopCard(arena);
                // 设置选中竞技场信息 用于 <进入竞技场> 按钮监听回调来进入具体竞技场
                this.selectedArenaId = arena.id;
                // The bar moves by the row's anchoredPosition.y plus 64, read at click time after
                // attachRow has placed the row. For example, a row at y -128 puts the bar 64 below
                // its starting position. The arena and row transform are loop-body locals, so each
                // button keeps its own.
                this.selectedArena = arena;
            });

            // 创建分割线
            GameObject lineObject = ImageUtils.UIImageFromSprite("arena/arena_list_line");
            lineObject.transform.SetParent(arenaRowObject.transform);
            RectTransform lineRectTransform = lineObject.GetComponent<RectTransform>();
            // The divider sits at the row's horizontal centre (275) on its bottom edge, y 0.
            lineRectTransform.anchoredPosition = new Vector2(rowWidth * 0.5f, 0f);

            // 场景滚动区 添加竞技场单元格
            scrollZone.attachRow(arenaRowObject);
        }

        // 注册中央 [进入竞技场] 按钮点击事件
        this.enterButton.onClick.AddListener(delegate () {
            // 选中的竞技场对象 如果不为空
            if (this.selectedArena != null) {
                // Reached only after a row has been selected. With an empty arena list,
                // selectedArena stays null and the button does nothing.
                SoundManager.Instance.play(SoundEnum.BUTTON_CLICK2);

                // 设置当前选中的竞技场
                ArenaUtils.setSelectedArena(this.selectedArena);

                // 场景传参
                Dictionary<string, object> sceneParams = new Dictionary<string, object>();
                // The id is read back from ArenaUtils right after setSelectedArena, so the "id"
                // parameter matches the stored selection.
                sceneParams.Add("id", ArenaUtils.getSelectedArenaId());
                // 打开竞技场场景
                LomSceneManager.pushScene(this, typeof(ArenaSceneController), sceneParams, false);
            }
        });

        // 聊天室
        this.smallChatRoom = SmallChatRoom.Create(this, this.canvas.gameObject);
        // Stored in ChatRoomEngine's static field, which makes it reachable outside this
        // controller.
        ChatRoomEngine.smallChatRoom = this.smallChatRoom;
    }

    private void refreshArenaTopCard(Arena arena) {
        // Clicking the row that is already selected keeps the existing card untouched.
        if (this.selectedArenaId != arena.id) {
            // destroy old card object if necessary
            if (this.cardFrameObject != null) {
                UnityEngine.Object.Destroy(this.cardFrameObject);
                this.cardFrameObject = null;
            }

            // create new card object
            Card topRewardCard = arena.topRewardCard;
            // When the new arena has no top reward card, the old card has already been destroyed
            // and the area stays empty.
            if (topRewardCard != null) {
                CardFrame cardFrame = CardFrame.Builder()
                    .setController(this)
                    .setContainer(this.listFrame)
                    .setX(667f)
                    .setY(310f)
                    .setWidth(165f)
                    .setHeight(210f)
                    .setCard(topRewardCard)
                    .build();
                this.cardFrameObject = cardFrame.gameObject;
            }
        }
    }
}
